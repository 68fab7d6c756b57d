using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class DoughTests
{
	// The start into dough play, which begins with the rolling pin; another tool, when given, is picked
	// from the tool menu.
	static Play Start(int seed, string tool, params string[] then)
	{
		string[] start = { "seed " + seed, "wait 5", "tap feature_MainMenuPlay", "wait 25" };
		string[] pick = tool == null ? new string[0] : new[] { "tap feature_BingButton", "wait 2.2", "tap " + tool, "wait 2" };
		return new Play(start.Concat(pick).Concat(then).ToArray());
	}

	// The last dough measure printed before the command ran.
	static string DoughBefore(Play run, string command)
	{
		string before = run.output.Substring(0, run.output.IndexOf("\n> " + command));
		return before.Substring(before.LastIndexOf("] dough: ") + 9).Split('\n')[0];
	}

	// A value of a dough measure: total, peak, area, gaps, rolled; "centre" gives the centre's y.
	static float Value(string dough, string name)
	{
		string pattern = name == "centre" ? @"centre \([\d.]+,([\d.]+)\)" : name + @" ([\d.]+)";
		return float.Parse(Regex.Match(dough, pattern).Groups[1].Value, CultureInfo.InvariantCulture);
	}

	// A finger drawn up through the lump carries the dough to where it went, and Flop remarks on the push.
	// A press on the table past the dough's corner lands on the corner vertex and writes no NaN velocity.
	[Fact]
	public void FingersPushTheDoughAlongTheDrag()
	{
		Play run = Start(1, "tool_Hands", "drag PlayerDough -2 -2 -2 -2 0.3", "drag PlayerDough 0 -0.9 0 0.1 1", "wait 2");
		Assert.DoesNotMatch(@"dough: .* nan [1-9]", run.output);
		Assert.StartsWith("EFA_FINGERS", run.Events("tool picked").Last());
		string before = DoughBefore(run, "drag"), after = run.Events("dough").Last();
		Assert.True(Value(after, "centre") >= Value(before, "centre") + 1, before + " -> " + after);
		Assert.Contains("Flop/Dough/6.ThatsIts-GivetheDoughaGoodPush", run.Events("sound"));
	}

	// The cutter wheel drawn the same way parts the dough along the drag: every row it crosses has a
	// gap, and the dough stays where it was.
	[Fact]
	public void TheCutterWheelCutsAGrooveAlongTheDrag()
	{
		Play run = Start(1, "tool_Cutter", "drag PlayerDough 0 -0.9 0 0.1 1", "wait 1");
		Assert.StartsWith("EFA_CUT", run.Events("tool picked").Last());
		string before = DoughBefore(run, "drag"), after = run.Events("dough").Last();
		Assert.Equal(0, Value(before, "gaps"));
		Assert.True(Value(after, "gaps") >= 30, after);
		Assert.InRange(Value(after, "centre") - Value(before, "centre"), -0.5f, 0.5f);
	}

	// The rolling pin, the tool dough play starts with, flattens and spreads the lump, and Flop says so.
	[Fact]
	public void TheRollingPinFlattensAndSpreadsTheDough()
	{
		Play run = Start(1, null, "drag PlayerDough 0 -0.9 0 0 1", "drag PlayerDough 0 0.2 0 -1.1 1", "wait 3");
		Assert.Contains("tool=EFA_ROLLING_PIN", run.Status);
		string before = DoughBefore(run, "drag"), after = run.Events("dough").Last();
		Assert.Equal(0, Value(before, "rolled"));
		Assert.True(Value(after, "rolled") >= 3, after);
		Assert.True(Value(after, "peak") < Value(before, "peak") * 0.6f, before + " -> " + after);
		Assert.True(Value(after, "area") > Value(before, "area") * 1.5f, before + " -> " + after);
		Assert.Contains(run.Events("sound"), s => s == "Flop/Rolling/6ThatsItNiceandFlat" || s == "Flop/Rolling/3.TheMoreYouRollTheThinnerItGets");
	}

	// The bowl gives three more lumps (from the tool menu's button or the bowl itself); the fourth
	// request only gets Flop's or Bing's word that it is all gone.
	[Fact]
	public void MoreDoughComesThreeTimesThenItIsAllGone()
	{
		string[] ask = { "tap feature_BingButton", "wait 2.2", "tap feature_MoreDough", "wait 6",
			"tap feature_BingButton", "wait 2.2", "tap mixingBowl", "wait 6" };
		Play run = Start(4, null, ask.Concat(ask).ToArray());
		string[] asked = run.output.Split("\n> tap feature_BingButton").Skip(1).ToArray();
		float[] totals = asked.Take(3).Select(a => Value(a.Substring(a.LastIndexOf("] dough: ")), "total")).ToArray();
		Assert.All(asked.Take(3), a => Assert.Contains("EVENT: Event_DoughAdded", a));
		Assert.True(totals[0] > Value(DoughBefore(run, "tap feature_BingButton"), "total") && totals[1] > totals[0] && totals[2] > totals[1], string.Join(" ", totals));
		Assert.DoesNotContain("Event_DoughAdded", asked[3]);
		Assert.Matches(@"sound: (Flop/Dough/11.ThatsAllTheDoughThereIs|Bing/17_BingBakeApp_BingPU_Aww All Gone)", asked[3]);
	}
}
