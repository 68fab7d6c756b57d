/*
 * With no input, start-up fades in, shows loader dots, requests the kitchen load at frame 40 and
 * reaches the main menu with its music.
 */
using Xunit;

public class StartTests
{
	// The Kitchen comes in under a black screen that then fades in.
	[Fact]
	public void WaitingRunsTheLoaderIntoTheMainMenu()
	{
		// The print at 1.4 s catches the fader mid-fade.
		Play run = new Play("wait 1.4", "print", "wait 3.6");
		Assert.Contains("  fader: fading", run.output);
		Assert.True(run.Events("loader dots").Length >= 2);
		Assert.Contains("[f=40] kitchen: load requested", run.output);
		Assert.Equal(new[] { "EGS_PRE_STARTUP", "EGS_STARTUP", "EGS_MAIN_MENU" }, run.Events("game"));
		Assert.Contains("stopped", run.Events("loader"));
		Assert.Contains("Music/BB_061_EP158_IceCream_MC6", run.Events("sound"));
		Assert.Contains(run.Events("hud"), h => h.StartsWith("ES_MENU_MAIN_MENU"));
	}
}
