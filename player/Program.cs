// The start program: Unity's player part. Builds the scenes in code, runs frames and reads input commands.
using System;
using System.IO;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		string data = "playerdata";
		string script = "-";
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else script = args[i];
		}
		if (script != "-" && !File.Exists(script)) {
			Console.Error.WriteLine("usage: Player [--data DIR] [SCRIPT|-]   (no file " + script + ")");
			return 2;
		}
		Boot(data);
		TextReader input = script == "-" ? Console.In : new StreamReader(script);
		string line;
		while ((line = input.ReadLine()) != null) Session.Run(line);
		return Session.errors > 0 ? 1 : 0;
	}

	// Sets the engine up and loads the Loader scene, which loads the Kitchen at its frame 40.
	static void Boot(string dataPath) {
		string[] layers = { "Dough", "Chunks", "Table", "ChunkTrigger", "SceneMenuButton", "CookieCutter", "CookieCutterButton", "HUD3D", "LoaderOverlay" };
		for (int i = 0; i < layers.Length; i++) Engine.layerNames[8 + i] = layers[i];
		Engine.dataPath = Path.GetFullPath(dataPath);
		Directory.CreateDirectory(Engine.dataPath);
		Global.debugLogging = true;
		Session.Reset();
		Engine.log += Session.Log;
		Engine.RegisterScene("Loader", LoaderScene.Build);
		Engine.RegisterScene("Kitchen", delegate { Session.Event("kitchen: building"); Kitchen.Build(); });
		Engine.LoadScene("Loader");
		Session.Event("loader: built");
	}
}
