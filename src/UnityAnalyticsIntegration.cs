/*
 * Init creates one instance and starts the Unity Analytics SDK; further calls do nothing once the
 * instance exists. Track replaces null event data with an empty dictionary and sends a custom
 * event under the given name.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;

public class UnityAnalyticsIntegration {
    public static UnityAnalyticsIntegration sInst;

    public static bool debug = true;


	public static void Init() {
        // This should be called from Global init

        if (sInst == null) {
            sInst = new UnityAnalyticsIntegration();
            UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_APP_ID");
        }
    }


    public static void Track(string eventName, Dictionary<string, object> eventData) {
        // After this, CustomEvent always receives a dictionary, even when the caller passed null.
        if (eventData == null) {
            eventData = new Dictionary<string, object>();
        }

        if (Application.isEditor && debug) {
            string eventString = string.Empty;
            string separator = string.Empty;

            if (eventData == null) {
                eventString = "none";
            } else {
                foreach (string key in eventData.Keys) {
                    eventString += separator + key + "=" + eventData[key];
                    separator = ", ";
                }
            }
        }

        // The event is sent whether or not the editor debug branch ran.
        UnityAnalytics.CustomEvent(eventName, eventData);
    }
}
