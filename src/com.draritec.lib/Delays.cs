using UnityEngine;
using System.Collections.Generic;

namespace com.draritec.lib
{
	/// <summary>
	/// Calls a function once, after a delay in seconds of game time (Time.time, so it waits while
	/// the game is paused), from the frame loop. Calls due in the same frame run in the order of
	/// their due times, then in the order they were asked for.
	/// </summary>
	public static class Delays
	{
		internal class Pending
		{
			public System.Action call;
			public float due;
		}

		public static void Invoke(System.Action callback, float delay)
		{
			Pending p = new Pending();
			p.call = callback;
			p.due = Time.time + delay;

			// Kept sorted by due time; a new call goes after those due at the same time.
			List<Pending> pending = LibHost.Get().pending;
			int i = pending.Count;
			while (i > 0 && pending[i - 1].due > p.due)
				i--;
			pending.Insert(i, p);
		}

		public static void Invoke<T>(System.Action<T> callback, T argument, float delay)
		{
			Invoke(() => callback(argument), delay);
		}

		public static void Invoke(System.Action<object, object> callback, object argument1, object argument2, float delay)
		{
			Invoke(() => callback(argument1, argument2), delay);
		}

		internal static void Run(LibHost host)
		{
			List<Pending> pending = host.pending;

			// Only the calls due now; those a callback asks for wait at least until the next frame.
			int count = 0;
			while (count < pending.Count && pending[count].due <= Time.time)
				count++;

			for (int i = 0; i < count; i++)
			{
				// Taken out before it runs, so each call runs once even if it throws.
				Pending p = pending[0];
				pending.RemoveAt(0);
				p.call();
			}
		}
	}
}
