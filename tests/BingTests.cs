using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BingTests
{
	// From the start (seeded first, so the run repeats exactly and no Bing moment cuts in): rolls the
	// dough flat and cuts one bunny cookie.
	internal static readonly string[] CutOne = new[] { "seed 1", "wait 5", "tap feature_MainMenuPlay", "wait 25" }
		.Concat(Enumerable.Repeat(new[] { "drag PlayerDough 0 -1.2 0 1.2 0.7", "drag PlayerDough -0.4 1.2 -0.4 -1.2 0.7",
			"drag PlayerDough 0.4 -1.2 0.4 1.2 0.7", "drag PlayerDough -1.2 0 1.2 0 0.7" }, 4).SelectMany(d => d))
		.Concat(new[] { "tap feature_BingButton", "wait 2", "tap tool_CookieCutter", "wait 3", "hold Cutter_BunnyFull 1.2", "wait 8" })
		.ToArray();

	// From the start to the oven with the debug menu's oven trigger (one cookie).
	internal static readonly string[] OvenTrigger = { "seed 1", "wait 5", "tap feature_MainMenuPlay", "wait 25",
		"call GameManager.ToggleDebugMenu", "gui OVEN TRIGGER", "call GameManager.ToggleDebugMenu" };

	// What was printed from the n-th run of the command on, over `count` commands.
	internal static string Part(Play run, string command, int n = 0, int count = 1)
	{
		string[] chunks = ("\n" + run.output).Split("\n> ");
		int[] at = Enumerable.Range(0, chunks.Length).Where(i => chunks[i].StartsWith(command + "\n")).ToArray();
		Assert.True(at.Length > n, "no command " + command);
		return string.Join("\n> ", chunks.Skip(at[n]).Take(count));
	}

	[Fact]
	public void WithOneCookieBingCutsHisOwnAndTheGameGoesBackToDough()
	{
		Play run = new Play(CutOne.Concat(new[] { "wait 4", "tap feature_BingButton", "wait 3", "tap cookieTray", "wait 1" }).ToArray());

		string[] game = run.Events("game");
		Assert.Equal(new[] { "EGS_COOKIE_CUT_MOVE", "EGS_DOUGH", "EGS_OVEN_PREROLL" }, game.Skip(Array.IndexOf(game, "EGS_COOKIE_CUT_MOVE")));
		string cutOut = run.output.Substring(run.output.IndexOf("BING: New State: EBS_COOKIE_CUTTER_M"));
		Assert.Contains("FLOP: New Controller State: EFS_COOKIE_CUTTER_M", cutOut);
		Assert.Contains("bing clip: CutCookieMoment", cutOut);
		Assert.Matches("BING: Cut his cookie[\\s\\S]*game: EGS_DOUGH", cutOut);
		Assert.Contains("hidden, parts 3, tray cookie shown, has cut his own", run.Events("bing cookie"));
		// The tray then bakes the one cookie.
		Assert.Contains("state_change: state_name=baking, CookiesCut=1", run.Events("analytics"));
	}

	// Prodded in dough (this seed picks the break-dough moment), Bing's dough tears during the moment.
	[Fact]
	public void InTheBreakDoughMomentBingsDoughTears()
	{
		Play run = new Play("seed 64", "wait 5", "tap feature_MainMenuPlay", "wait 27", "tap feature_BingButton", "wait 14");

		int at = run.output.IndexOf("BING: New State: EBS_BING_MOMENT_BREAK_DOUGH");
		string moment = run.output.Substring(at, run.output.IndexOf("BING: Moment finished") - at);
		Assert.Matches("bing clip: BreakDough[\\s\\S]*BREAKING BINGS DOUGH[\\s\\S]*bing dough: ", moment);
		// His dough's total before the moment, then during it: a band of it is gone.
		float before = DecoratingTests.Number(Regex.Matches(run.output.Substring(0, at), "bing dough: total [\\d.]+").Last().Value, "total");
		float during = DecoratingTests.Number(moment.Substring(moment.IndexOf("bing dough: ")), "total");
		Assert.True(during < before - 20, before + " -> " + during);
	}

	[Fact]
	public void TappingBingNeedsTheToolMenuThenHeSaysHello()
	{
		Play run = new Play("seed 1", "wait 5", "tap feature_MainMenuPlay", "wait 25", "tap Bing", "wait 3",
			"seed 4", "tap feature_BingButton", "wait 8", "tap Bing", "wait 3");

		Assert.Contains("hits Bing", Part(run, "tap Bing", 0));
		Assert.DoesNotContain("Playing Bing AnimVoice", Part(run, "tap Bing", 0, 2));
		Assert.Contains("hud: ES_MENU_MAIN", Part(run, "wait 8"));
		Assert.Matches("Playing Bing AnimVoice: (ls1Hello|ls28Haha)", Part(run, "tap Bing", 1, 2));
	}

	[Fact]
	public void WhileThePlayerDecoratesBingDecoratesHisCookieAndLaterEatsIt()
	{
		Play run = new Play(OvenTrigger.Concat(new[] { "call BingAnimationManager.BingUsedIcing", "wait 20", "tap flopResponseButton",
			"wait 60", "call BingAnimationManager.BingUsedIcing", "tap feature_Presentation", "wait 8", "tap feature_Eat", "wait 6" }).ToArray());

		Assert.Equal(new[] { "False", "True" }, Regex.Matches(run.output, "BingUsedIcing returned (\\w+)").Select(m => m.Groups[1].Value));
		// The view comes to Bing as decorating starts; this run he does his decoration set there and then.
		string deco = run.output.Substring(run.output.IndexOf("game: EGS_DECORATING"));
		Assert.Contains("bing clip: Decorate", deco);
		string[] cookie = run.Events("bing cookie");
		int plate = Array.IndexOf(cookie, "at bingCookiePlate, parts 3");
		Assert.Equal(new[] { "hidden, parts 3", "at bingCookiePlate, parts 3", "at bingCookiePlate +icing, parts 3",
			"at bingCookiePlate +icing +sprinkles, parts 3", "at bingCookiePlate +icing +sprinkles +decorations, parts 3" }, cookie.Skip(plate - 1).Take(5));
		// Flop answers with a chuckle (only his reactions to Bing have these), and Bing's tool changes after 30 s.
		Assert.Contains("sound: Flop/Walla/BNG_BakeApp_Flop_VO_Walla_Chuckle_", deco);
		Assert.Matches("BING: Next tool: EFA_\\w+\nBING: New State: EBS_(SPRINKLES|PIECES)_M", deco);

		Assert.Contains("at presentationTargetBing +icing +sprinkles +decorations, parts 3", cookie);
		Assert.Contains("bing clip: Eat", BingTests.Part(run, "tap feature_Eat"));
		// He eats it all (and with the one cookie eaten the presentation repeats with his cookie whole).
		Assert.Contains("at presentationTargetBing +icing +sprinkles +decorations, parts 0", cookie);
	}
}
