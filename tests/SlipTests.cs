using Xunit;

public class SlipTests
{
	// A 10 x 10 grid of cells (11 x 11 vertices) with dough on one vertex, pushed to the right.
	static unsafe float MovedFrom(int column, int row, bool forward)
	{
		const int cells = 10, vertices = (cells + 1) * (cells + 1);
		float[] vel0 = new float[vertices * 2], vel1 = new float[vertices * 2];
		float[] h0 = new float[vertices], h1 = new float[vertices];
		float[] mesh = new float[vertices * 3];
		int idx = row * (cells + 1) + column;
		h0[idx] = 0.05f;
		vel0[idx * 2] = 0.02f;
		float mass = 0;
		fixed (float* m = mesh)
			DoughModifierFn.ProcessDough(1, cells, cells, 1, 1, 0, ref vel0, ref vel1, ref h0, ref h1, m, false, forward, ref mass);
		return 0.05f - h1[idx];
	}

	[Fact]
	public void BothDoughPassesMoveTheFirstInnerColumn()
	{
		Assert.True(MovedFrom(1, 5, true) > 0);
		Assert.True(MovedFrom(1, 5, false) > 0);
	}

	[Fact]
	public void TheIntroFadeInTakesTheSecondItIsGiven()
	{
		// Play fades out over the fader's 0.5 s, then in over the 1 s that Action_MainMenuPlay gives.
		Play run = new Play("wait 4", "tap feature_MainMenuPlay", "wait 1.1", "print", "wait 0.4", "print");
		string[] fader = System.Array.FindAll(run.output.Split('\n'), l => l.StartsWith("  fader: "));
		Assert.StartsWith("  fader: fading", fader[0]);
		Assert.StartsWith("  fader: finished", fader[1]);
	}
}
