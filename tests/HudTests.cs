/*
 * Checks the menus, the tool buttons and two engine helpers. Most tests run a scripted Play
 * session in its own process and assert on the labelled event lines and the status it prints. The
 * fader and FindChild tests instead build objects directly in the test process and drive Engine
 * frames themselves, each starting from Engine.Reset.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// In the Engine collection for the one in-process test (FindChild).
[Collection("Engine")]
public class HudTests
{
	/// <summary>
	/// The print 0.25 s after the Play tap catches the fader mid-fade; the loader has closed and
	/// the HUD ends with its menu off.
	/// </summary>
	[Fact]
	public void PlayFadesOutTheMainMenuAndStartsTheIntro()
	{
		Play run = new Play("wait 5", "tap feature_MainMenuPlay", "wait 0.25", "print", "wait 2");
		// Equal on the whole list means no other game state is entered in the 2 s after the print.
		Assert.Equal(new[] { "EGS_PRE_STARTUP", "EGS_STARTUP", "EGS_MAIN_MENU", "EGS_MAIN_MENU_FADE_PLAY", "EGS_OUTSIDE_INTRO" }, run.Events("game"));
		Assert.Contains("  fader: fading", run.output);
		Assert.Contains("closed", run.Events("loader"));
		Assert.Equal("ES_MENU_OFF", run.Events("hud").Last());
	}

	// A short press opens nothing; a long one opens the parents' area over the blurred loader, whose
	// buttons open the text pages; Back closes a page, then the area.
	[Fact]
	public void HoldingParentsOpensTheParentsAreaAndItsPages()
	{
		// The 2.5 s hold counts as the short press, so the print after it still shows the main
		// menu with no page. The 3.2 s hold opens the area, and the final Back, with no page left
		// open, closes it.
		Play run = new Play("wait 4", "hold feature_MainMenuParents 2.5", "wait 2.5", "print",
			"hold feature_MainMenuParents 3.2", "wait 2.2",
			"tap feature_ParentsCredits", "wait 1", "tap feature_ParentsBack", "wait 1",
			"tap feature_ParentsPrivacyPolicy", "wait 1", "tap feature_ParentsBack", "wait 1",
			"tap feature_ParentsEULA", "wait 1", "tap feature_ParentsBack", "wait 1",
			"tap feature_ParentsBack", "wait 2.2");
		// The HUD going from main menu to main menu shows that the short hold changed nothing.
		Assert.Contains("  hud: ES_MENU_MAIN_MENU -> ES_MENU_MAIN_MENU", run.output);
		Assert.Contains("  parents page: none, loader blur off", run.output);
		// Each page opens from, and goes back to, "none, loader blur on"; blur turns off only with
		// the last Back.
		Assert.Equal(new[] { "none, loader blur off", "none, loader blur on", "page_Credits, loader blur on", "none, loader blur on",
			"page_PrivacyPolicy, loader blur on", "none, loader blur on", "page_EULA, loader blur on", "none, loader blur on",
			"none, loader blur off" }, run.Events("parents page"));
		// Splitting on spaces keeps only the state name from each hud line.
		Assert.Equal(new[] { "ES_MENU_OFF", "ES_MENU_MAIN_MENU", "ES_MENU_PARENTS", "ES_MENU_MAIN_MENU" }, run.Events("hud").Select(h => h.Split(' ')[0]));
		Assert.DoesNotContain("error:", run.output);
	}

	// Each tool button picks its tool and shows only itself selected; a cutter shape picks its index;
	// touching the table closes the menu.
	[Fact]
	public void ToolButtonsPickTheirTool()
	{
		// After each pick the menu is reopened, except that Circle and Star are tapped straight
		// after the cookie cutter. The last drag is a short press on the table at one point.
		Play run = new Play("seed 2", "wait 5", "tap feature_MainMenuPlay", "wait 22",
			"tap feature_BingButton", "wait 2.2", "tap tool_Hands", "wait 2.2",
			"tap feature_BingButton", "wait 2.2", "tap tool_Cutter", "wait 2.2",
			"tap feature_BingButton", "wait 2.2", "tap tool_CookieCutter", "wait 2.2", "tap tool_Cutter_Circle", "tap tool_Cutter_Star",
			"tap feature_BingButton", "wait 2.2", "tap tool_RollingPin", "wait 2.2",
			"tap feature_BingButton", "wait 2.2", "drag Table 4 -3 4 -3 0.1", "wait 2.2");
		Assert.DoesNotContain("error:", run.output);
		Assert.Contains("ES_MENU_MAIN [feature_MoreDough tool_CookieCutter tool_Cutter tool_Hands tool_RollingPin]", run.Events("hud"));
		// Replace drops " index" and Split keeps what comes before the first comma, leaving the
		// tool and its number. The first two entries come before any tap; the cookie cutter is
		// picked with 3, then with 0 and 2 for Circle and Star.
		Assert.Equal(new[] { "EFA_FINGERS 0", "EFA_ROLLING_PIN 0", "EFA_FINGERS 0", "EFA_CUT 0", "EFA_COOKIE_CUTTER 3", "EFA_COOKIE_CUTTER 0",
			"EFA_COOKIE_CUTTER 2", "EFA_ROLLING_PIN 0" }, run.Events("tool picked").Select(t => t.Replace(" index", "").Split(',')[0]));
		// Each picked line ends with the ToolManager tag and its own first word, the tool name.
		Assert.All(run.Events("tool picked"), t => Assert.EndsWith("ToolManager " + t.Split(' ')[0], t));
		// (The first line is from before ToolHUDManager.Reset picks the default cutter.)
		Assert.Equal(new[] { "tool_Hands tool_Cutter_BunnyFull", "tool_RollingPin tool_Cutter_BunnyFull", "tool_Hands tool_Cutter_BunnyFull",
			"tool_Cutter tool_Cutter_BunnyFull", "tool_CookieCutter tool_Cutter_BunnyFull", "tool_CookieCutter tool_Cutter_Circle",
			"tool_CookieCutter tool_Cutter_Star", "tool_RollingPin tool_Cutter_Star" },
			run.Events("hud picked").Skip(1).Select(p => string.Join(" ", p.Split(' ').Where(b => b.StartsWith("tool_")))));
		// The table press casts from Main Camera and hits Table, which closes the menu to
		// ES_MENU_DOWN in the table view.
		Assert.Contains("(Main Camera, hits Table)", run.output);
		Assert.Contains("view=EVS_TABLE hud=ES_MENU_DOWN", run.Status);
	}

	// An instant fade-out hides an object whose fade-in has finished, and calls back.
	[Fact]
	public void AnInstantFadeOutHidesAShownObject()
	{
		Engine.Reset();
		GameObject go = new GameObject("faded");
		go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("plain"));
		ObjectFader fader = go.AddComponent<ObjectFader>();
		int calls = 0;
		fader.d_onFadeOut = delegate { calls++; };
		// Ten frames let the fade-in run to its end before the instant fade-out.
		fader.Fade(true);
		for (int n = 0; n < 10; n++)
			Engine.Frame();
		Assert.True(go.activeSelf);
		fader.FadeInstant(false, true);
		Assert.False(go.activeSelf);
		Assert.Equal(0f, go.renderer.material.color.a);
		// The delegate is counted twice across the fade-in and the instant fade-out.
		Assert.Equal(2, calls);
	}

	/// <summary>
	/// FindChild searches only below the root: an inactive parent does not hide a grandchild, the
	/// root's own name is not matched, and an unknown name gives null.
	/// </summary>
	[Fact]
	public void FindChildFindsInactiveDescendantsAtAnyDepth()
	{
		Engine.Reset();
		GameObject root = new GameObject("root");
		GameObject mid = new GameObject("mid");
		GameObject deep = new GameObject("deep");
		mid.transform.SetParent(root.transform);
		deep.transform.SetParent(mid.transform);
		// Deactivating mid makes deep inactive in the hierarchy too, which the search has to get
		// past.
		mid.SetActive(false);
		Assert.Same(deep, root.FindChild("deep"));
		Assert.Null(root.FindChild("root"));
		Assert.Null(root.FindChild("none"));
	}
}
