using UnityEngine;
using System.Collections.Generic;

namespace com.draritec.lib
{
	/// <summary>
	/// Sounds by name. A sound or music track is registered by its path under Resources, without
	/// extension, and its clip is loaded on first use. A group is a set of sounds played as one
	/// channel. Music tracks cross-fade into each other. The AudioSources are pooled on the
	/// library's hidden host object.
	/// Volume: registered volume * levelling volume * the volume passed to Play.
	/// Fades and cross-fades are in seconds of real time (they carry on while the game is paused).
	/// </summary>
	public static class Sounds
	{
		public enum GroupSelfCutMode
		{
			cutIfPlaying,		// a member that starts stops the member playing
			ignoreIfPlaying		// a member does not start while another is playing
		}

		// Seconds the new track takes to fade in, and the old one to fade out.
		public static float musicCrossFadeIn = 0.5f;
		public static float musicCrossFadeOut = 1f;

		internal class Sound
		{
			public string name;
			public float volume;
			public float levelling = 1f;
			public bool music;
			public bool loop;
			public AudioClip clip;
			public List<Group> groups = new List<Group>();
		}

		internal class Group
		{
			public string name;
			public GroupSelfCutMode mode;
			public List<Sound> members = new List<Sound>();
		}

		// One pooled AudioSource and what it plays.
		internal class Channel
		{
			public AudioSource source;
			public Sound sound;
			public float fadeFrom;
			public float fadeTo;
			public float fadeTime;			// 0: no fade running
			public float fadeTimer;
			public bool stopAfterFade;
		}

		static Dictionary<string, Sound> sounds = new Dictionary<string, Sound>();
		static List<Sound> registered = new List<Sound>();		// in registration order
		static Dictionary<string, Group> groups = new Dictionary<string, Group>();

		static List<string> noClip = new List<string>();
		static List<string> unknown = new List<string>();
		static bool reportErrors = false;

		public static void Register(string name, float volume)
		{
			Add(name, volume, false, false);
		}

		public static void RegisterMusic(string name, float volume, bool loop)
		{
			Add(name, volume, true, loop);
		}

		static void Add(string name, float volume, bool music, bool loop)
		{
			// Registering a name again keeps the one entry; the last settings win.
			Sound s;
			if (!sounds.TryGetValue(name, out s))
			{
				s = new Sound();
				s.name = name;
				sounds[name] = s;
				registered.Add(s);
			}
			s.volume = volume;
			s.music = music;
			s.loop = loop;
		}

		// The group gets the sounds registered so far whose name starts with prefix; sounds
		// registered later do not join it.
		public static void AutoRegisterGroup(string groupName, string prefix, GroupSelfCutMode mode)
		{
			Group old;
			if (groups.TryGetValue(groupName, out old))
			{
				foreach (Sound s in old.members)
					s.groups.Remove(old);
			}

			Group g = new Group();
			g.name = groupName;
			g.mode = mode;
			foreach (Sound s in registered)
			{
				if (s.name.StartsWith(prefix, System.StringComparison.Ordinal))
				{
					g.members.Add(s);
					s.groups.Add(g);
				}
			}
			groups[groupName] = g;
		}

		// A loudness fix for one sound, multiplied into its registered volume.
		public static void SetLevellingVolume(string name, float level)
		{
			Sound s;
			if (sounds.TryGetValue(name, out s))
				s.levelling = level;
			else
				Unknown(name);
		}

		public static bool SoundExists(string name)
		{
			return sounds.ContainsKey(name) || groups.ContainsKey(name);
		}

		// Logs the registered sounds that have no clip and the names used that were never
		// registered; from then on, new ones are logged as they turn up.
		public static void ReportErrors()
		{
			foreach (Sound s in registered)
				Clip(s);

			foreach (string name in noClip)
				Debug.LogWarning("Sounds: no clip found for " + name);
			foreach (string name in unknown)
				Debug.LogWarning("Sounds: not registered: " + name);

			Global.DebugLog("Sounds: " + registered.Count + " registered, " + groups.Count + " groups, " +
			                noClip.Count + " without clip, " + unknown.Count + " unknown");
			reportErrors = true;
		}

		public static void Play(string name)
		{
			Play(name, 1f);
		}

		// Plays a sound, a random member of a group, or a music track.
		public static void Play(string name, float volume)
		{
			Sound s;
			Group g;
			if (sounds.TryGetValue(name, out s))
			{
				if (s.music)
					PlayMusic(s, volume);
				else
					PlaySound(s, volume);
			}
			else if (groups.TryGetValue(name, out g))
			{
				int count = g.members.Count;
				if (count == 0)
					return;

				PlaySound(g.members[Random.Range(0, count)], volume);
			}
			else
				Unknown(name);
		}

		static void PlaySound(Sound s, float volume)
		{
			// The rules of every group the sound is in apply, also when it is played by its own name.
			foreach (Group g in s.groups)
			{
				if (g.mode == GroupSelfCutMode.ignoreIfPlaying && IsPlaying(null, g))
					return;
			}
			foreach (Group g in s.groups)
			{
				if (g.mode == GroupSelfCutMode.cutIfPlaying)
					Stop(null, g);
			}

			AudioClip clip = Clip(s);
			if (clip == null)
				return;
			Start(s, clip, s.volume * s.levelling * volume);
		}

