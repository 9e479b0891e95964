using System;
using System.IO;
using UnityEngine;

/// <summary>A start of the game for a test: the start's scene in its own save folder, with the start's developer options, driven by the start's commands.</summary>
internal class Play
{
	public readonly string save;
	readonly StringWriter output = new StringWriter();
	readonly Commands commands;

	public Play(string saveFolder = null, params string[] options)
	{
		save = saveFolder ?? Path.Combine(Path.GetTempPath(), "triathlon-test-" + Guid.NewGuid().ToString("N"));
		EngineHost.Reporter = line => output.WriteLine("* " + line);
		Scene.Build(save);
		Array.ForEach(options, o => Scene.Option(o));
		commands = new Commands(output);
		EngineHost.Run(1f);
	}

	/// <summary>A save folder made by hand: lines of "key type value" (type i, l, f, b or s), as the game's save file holds them.</summary>
	public static string SaveWith(params string[] lines)
	{
		string folder = Path.Combine(Path.GetTempPath(), "triathlon-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		File.WriteAllLines(Path.Combine(folder, "savegame.txt"), Array.ConvertAll(lines, l => string.Join("\t", l.Split(new[] { ' ' }, 3))));
		return folder;
	}

	/// <summary>Runs the commands and returns what they printed.</summary>
	public string Run(params string[] lines)
	{
		output.GetStringBuilder().Clear();
		foreach (string line in lines) {
			commands.Run(line);
		}
		return output.ToString();
	}
}
