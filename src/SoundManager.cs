/*
 * Plays sound effects and music by enum, using arrays indexed by enum value that Awake fills from
 * the inspector lists and asserts have no duplicates. soundMode gates all playback, and
 * currMusicTrack records the current track so that repeated requests do not restart it.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour 
{
	public static SoundManager sInst = null;

	public enum eSfx
	{
		SFX_ROLLING_HAPPY,
		SFX_ROLLING_SAD,
		SFX_NUM
	};

	public enum eMusic
	{
		MUSIC_MAIN,

		MUSIC_OFF
	};

	private eMusic currMusicTrack = eMusic.MUSIC_OFF;

	[System.Serializable]
	public struct SoundSfx
	{
		public eSfx sfx;
		public AudioSource sound;
	}
	public SoundSfx[] sfx;

	[System.Serializable]
	public struct SoundMusic
	{
		public eMusic track;
		public AudioSource sound;
	}
	public SoundMusic[] music;

	/// <summary>
	/// Effects play when it is non-zero; music plays only when it equals 1.
	/// </summary>
	public static int soundMode = 1; // 0 = off, 1 = on

	private AudioSource[] sfxRef; // Fixed size!
	private AudioSource[] musicRef;

	void Awake()
	{
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;

		// Fixed size
		sfxRef = new AudioSource[(int)eSfx.SFX_NUM];

		// Index!
		foreach (SoundSfx sSfx in sfx)
		{
			Global.Assert(sfxRef[(int)sSfx.sfx] == null, "Duplicate sound entry: " + sSfx.sound.name);
			sfxRef[(int)sSfx.sfx] = sSfx.sound;
		}

		// Sized by MUSIC_OFF, so that value has no slot; the playback and stop code skip it.
		musicRef = new AudioSource[(int)eMusic.MUSIC_OFF];

		// Index!
		foreach (SoundMusic sM in music)
		{
			Global.Assert(musicRef[(int)sM.track] == null, "Duplicate music entry: " + sM.sound.name);
			musicRef[(int)sM.track] = sM.sound;
		}
	}

	public void PlaySound(eSfx sound)
	{

	PlaySound(sound, true);
	}

	/// <summary>
	/// Picks one of randomVariations consecutive enum values starting at sound; for example, 2 from
	/// SFX_ROLLING_HAPPY gives HAPPY or SAD. Without interrupt, nothing plays while any of them is
	/// already playing.
	/// </summary>
	public void PlaySound(eSfx sound, int randomVariations, bool interrupt)
	{
		if (!interrupt)
		{
			for (int i = 0; i < randomVariations; i++)
			{
				if (sfxRef[(int)sound + i].isPlaying)
				{
					return;
				}
			}
		}

		PlaySound(sound + Random.Range(0, randomVariations), interrupt);
	}

	public void PlaySound(eSfx sound, bool interrupt)
	{
		if (soundMode != 0)
		{
			if (sfxRef[(int)sound] == null)
			{
				Global.DebugLogError("No sound to play: " + sound);
				return;
			}

			// Don't play if interrupt is disabled and the clip is playing
			if (interrupt || !sfxRef[(int)sound].isPlaying)
			{
				Global.DebugLog("Play sound: " + sound);
				sfxRef[(int)sound].Play();
			}
		}
	}

	public void PlaySound(eSfx sound, float delay)
	{
		if (soundMode != 0)
		{
			// Have to schedule sound induvidually
			sfxRef[(int)sound].Play((ulong)(44100.0f * delay));
		}
	}

	public void StopSound(eSfx sound)
	{
		if ((int)sound < sfxRef.Length && sfxRef[(int)sound] != null)
		{
			sfxRef[(int)sound].Stop();
		}
	}

	public void StopAllSounds()
	{
		for (int i = 0; i < sfxRef.Length; i++)
		{
			if (sfxRef[i] != null)
			{
				sfxRef[i].Stop();
			}
		}
	}

	public void PlayMusic()
	{
		eMusic newMusic = currMusicTrack;

		// Clearing the track first makes StopMusic do nothing and lets the restart check pass, so
		// the recorded track plays again, including one recorded while soundMode was off.
		currMusicTrack = eMusic.MUSIC_OFF;

		PlayMusic(newMusic);
	}

	public void PlayMusic(eMusic musicTrack)
	{
		Global.DebugLog("Play music: " + musicTrack);

		// Avoid restarting
		if (currMusicTrack == musicTrack)
			return;

		StopMusic();

		// The track is recorded even when soundMode keeps it from playing.
		currMusicTrack = musicTrack;

		if (soundMode == 1 && musicTrack != eMusic.MUSIC_OFF)
			musicRef[(int)musicTrack].Play();
	}

	public void StopMusic()
	{
		if (currMusicTrack != eMusic.MUSIC_OFF)
		{
			musicRef[(int)currMusicTrack].Stop();
			currMusicTrack = eMusic.MUSIC_OFF;
		}
	}
}
