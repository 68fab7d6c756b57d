using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BakeTests
{
	static readonly string[] Oven = { "EGS_OVEN_PREROLL", "EGS_OVEN_LOADING", "EGS_OVEN_TIMER_SET", "EGS_OVEN_TIMER_WAIT",
		"EGS_OVEN_TIMER_RESPONSE", "EGS_COOKIE_RESULT", "EGS_COOKIE_TO_RACK", "EGS_COOKIES_DELIVER", "EGS_GET_A_COOKIE", "EGS_DECORATING" };

	static string[] FromOven(Play run)
	{
		string[] game = run.Events("game");
		return game.Skip(Array.IndexOf(game, "EGS_OVEN_PREROLL")).ToArray();
	}

	// The frame of the first event line with this text.
	static int Frame(Play run, string text)
	{
		return int.Parse(Regex.Match(run.output, "\\[f=(\\d+)\\] " + Regex.Escape(text)).Groups[1].Value);
	}

	[Fact]
	public void TwoCookiesBakeUntilThePlayerStopsThemAndReachTheTable()
	{
		// The second cookie goes straight to the oven; the bake starts about 13 s later, the minimum time 8 s after that.
		Play run = new Play(BingTests.CutOne.Concat(new[] { "drag Cutter_BunnyFull 0 0 0 0.5 0.8", "wait 1", "hold Cutter_BunnyFull 1.2",
			"wait 16", "tap flopResponseButton", "wait 10", "tap flopResponseButton", "wait 30", "print" }).ToArray());

		Assert.Equal(Oven, FromOven(run));
		Assert.Contains("state_change: state_name=baking, CookiesCut=2", run.Events("analytics"));
		Assert.Single(Regex.Matches(run.output, "BING: Cut his cookie"));
		Assert.Equal(new[] { "OVEN_PREROLL", "OVEN_LOADING", "OVEN_TIMER", "COOKIE_RESULT", "COOKIE_TO_RACK", "COOKIES_DELIVER", "ICING" },
			Regex.Matches(run.output.Substring(run.output.IndexOf("game: EGS_OVEN_PREROLL")), "BING: New State: EBS_(\\w+)_M").Select(m => m.Groups[1].Value));

		// Too early: "a bit longer", and the cookies keep browning.
		string early = BingTests.Part(run, "tap flopResponseButton", 0);
		Assert.Matches("Playing Flop AnimVoice: (fLSBitLonger|fLSNearlyReady)", early);
		Assert.Contains("game=EGS_OVEN_TIMER_WAIT", early);
		// Later: Flop takes them out, at the burn level of that moment.
		string stop = BingTests.Part(run, "tap flopResponseButton", 1);
		string burn = Regex.Match(stop, "burn=([0-9.]+)").Groups[1].Value;
		Assert.InRange(float.Parse(burn, System.Globalization.CultureInfo.InvariantCulture), 0.45f, 0.65f);
		Assert.Contains("game: EGS_OVEN_TIMER_RESPONSE", stop);
		Assert.EndsWith("burn=" + burn + " cam=ECT_FULL", run.Status);
		string[] browning = run.Events("browning").Where(b => b.StartsWith("cookie")).ToArray();
		Assert.Equal(new[] { "0.0", "0.1", "0.2", "0.3", "0.4", "0.5" }, browning.Select(b => b.Substring("cookie offset ".Length, 3)));
		Assert.Equal("cookie offset 0.5 bakedness 0.5, bing offset 0.5 bakedness 0.5", browning.Last());
		Assert.All(run.Events("oven smoke"), s => Assert.Equal("none", s));
		Assert.Contains("burnt False", run.output);

		// The cookies go Flop's tray, his rack, the cooling rack, and the first one to the table.
		Assert.Equal(new[] { "CookieTrayTarget_0 CookieTrayTarget_1", "FlopsTrayTarget_0 FlopsTrayTarget_1",
			"FlopsCoolingRackTarget_0 FlopsCoolingRackTarget_1", "CoolingRackTarget_0 CoolingRackTarget_1", "PlayerDough CoolingRackTarget_1" },
			run.Events("cookies follow").SkipWhile(c => c != "CookieTrayTarget_0 CookieTrayTarget_1"));
	}

	[Fact]
	public void LeftUntilTheTimerRingsTheCookiesBurnAndSmoke()
	{
		Play run = new Play(BingTests.OvenTrigger.Concat(new[] { "wait 60", "print" }).ToArray());

		Assert.Equal(Oven, FromOven(run));
		Assert.Contains("EVENT: Event_ChickieTimerFinished", run.output);
		Assert.Contains("burnt True", run.output);
		Assert.Contains("state_change: state_name=baking_result, BurntPercentage=100", run.Events("analytics"));
		Assert.Equal("cookie offset 1.0 bakedness 1.0, bing offset 1.0 bakedness 1.0", run.Events("browning").Last());

		// Smoke starts between 0.7 and 0.8 of the way to burnt (the curve passes 0.1 at 0.73), and bursts out
		// when Flop opens the door.
		int smoke = Frame(run, "oven smoke: door edge inside");
		Assert.InRange(smoke, Frame(run, "browning: cookie offset 0.7"), Frame(run, "browning: cookie offset 0.8"));
		Assert.True(Frame(run, "oven smoke: door open") > Frame(run, "flop clip: oven3-TakeOut"));
		Assert.Contains("Playing Bing AnimVoice: ls62SmokeComing", run.output);

		// Flop and Bing say so.
		string result = run.output.Substring(run.output.IndexOf("game: EGS_OVEN_TIMER_RESPONSE"));
		Assert.Contains("Playing Flop AnimVoice: fLS14Burning", result);
		Assert.Contains("sound: Music/BingBakeApp_Music_Stings_Short_Various_5_Sad", result);
		Assert.Matches("Playing Bing AnimVoice: (ls43OhNo|ls61SmellsBurny|bLSCanEatThemFlop)|sound: Bing/63_", result);
		Assert.Matches("Playing Flop AnimVoice: (fLSNoBigThing|fLSCantEat|fLSNotReally2)", result);
		Assert.Contains(run.Events("cookies follow"), c => c.StartsWith("PlayerDough"));
	}
}
