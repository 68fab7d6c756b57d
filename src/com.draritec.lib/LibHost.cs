using UnityEngine;
using System.Collections.Generic;

namespace com.draritec.lib
{
	/// <summary>
	/// The library's hidden object: made on first use and kept across scene loads. It owns the
	/// pooled AudioSources of Sounds and the pending calls of Delays, and runs both every frame.
	/// If it gets destroyed, the next use makes a new one (empty: its sources and calls go with it).
	/// </summary>
	internal class LibHost : MonoBehaviour
	{
		static LibHost inst = null;

		internal List<Sounds.Channel> channels = new List<Sounds.Channel>();
		internal List<Delays.Pending> pending = new List<Delays.Pending>();

		// The host, or null if there is none (for queries that need not make one).
		internal static LibHost Current
		{
			get { return inst; }
		}

		internal static LibHost Get()
		{
			if (inst == null)
			{
				GameObject go = new GameObject("com.draritec.lib");
				DontDestroyOnLoad(go);
				inst = go.AddComponent<LibHost>();
			}
			return inst;
		}

		void Update()
		{
			Delays.Run(this);
			Sounds.Run(this);
		}
	}
}
