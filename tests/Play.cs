using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

// Runs the start program on a script of commands, in a process of its own, and keeps what it printed.
class Play
{
	public readonly string output;
	public readonly string dataPath;

	public Play(params string[] commands)
	{
		string dir = Path.Combine(Path.GetTempPath(), "bake-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		dataPath = Path.Combine(dir, "data");
		string script = Path.Combine(dir, "script.txt");
		File.WriteAllLines(script, commands);
		string player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
		ProcessStartInfo start = new ProcessStartInfo("dotnet");
		foreach (string arg in new[] { player, "--data", dataPath, script })
			start.ArgumentList.Add(arg);
		start.RedirectStandardOutput = true;
		using (Process p = Process.Start(start))
		{
			output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
		}
	}

	// The event lines "[f=N] label: value" of one label, in order.
	public string[] Events(string label)
	{
		string key = "] " + label + ": ";
		return output.Split('\n').Where(l => l.Contains(key)).Select(l => l.Substring(l.IndexOf(key) + key.Length).Trim()).ToArray();
	}

	// The status line printed after the last command.
	public string Status
	{
		get { return output.Split('\n').Last(l => l.StartsWith("[t=")); }
	}
}
