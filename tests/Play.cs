using System;
using System.IO;
using UnityEngine;

/// <summary>A start of the game for a test: the start's scene in its own save folder, driven by the start's commands.</summary>
internal class Play
{
	public readonly string save;
	readonly StringWriter output = new StringWriter();
	readonly Commands commands;

	public Play(string saveFolder = null)
	{
		save = saveFolder ?? Path.Combine(Path.GetTempPath(), "triathlon-test-" + Guid.NewGuid().ToString("N"));
		EngineHost.Reporter = line => output.WriteLine("* " + line);
		Scene.Build(save);
		commands = new Commands(output);
		EngineHost.Run(1f);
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
