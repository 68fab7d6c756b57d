/*
 * Runs Play from the main menu into dough play and checks the game-state and camera sequences,
 * that dough is present, and that the kitchen intro speaks.
 */
using System.Linq;
using Xunit;

public class IntroTests
{
	// The sound lines from one game state's first line to another's.
	static string[] Voices(Play run, string from, string to)
	{
		// LastIndexOf starts from the latest entry into the first state; the cut ends at the next
		// line of the second.
		string s = run.output.Substring(run.output.LastIndexOf("game: " + from));
		s = s.Substring(0, s.IndexOf("game: " + to));
		return s.Split('\n').Where(l => l.Contains("] sound: Bing/") || l.Contains("] sound: Flop/")).ToArray();
	}

	[Fact]
	public void PlayRunsTheFullIntroIntoDoughPlay()
	{
		Play run = new Play("wait 5", "tap feature_MainMenuPlay", "wait 22");
		// Skip(3) passes the pre-startup, startup and main-menu states.
		Assert.Equal(new[] { "EGS_MAIN_MENU_FADE_PLAY", "EGS_OUTSIDE_INTRO", "EGS_KITCHEN_INTRO", "EGS_DOUGH" }, run.Events("game").Skip(3));
		Assert.Equal(new[] { "ECT_FULL", "ECT_INTRO_HIGH_START", "ECT_INTRO_LOGO", "ECT_FULL", "ECT_TABLE" }, run.Events("camera on mark"));
		Assert.Equal(new[] { "at ECT_FULL", "at ECT_INTRO_LOGO", "at ECT_FULL", "at ECT_TABLE" }, run.Events("camera"));
		Assert.DoesNotContain("total 0.00", run.Events("dough").Last());
		Assert.DoesNotContain("total 0.00", run.Events("bing dough").Last());
		Assert.EndsWith("shown", run.Events("bing dough").Last());
		Assert.Contains("flop=EFS_IDLE_M", run.Status);
		string[] voices = Voices(run, "EGS_KITCHEN_INTRO", "EGS_DOUGH");
		Assert.Contains(voices, v => v.Contains("Hello"));
		// At least two Bing or Flop lines play between the kitchen intro and dough play.
		Assert.True(voices.Length >= 2);
	}
}
