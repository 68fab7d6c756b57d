using System.Collections.Generic;
using System.Linq;
using Xunit;

public class DecoratingTests
{
	// From Play to decorating the one (uncut) cookie the debug menu's oven trigger bakes.
	static string[] Baked(params string[] then)
	{
		return new[] { "seed 3", "wait 5", "tap feature_MainMenuPlay", "wait 25", "call GameManager.ToggleDebugMenu", "gui OVEN TRIGGER",
			"call GameManager.ToggleDebugMenu", "wait 60" }.Concat(then).ToArray();
	}

	// From Play: the dough rolled, two cookies cut, baked, and the first brought to be decorated.
	static string[] TwoCookies(params string[] then)
	{
		List<string> s = new List<string> { "seed 3", "wait 5", "tap feature_MainMenuPlay", "wait 25" };
		for (int i = 0; i < 4; i++)
			s.AddRange(new[] { "drag PlayerDough 0 -1.2 0 1.2 0.7", "drag PlayerDough -0.4 1.2 -0.4 -1.2 0.7",
				"drag PlayerDough 0.4 -1.2 0.4 1.2 0.7", "drag PlayerDough -1.2 0 1.2 0 0.7" });
		s.AddRange(new[] { "tap feature_BingButton", "wait 2", "tap tool_CookieCutter", "wait 3", "hold Cutter_BunnyFull 1.2", "wait 8",
			"drag Cutter_BunnyFull 0 0 0 0.5 0.8", "wait 1", "hold Cutter_BunnyFull 1.2", "wait 75" });
		s.AddRange(then);
		return s.ToArray();
	}

	// The values a watch had at each print.
	static string[] Printed(Play run, string label)
	{
		return run.output.Split('\n').Where(l => l.StartsWith("  " + label + ": ")).Select(l => l.Substring(label.Length + 4).Trim()).ToArray();
	}

