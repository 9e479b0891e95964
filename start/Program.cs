// The start: builds the scene, runs the player loop and takes a player's commands, one a line,
// from a file named on the command line or from standard input.
//   dotnet run --project start -- [--save DIR] [--testing] [--debug-group] [commandsFile]
// With --save the game's progress is kept in DIR from one start to the next; without it, a fresh
// folder is used. --testing and --debug-group are a developer's (Scene.Option). What a stand-in
// does for the player is printed as it happens.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The tests build the same scene and run the same commands.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

internal static class Program
{
	static int Main(string[] args)
	{
		string save = null, file = null;
		List<string> options = new List<string>();
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--save" && i + 1 < args.Length) {
				save = args[++i];
			}
			else if (args[i].StartsWith("--")) {
				options.Add(args[i]);
			}
			else {
				file = args[i];
			}
		}
		if (save == null) {
			save = Path.Combine(Path.GetTempPath(), "triathlon-" + Guid.NewGuid().ToString("N"));
		}
		EngineHost.Reporter = line => Console.WriteLine("* " + line);
		Scene.Build(Path.GetFullPath(save));
		foreach (string o in options) {
			if (!Scene.Option(o)) {
				Console.WriteLine("unknown option: " + o);
			}
		}
		Commands commands = new Commands(Console.Out);
		// The first frames: every Start runs and the main menu comes up.
		EngineHost.Run(1f);
		TextReader input = file != null ? new StreamReader(file) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null) {
			if (file != null) {
				Console.WriteLine("> " + line);
			}
			if (!commands.Run(line)) {
				break;
			}
		}
		return 0;
	}
}
