using Xunit;

public class StartTests
{
	[Fact]
	public void WaitingRunsTheLoaderIntoTheMainMenu()
	{
		Play run = new Play("wait 5");
		Assert.True(run.Events("loader dots").Length >= 2);
		Assert.Contains("[f=40] kitchen: load requested", run.output);
		Assert.Equal(new[] { "EGS_PRE_STARTUP", "EGS_STARTUP", "EGS_MAIN_MENU" }, run.Events("game"));
		Assert.Contains("stopped", run.Events("loader"));
		Assert.Contains("Music/BB_061_EP158_IceCream_MC6", run.Events("sound"));
		Assert.Contains(run.Events("hud"), h => h.StartsWith("ES_MENU_MAIN_MENU"));
	}
}
