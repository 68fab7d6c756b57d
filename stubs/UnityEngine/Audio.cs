// Stand-in for the Unity engine (no sound): audio clips, sources that play silently for the clip's length, and Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float m_length;

		internal AudioClip(string name, float length)
		{
			this.name = name;
			m_length = length;
		}

		public float length { get { return m_length; } }
		public int frequency { get { return 44100; } }
	}

	// Silent: isPlaying stays true for the clip's length in unscaled time, or until
	// Stop when it loops. Deactivating the object stops it.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		bool m_playing;
		float m_start;          // unscaled time the clip started (or starts, when delayed)

		public bool isPlaying
		{
			get
			{
				if (!m_playing || clip == null) return false;
				return loop || Time.unscaledTime < m_start + clip.length;
			}
		}

		public void Play() { Play(0); }

		// delay in samples at 44.1 kHz.
		public void Play(ulong delay)
		{
			m_playing = true;
			m_start = Time.unscaledTime + delay / 44100f;
		}

		public void Stop() { m_playing = false; }

		internal override void EngineActivated(bool active)
		{
			if (!active) Stop();
			else if (playOnAwake && enabled && clip != null) Play();
		}
	}

	// The only assets here are audio: an AudioClip request gives a silent clip named by the path,
	// Engine.clipLength long, one per path.
	public static class Resources
	{
		static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!systemTypeInstance.IsAssignableFrom(typeof(AudioClip))) return null;
			AudioClip c;
			if (!clips.TryGetValue(path, out c))
			{
				c = new AudioClip(path, Engine.clipLength);
				clips[path] = c;
			}
			return c;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
	}
}