		static void PlayMusic(Sound s, float volume)
		{
			float target = s.volume * s.levelling * volume;

			// Other music fades out; the same track, if it is playing, carries on.
			bool playing = false;
			LibHost host = LibHost.Get();
			foreach (Channel ch in host.channels)
			{
				if (!ch.source.isPlaying || !ch.sound.music)
					continue;
				if (ch.sound == s && !ch.stopAfterFade)
					playing = true;
				else
					Fade(ch, 0f, musicCrossFadeOut, true);
			}
			if (playing)
				return;

			AudioClip clip = Clip(s);
			if (clip == null)
				return;
			Channel started = Start(s, clip, 0f);
			Fade(started, target, musicCrossFadeIn, false);
		}

		public static void Stop(string name)
		{
			Sound s;
			Group g;
			if (sounds.TryGetValue(name, out s))
				Stop(s, null);
			else if (groups.TryGetValue(name, out g))
				Stop(null, g);
		}

		// Fades the sound, or the playing members of the group, to silence over time seconds,
		// then stops them.
		public static void FadeOut(string name, float time)
		{
			LibHost host = LibHost.Current;
			if (host == null)
				return;

			Sound s = null;
			Group g = null;
			if (!sounds.TryGetValue(name, out s) && !groups.TryGetValue(name, out g))
				return;
			foreach (Channel ch in host.channels)
			{
				if (Plays(ch, s, g))
					Fade(ch, 0f, time, true);
			}
		}

		// Fades every music track out over musicCrossFadeOut seconds.
		public static void StopAllMusic()
		{
			LibHost host = LibHost.Current;
			if (host == null)
				return;

			foreach (Channel ch in host.channels)
			{
				if (ch.source.isPlaying && ch.sound.music)
					Fade(ch, 0f, musicCrossFadeOut, true);
			}
		}

		// True while the sound, or any member of the group, is playing (also while fading out).
		public static bool IsPlaying(string name)
		{
			Sound s;
			Group g;
			if (sounds.TryGetValue(name, out s))
				return IsPlaying(s, null);
			if (groups.TryGetValue(name, out g))
				return IsPlaying(null, g);
			return false;
		}

		// True while any music track is playing (also while fading out).
		public static bool IsMusicPlaying()
		{
			LibHost host = LibHost.Current;
			if (host == null)
				return false;

			foreach (Channel ch in host.channels)
			{
				if (ch.source.isPlaying && ch.sound.music)
					return true;
			}
			return false;
		}

		// -------------------- Channels --------------------

		// Whether the channel plays sound s, or a member of group g (one of them is null).
		static bool Plays(Channel ch, Sound s, Group g)
		{
			if (!ch.source.isPlaying)
				return false;
			if (s != null)
				return ch.sound == s;
			return ch.sound.groups.Contains(g);
		}

		static bool IsPlaying(Sound s, Group g)
		{
			LibHost host = LibHost.Current;
			if (host == null)
				return false;

			foreach (Channel ch in host.channels)
			{
				if (Plays(ch, s, g))
					return true;
			}
			return false;
		}

		static void Stop(Sound s, Group g)
		{
			LibHost host = LibHost.Current;
			if (host == null)
				return;

			foreach (Channel ch in host.channels)
			{
				if (Plays(ch, s, g))
					ch.source.Stop();
			}
		}

		static Channel Start(Sound s, AudioClip clip, float volume)
		{
			LibHost host = LibHost.Get();

			// A source that is not playing is free; the pool grows when none is.
			Channel ch = null;
			foreach (Channel c in host.channels)
			{
				if (!c.source.isPlaying)
				{
					ch = c;
					break;
				}
			}
			if (ch == null)
			{
				ch = new Channel();
				ch.source = host.gameObject.AddComponent<AudioSource>();
				host.channels.Add(ch);
			}

			ch.sound = s;
			ch.fadeTime = 0f;
			ch.stopAfterFade = false;
			ch.source.clip = clip;
			ch.source.loop = s.loop;
			ch.source.volume = volume;
			ch.source.Play();
			return ch;
		}

		static void Fade(Channel ch, float to, float time, bool stop)
		{
			if (time <= 0f)
			{
				ch.source.volume = to;
				ch.fadeTime = 0f;
				if (stop)
					ch.source.Stop();
				return;
			}
			ch.fadeFrom = ch.source.volume;
			ch.fadeTo = to;
			ch.fadeTime = time;
			ch.fadeTimer = 0f;
			ch.stopAfterFade = stop;
		}

		// Runs the fades, every frame, from the host.
		internal static void Run(LibHost host)
		{
			foreach (Channel ch in host.channels)
			{
				if (ch.fadeTime <= 0f || !ch.source.isPlaying)
					continue;

				ch.fadeTimer += Time.unscaledDeltaTime;
				float t = Mathf.Clamp01(ch.fadeTimer / ch.fadeTime);
				ch.source.volume = Mathf.Lerp(ch.fadeFrom, ch.fadeTo, t);
				if (t >= 1f)
				{
					ch.fadeTime = 0f;
					if (ch.stopAfterFade)
						ch.source.Stop();
				}
			}
		}

		// -------------------- Errors --------------------

		static AudioClip Clip(Sound s)
		{
			if (s.clip == null)
			{
				s.clip = Resources.Load<AudioClip>(s.name);
				if (s.clip == null && !noClip.Contains(s.name))
				{
					noClip.Add(s.name);
					if (reportErrors)
						Debug.LogWarning("Sounds: no clip found for " + s.name);
				}
			}
			return s.clip;
		}

		static void Unknown(string name)
		{
			if (unknown.Contains(name))
				return;
			unknown.Add(name);
			if (reportErrors)
				Debug.LogWarning("Sounds: not registered: " + name);
		}
	}
}
