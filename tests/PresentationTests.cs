using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

public class PresentationTests
{
	// From Play to the presentation of the one cookie the debug menu's oven trigger bakes (burnt, so
	// the restart is offered at once).
	static string[] Presenting(params string[] then)
	{
		return new[] { "seed 3", "wait 5", "tap feature_MainMenuPlay", "wait 25", "call GameManager.ToggleDebugMenu", "gui OVEN TRIGGER",
			"call GameManager.ToggleDebugMenu", "wait 60", "tap feature_Presentation", "wait 6" }.Concat(then).ToArray();
	}

	static int BigEndian(byte[] b, int at)
	{
		return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
	}

	// Time stops for the capture; the picture is shown in the frame, saved under the data path and in
	// the gallery; PhotoFinish brings the presentation menu back. Screenshot.png is an 8-bit RGB PNG
	// of the screen's size whose image data inflates to one filter byte and 3 bytes a pixel a row.
	[Fact]
	public void APhotoIsSavedAsAPngOfTheScreensSize()
	{
		Play run = new Play(Presenting("tap feature_Photo", "wait 6", "print", "tap feature_PhotoFinish", "wait 3"));
		string[] games = run.Events("game");
		Assert.Equal(new[] { "EGS_PRESENTATION_PHOTO", "EGS_PRESENTATION_PHOTO_WAIT", "EGS_PRESENTATION_PHOTO_SHOW", "EGS_PRESENTATION" },
			games.Skip(games.ToList().IndexOf("EGS_PRESENTATION_PHOTO")));
		string time = run.output.Split('\n').First(l => l.StartsWith("  time: "));
		string[] t = time.Split(' ');
		Assert.True(double.Parse(t[5], System.Globalization.CultureInfo.InvariantCulture) > double.Parse(t[3], System.Globalization.CultureInfo.InvariantCulture));
		int w = UnityEngine.Screen.width, h = UnityEngine.Screen.height;
		Assert.Contains("PhotoShow, picture " + w + "x" + h, run.Events("photo frame"));
		Assert.StartsWith("PhotoHide", run.Events("photo frame").Last());
		Assert.Equal("ES_MENU_MAIN [feature_Eat feature_Photo feature_Restart feature_ViewSwap]", run.Events("hud").Last());
		string[] files = run.Events("file");
		Assert.Contains(files, f => f.StartsWith("BingBaking_") && f.Contains(".png"));
		Assert.Contains(files, f => f.StartsWith("Gallery/Bing Baking.png"));

		byte[] png = File.ReadAllBytes(Path.Combine(run.dataPath, "Screenshot.png"));
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, png.Take(8));
		Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(png, 12, 4));
		Assert.Equal(w, BigEndian(png, 16));
		Assert.Equal(h, BigEndian(png, 20));
		Assert.Equal(8, png[24]);
		Assert.Equal(2, png[25]);
		MemoryStream idat = new MemoryStream();
		for (int at = 8; at < png.Length; at += 12 + BigEndian(png, at))
			if (System.Text.Encoding.ASCII.GetString(png, at + 4, 4) == "IDAT")
				idat.Write(png, at + 8, BigEndian(png, at));
		idat.Position = 0;
		MemoryStream pixels = new MemoryStream();
		using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			z.CopyTo(pixels);
		Assert.Equal(h * (1 + 3 * w), pixels.Length);
	}

	// No returns to the presentation menu; Yes fades out, starts again and runs the short intro into
	// dough play, without the main menu and, three minutes after the app started, without the cut
	// alert.
	[Fact]
	public void RestartAsksThenStartsAgain()
	{
		Play run = new Play(Presenting("wait 85", "tap feature_Restart", "wait 2.2", "tap feature_RestartNo", "wait 2.2", "tap feature_Restart", "wait 2.2",
			"tap feature_RestartYes", "wait 0.3", "print", "wait 15"));
		Assert.Equal(new[] { "ES_MENU_RESTART [feature_RestartNo feature_RestartYes]", "ES_MENU_MAIN [feature_Eat feature_Photo feature_Restart feature_ViewSwap]",
			"ES_MENU_RESTART [feature_RestartNo feature_RestartYes]" }, run.Events("hud").SkipWhile(h => !h.StartsWith("ES_MENU_RESTART")).Take(3));
		string[] games = run.Events("game");
		Assert.Equal(new[] { "EGS_PRESENTATION", "EGS_PRESENTATION_RESTART", "EGS_STARTUP", "EGS_KITCHEN_INTRO", "EGS_DOUGH" },
			games.Skip(games.ToList().LastIndexOf("EGS_PRESENTATION")));
		Assert.Contains("  fader: fading", run.output);
		// The short intro: no outside view and no pre-roll for Flop.
		string restart = run.output.Substring(run.output.IndexOf("game: EGS_PRESENTATION_RESTART"));
		Assert.Contains("BING: New State: EBS_STARTUP_SHORT_M", restart);
		Assert.DoesNotContain("EFS_INTRO_PRE_ROLL_M", restart);
		Assert.EndsWith("shown", run.Events("bing dough").Last());
		Assert.DoesNotContain("on", run.Events("cutter alert"));
		Assert.Contains("game=EGS_DOUGH", run.Status);
	}
}
