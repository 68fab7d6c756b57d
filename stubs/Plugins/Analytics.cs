// Stand-in for the Unity Analytics service (nothing is sent): keeps the events it gets.
using System;
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		// One line an event: "name: key=value, key=value".
		public static List<string> sent = new List<string>();

		public static void StartSDK(string appId) { }

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> parts = new List<string>();
			if (eventData != null)
				foreach (KeyValuePair<string, object> kv in eventData) parts.Add(kv.Key + "=" + kv.Value);
			sent.Add(customEventName + ": " + string.Join(", ", parts));
		}
	}
}