	// The number after a word in a watch's value.
	internal static float Number(string s, string word)
	{
		string rest = s.Substring(s.IndexOf(word + " ") + word.Length + 1);
		return float.Parse(new string(rest.TakeWhile(c => c == '-' || c == '.' || char.IsDigit(c)).ToArray()), System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void IcingColoursTheCookieUnderTheDragInThePickedColour()
	{
		Play run = new Play(TwoCookies("tap deco_Icing", "wait 2.2", "tap deco_icingCol02Frame", "wait 2.2", "print",
			"drag Cookie_0 -0.25 0 0.25 0 1", "print"));
		string[] deco = Printed(run, "decorations");
		Assert.Equal(2, deco.Length);
		Assert.StartsWith("Cookie_0", deco[1]);
		Assert.True(Number(deco[1], "icing") >= Number(deco[0], "icing") + 15);
		Assert.Contains("(deepest ff78aa)", deco[1]);
		Assert.True(Number(deco[1], "height") > Number(deco[0], "height"));
		Assert.Contains("] sound: SFX/IcingSqueeze", run.output.Substring(run.output.IndexOf("> drag Cookie_0")));
	}

	// Sprinkles land on the cookie, or on the table beside it (not counted on the cookie, nor taken
	// off its count when the table is full and they fade); at 70 on the cookie the shaker is spent,
	// and shaking it again makes Flop say so.
	[Fact]
	public void ShakingSprinklesTheCookieAndTheTableTillTheShakerIsSpent()
	{
		Play run = new Play(Baked("tap deco_Shakers", "wait 2.2", "hold Cookie_0 1", "wait 1", "print",
			"drag Table 1.6 0 1.6 0 5", "wait 1", "print", "hold Cookie_0 4", "wait 1", "print", "hold Cookie_0 1", "wait 3"));
		string[] deco = Printed(run, "decorations"), on = Printed(run, "cookies decorated");
		float shaken = Number(deco[0], "decorations");
		Assert.True(shaken > 10);
		Assert.Contains(shaken + " held, " + shaken + " on it", on[0]);
		Assert.Equal(shaken, Number(deco[1], "decorations"));
		Assert.True(Number(deco[1], "table") > 5);
		Assert.Contains("decorations 70 (70 shaken)", deco[2]);
		string spent = run.output.Substring(run.output.LastIndexOf("> print"));
		Assert.Contains("] sound: SFX/BingBakeApp_FX_Shaker_Empty", spent);
		Assert.Contains("] sound: Flop/Decorating/", spent);
	}

	// A tap on the cookie puts a strawberry there; pressed again, it is carried off onto the table left
	// of the cookie (off the dough's grid), and pressed there it is brought back. Only the pieces on
	// the cookie count against its limit, not the one the button's tap dropped on the table.
	[Fact]
	public void APlacedPieceCanBeMovedAgain()
	{
		Play run = new Play(Baked("tap deco_Healthy", "wait 2.2", "tap deco_Strawberries", "wait 2.2", "print", "tap Cookie_0", "wait 1", "print",
			"drag Cookie_0 0 0 -1.6 0.3 4", "wait 1", "print", "drag Table -1.6 0.3 -0.1 0.1 1", "wait 1", "print"));
		string[] deco = Printed(run, "decorations"), on = Printed(run, "cookies decorated");
		Assert.Contains("New movable: ES_HEALTHY_01", run.output);
		Assert.EndsWith("0 held, 0 on it", on[0]);
		Assert.EndsWith("1 held, 1 on it", on[1]);
		Assert.EndsWith("0 held, 0 on it", on[2]);
		Assert.Equal(Number(deco[1], "table") + 1, Number(deco[2], "table"));
		Assert.EndsWith("1 held, 1 on it", on[3]);
		Assert.Equal(Number(deco[2], "table") - 1, Number(deco[3], "table"));
		Assert.Equal(new float[] { 0, 1, 0, 1 }, deco.Select(d => Number(d, "decorations")));
		Assert.DoesNotContain("error:", run.output);
		Assert.DoesNotContain("ERROR:", run.output);
	}

	// The iced cookie with its strawberry goes back to the rack and the second comes; the strawberry
	// a tap on its button dropped far off on the table stays (only what lies where the cookie is set
	// down fades).
	[Fact]
	public void TheNextCookieComesAndTheFirstKeepsItsDecorations()
	{
		Play run = new Play(TwoCookies("tap deco_Icing", "wait 2.2", "tap deco_icingCol03Frame", "wait 2.2", "drag Cookie_0 -0.25 0 0.25 0 1",
			"tap feature_BingButton", "wait 2.2", "tap deco_Healthy", "wait 2.2", "tap deco_Strawberries", "wait 2.2", "tap Cookie_0", "wait 1",
			"tap feature_BingButton", "wait 2.2", "print", "tap feature_Presentation", "wait 12", "print"));
		string[] games = run.Events("game");
		Assert.Equal(new[] { "EGS_NEXT_COOKIE_PRE_REMOVE", "EGS_NEXT_COOKIE_REMOVE", "EGS_NEXT_COOKIE_DELIVER", "EGS_DECORATING" },
			games.Skip(games.ToList().IndexOf("EGS_NEXT_COOKIE_PRE_REMOVE")));
		Assert.Equal("CoolingRackTarget_0 PlayerDough", run.Events("cookies follow").Last());
		string[] on = Printed(run, "cookies decorated"), deco = Printed(run, "decorations");
		string first = on[0].Split(';')[0], then = on[1].Split(';')[0];
		Assert.EndsWith("1 held, 1 on it", then);
		Assert.StartsWith("Cookie_0", then);
		Assert.Equal(first.Substring(first.IndexOf("icing")), then.Substring(then.IndexOf("icing")));
		Assert.True(Number(then, "icing") > 15);
		Assert.StartsWith("Cookie_1", deco[1]);
		Assert.EndsWith("table 1 (0 near the cookie's place)", deco[1]);
	}
}
