using System.Linq;
using Xunit;

public class CutterTests
{
	// The start into dough play with the cookie cutter picked, on dough rolled thin when asked.
	static Play Start(int seed, bool rolled, params string[] then)
	{
		string[] start = { "seed " + seed, "wait 5", "tap feature_MainMenuPlay", "wait 25" };
		string[] roll = { "drag PlayerDough 0 -0.9 0 0 1", "drag PlayerDough 0 0.2 0 -1.1 1",
			"drag PlayerDough -0.6 -0.45 0.6 -0.45 1", "drag PlayerDough 0.6 -0.45 -0.6 -0.45 1" };
		string[] pick = { "tap feature_BingButton", "wait 2.2", "tap tool_CookieCutter", "wait 2.2" };
		return new Play(start.Concat(rolled ? roll : new string[0]).Concat(pick).Concat(then).ToArray());
	}

	// What the start printed from the n-th run of that command on (0 first) to the next such command.
	static string After(Play run, string command, int n)
	{
		return run.output.Split("\n> " + command + "\n")[n + 1];
	}

	// A cookie cut from rolled dough (the cutter is dragged, then tapped) lands on the tray and leaves
	// a hole; after Bing's own cut the game is back in dough play, and a second cookie leads to the oven.
	[Fact]
	public void CutCookiesGoToTheTrayAndTheSecondLeadsToTheOven()
	{
		Play run = Start(1, true, "drag PlayerDough 0 -0.5 0 -0.24 0.5", "tap Cutter_BunnyFull", "wait 12",
			"drag PlayerDough 0 -0.24 0 -0.87 0.5", "tap Cutter_BunnyFull", "wait 5");
		string first = After(run, "tap Cutter_BunnyFull", 0), second = After(run, "tap Cutter_BunnyFull", 1);
		Assert.Contains("game: EGS_COOKIE_CUT_MOVE", first);
		Assert.Contains("cut cookies: Cookie_0 shown on CookieTrayTarget_0", first);
		Assert.Matches(@"\] dough: .* gaps [89]\d\d ", first);
		Assert.EndsWith("game: EGS_DOUGH", first.Split('\n').Last(l => l.Contains("] game: ")));
		Assert.Contains("Cookie_1 shown on CookieTrayTarget_1", second);
		Assert.Contains("game: EGS_OVEN_PREROLL", second);
		Assert.Contains("cookies=2", run.Status);
	}

	// On the lump as it comes, a cut is refused: off the dough Flop asks for more, on it he finds it
	// too thick (and the tool menu opens); no cookie is cut.
	[Fact]
	public void ACutIsRefusedWhereThereIsTooLittleDoughOrItIsTooThick()
	{
		Play run = Start(2, false, "drag PlayerDough 0 -0.5 -1 -0.5 0.5", "tap Cutter_BunnyFull", "wait 3",
			"drag PlayerDough -1 -0.5 0 -0.5 0.5", "tap Cutter_BunnyFull", "wait 3");
		string off = After(run, "tap Cutter_BunnyFull", 0), on = After(run, "tap Cutter_BunnyFull", 1);
		Assert.Contains("NO CUT: Not enough", off);
		Assert.Matches(@"sound: Flop/Cutting/(7.Mmm.HaveAnotherTry|8.IThinkWeNeedABitMore)", off);
		Assert.Contains("NO CUT: Too thick", on);
		Assert.Matches(@"sound: Flop/Cutting/(9.ThatsABitThickTryRollingItThinner|10.HmmABitTooThick.RollItSomeMore)", on);
		Assert.DoesNotContain("Cut cookie", run.output);
		Assert.Contains("view=EVS_MENU", run.Status);
		Assert.Contains("cookies=0", run.Status);
	}
}
