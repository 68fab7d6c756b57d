using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Seeded first, so each run repeats exactly.
public class ConversationTests
{
	// What the start printed while the command at that index ran.
	static string Part(Play run, int command)
	{
		return run.output.Split("\n> ")[command + 1];
	}

	// The voice lines (Flop's and Bing's sounds, without Flop's jump efforts) in a part, with their frames.
	static (int frame, string line)[] Voices(string part)
	{
		return Regex.Matches(part, @"\[f=(\d+)\] sound: ((Bing|Flop)/.*)").Select(m => (int.Parse(m.Groups[1].Value), m.Groups[2].Value.Trim()))
			.Where(v => !v.Item2.Contains("_Hup_")).ToArray();
	}

	// Waiting in dough after a touch, Bing and Flop talk: Bing's line, then Flop's once it is over.
	[Fact]
	public void WaitingInDoughPlaysAConversationLineByLine()
	{
		Play run = new Play("seed 5", "wait 5", "tap feature_MainMenuPlay", "wait 30", "tap Flop", "wait 35");
		string waited = Part(run, 5);
		int added = waited.IndexOf("Adding conversation");
		Assert.True(added >= 0, "no conversation");
		(int frame, string line)[] said = Voices(waited.Substring(added));
		Assert.StartsWith("Bing/", said[0].line);
		Assert.StartsWith("Flop/", said[1].line);
		Assert.True(said[1].frame - said[0].frame >= 60, "Flop spoke over Bing's 2 s line");
	}

	// With the tool menu up Flop and Bing chatter, and Flop gives his idle advice as 30 s after the
	// last touch (IDLE_MUTE_TIME) nears; then they stop, Bing's asking for his next tool too, and
	// the next touch brings the chatter back.
	[Fact]
	public void TheChatterStopsWithoutTouchesAndComesBackWithOne()
	{
		Play run = new Play("seed 4", "wait 5", "tap feature_MainMenuPlay", "wait 30", "tap feature_BingButton", "wait 40", "wait 60",
			"tap Table", "wait 30");
		Assert.NotEmpty(Voices(Part(run, 5)));
		Assert.Contains("Conversation UP: ECSU_FLOP_ADVICE_IDLE", Part(run, 5));
		Assert.Contains("BING: Next tool: ", Part(run, 6));
		Assert.Empty(Voices(Part(run, 6)));
		Assert.NotEmpty(Voices(Part(run, 8)));
	}

	// Tapped with the tool menu up and nobody speaking, Flop waves and says hello (or hums).
	[Fact]
	public void TappingFlopGetsHisAnswer()
	{
		Play run = new Play("seed 5", "wait 5", "tap feature_MainMenuPlay", "wait 30", "tap feature_BingButton", "wait 80",
			"tap Flop", "wait 3");
		Assert.Contains("hud=ES_MENU_MAIN", Part(run, 5).Split('\n').Last(l => l.StartsWith("[t=")));
		Assert.Contains("flop clip: fAtTableWave", Part(run, 6));
		Assert.Equal("Flop/Generic/4OhHello", Voices(Part(run, 7)).First().line);
	}
}
