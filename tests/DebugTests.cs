using System;
using System.Linq;
using Xunit;

public class DebugTests
{
	// The debug menu's buttons are there only once GameManager.ToggleDebugMenu has opened it; OVEN
	// TRIGGER then bakes straight from the dough, with no cookie cut, as if one had been.
	[Fact]
	public void OvenTriggerBakesAtOnceWithOneCookie()
	{
		Play run = new Play("wait 5", "tap feature_MainMenuPlay", "wait 25",
			"gui OVEN TRIGGER", "call GameManager.ToggleDebugMenu", "gui OVEN TRIGGER", "wait 10");
		Assert.Equal(new[] { "no such button", "clicked" }, run.Events("gui OVEN TRIGGER"));
		string[] game = run.Events("game");
		Assert.Equal(new[] { "EGS_DOUGH", "EGS_OVEN_PREROLL", "EGS_OVEN_LOADING" }, game.Skip(Array.IndexOf(game, "EGS_DOUGH")).Take(3));
		Assert.Contains("state_change: state_name=baking, CookiesCut=1", run.Events("analytics"));
	}

	// The DOUGH page's auto finger pushes the rolled dough out from the grid's centre, with no NaN
	// velocity at the centre itself; after the main page's restart the page is still there.
	[Fact]
	public void TheDoughPageAutoFingerPushesAndThePageOutlastsARestart()
	{
		Play run = new Play("seed 1", "wait 5", "tap feature_MainMenuPlay", "wait 25", "drag PlayerDough 0 -0.9 0 0.3 1", "wait 2",
			"call GameManager.ToggleDebugMenu", "gui DOUGH", "gui Auto: False", "frames 3", "gui Auto: True", "call GameManager.ToggleDebugMenu",
			"call GameManager.ToggleDebugMenu", "gui Restart", "call GameManager.ToggleDebugMenu", "wait 20",
			"call GameManager.ToggleDebugMenu", "gui DOUGH", "gui RESET DOUGH");
		string auto = run.output.Substring(run.output.IndexOf("> frames 3"));
		Assert.Contains("] dough: ", auto.Substring(0, auto.IndexOf("> gui Auto: True")));
		Assert.DoesNotMatch(@"dough: .* nan [1-9]", run.output);
		Assert.Equal(new[] { "clicked" }, run.Events("gui RESET DOUGH"));
	}

	// A play from the start to the presentation, and the app losing and regaining focus there.
	[Fact]
	public void APlaySendsItsAnalyticsEvents()
	{
		Play run = new Play("seed 1", "wait 5", "tap feature_MainMenuPlay", "wait 25", "call GameManager.ToggleDebugMenu",
			"gui OVEN TRIGGER", "call GameManager.ToggleDebugMenu", "wait 60", "tap feature_Presentation", "wait 10",
			"focus false", "focus true");
		string[] sent = run.Events("analytics");
		const string state = "state_change: state_name=";
		Assert.StartsWith("app_start: time=", sent[0]);
		Assert.Equal(new[] { "startup", "dough", "baking, CookiesCut=1", "baking_result, BurntPercentage=100", "decorating", "presentation" },
			sent.Where(e => e.StartsWith(state)).Select(e => e.Substring(state.Length)));
		Assert.Contains("button_press: button=start", sent);
		Assert.Equal(new[] { "focus_event: focus_state=lost_focus", "focus_event: focus_state=has_focus" }, sent.Skip(sent.Length - 2));
	}
}
