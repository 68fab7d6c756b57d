using System.Linq;
using System.Text.RegularExpressions;
using com.draritec.lib;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SoundsTests
{
	// In the main menu (nothing else speaks there), through the groups VoiceData registers: a second
	// Flop line cuts the first, a second ShakerFull is dropped while the first plays, and "Flop"
	// plays for the clip's length (2 s).
	[Fact]
	public void GroupsCutOrIgnoreWhatTheyArePlaying()
	{
		const string lib = "call com.draritec.lib.Sounds.";
		Play run = new Play("wait 5", lib + "Play ShakerFull", lib + "Play ShakerFull", lib + "Play Flop", lib + "Play Flop", "print",
			"wait 1.5", lib + "IsPlaying Flop", "wait 0.6", lib + "IsPlaying Flop");
		string[] sounds = run.Events("sound");
		Assert.Single(sounds, s => s.StartsWith("SFX/BingBakeApp_FX_Shaker_Full"));
		Assert.Equal(2, sounds.Count(s => s.StartsWith("Flop/")));
		string playing = run.output.Split('\n').First(l => l.StartsWith("  playing: "));
		Assert.Single(playing.Split(", "), s => s.Contains("Flop/"));
		Assert.Single(playing.Split(", "), s => s.Contains("Shaker_Full"));
		Assert.Equal(new[] { "True", "False" }, Regex.Matches(run.output, "Sounds.IsPlaying returned (\\w+)").Select(m => m.Groups[1].Value));
	}

	static AudioSource Playing(string clip)
	{
		return Object.FindObjectsOfType<AudioSource>().SingleOrDefault(a => a.isPlaying && a.clip != null && a.clip.name == clip);
	}

	static void Frames(int n)
	{
		for (; n > 0; n--)
			Engine.Frame();
	}

	// A track fades in over musicCrossFadeIn; the next one fades in while the first fades out over
	// musicCrossFadeOut and stops; StopAllMusic fades the last one out.
	[Fact]
	public void MusicCrossFades()
	{
		Engine.Reset();
		Sounds.musicCrossFadeIn = 0.5f;
		Sounds.musicCrossFadeOut = 1f;
		Sounds.RegisterMusic("Test/MusicA", 0.8f, true);
		Sounds.RegisterMusic("Test/MusicB", 0.4f, true);
		Sounds.Play("Test/MusicA");
		AudioSource a = Playing("Test/MusicA");
		Frames(6);
		Assert.InRange(a.volume, 0.3f, 0.5f);
		Frames(10);
		Assert.Equal(0.8f, a.volume, 3);

		Sounds.Play("Test/MusicB");
		Sounds.Play("Test/MusicB");
		AudioSource b = Playing("Test/MusicB");
		Frames(15);
		Assert.Equal(0.4f, b.volume, 3);
		Assert.InRange(a.volume, 0.3f, 0.5f);
		Frames(16);
		Assert.False(a.isPlaying);

		Sounds.StopAllMusic();
		Frames(15);
		Assert.True(Sounds.IsMusicPlaying());
		Assert.InRange(b.volume, 0.15f, 0.25f);
		Frames(16);
		Assert.False(Sounds.IsMusicPlaying());
	}

	// Each call runs once, after its delay of game time; one asked for by a callback waits for the
	// next frame.
	[Fact]
	public void DelaysCallOnceAfterTheirDelay()
	{
		Engine.Reset();
		int calls = 0, nested = 0;
		Delays.Invoke(delegate { calls++; Delays.Invoke(delegate { nested++; }, 0f); }, 0.45f);
		Frames(13);
		Assert.Equal(0, calls);
		Frames(1);
		Assert.Equal(1, calls);
		Assert.Equal(0, nested);
		Frames(30);
		Assert.Equal(1, calls);
		Assert.Equal(1, nested);
	}

	// A Flop line through VoiceData: its sound starts through Delays VOICE_DELAY later, once, and
	// VoiceData's count of pending calls goes back to nothing; a Bing line from an animation event
	// plays on Bing.
	[Fact]
	public void ADelayedVoicePlaysOnce()
	{
		Play run = new Play("wait 5", "call VoiceData.PlayFlopVoices fLSOh", "call VoiceData.AnyVoicesActiveOrQueued",
			"wait 3", "call VoiceData.AnyVoicesActiveOrQueued", "call VoiceDataHelper.PlayBingVoice ls1Hello");
		Assert.Contains("PlayFlopVoices returned True", run.output);
		Assert.Single(run.Events("sound"), s => s.StartsWith("Flop/"));
		Assert.Equal("Flop/Generic/11Oh", run.Events("sound").Last());
		Assert.Equal(new[] { "True", "False" }, Regex.Matches(run.output, "AnyVoicesActiveOrQueued returned (\\w+)").Select(m => m.Groups[1].Value));
		Assert.Contains("Playing Bing AnimVoice: ls1Hello", run.output);
	}

	// SoundManager: a sound asked for a second ahead starts a second later, so its 2 s clip still
	// plays 2.5 s on, and the off track stops the music.
	[Fact]
	public void SoundManagerDelaysASoundAndTurnsTheMusicOff()
	{
		Engine.Reset();
		SoundManager.sInst = null;
		GameObject audio = new GameObject("Audio");
		audio.SetActive(false);
		SoundManager sm = audio.AddComponent<SoundManager>();
		AudioSource sfx = audio.AddComponent<AudioSource>(), music = audio.AddComponent<AudioSource>();
		sm.sfx = new[] { new SoundManager.SoundSfx { sfx = SoundManager.eSfx.SFX_ROLLING_HAPPY, sound = sfx } };
		sm.music = new[] { new SoundManager.SoundMusic { track = SoundManager.eMusic.MUSIC_MAIN, sound = music } };
		audio.SetActive(true);
		sfx.clip = Resources.Load<AudioClip>("Test/Sfx");
		music.clip = Resources.Load<AudioClip>("Test/Music");

		sm.PlaySound(SoundManager.eSfx.SFX_ROLLING_HAPPY, 1f);
		Frames(75);
		Assert.True(sfx.isPlaying);

		sm.PlayMusic(SoundManager.eMusic.MUSIC_MAIN);
		Assert.True(music.isPlaying);
		sm.PlayMusic(SoundManager.eMusic.MUSIC_OFF);
		Assert.False(music.isPlaying);
	}
}
