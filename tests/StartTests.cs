using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void PlayFromTheMainMenuStartsARun()
	{
		string save = Path.Combine(Path.GetTempPath(), "triathlon-test-" + Guid.NewGuid().ToString("N"));
		Scene.Build(save);
		EngineHost.Run(1f);
		StringWriter o = new StringWriter();
		Commands c = new Commands(o);
		c.Run("show");
		Assert.Contains("screen: main", o.ToString());
		o.GetStringBuilder().Clear();

		c.Run("press UIManager.Play");
		c.Run("wait 5");
		c.Run("show");
		string screen = o.ToString();
		Assert.Contains("screen: inGame", screen);
		Assert.Contains("inGameTextScore:", screen);
		Assert.Equal(GameManager.gameState.PLAYING, GameManager.SharedInstance().currentGameState);
		Assert.True(GameManager.SharedInstance().minigame01Manager.players[0].transform.position.z > 10f);
	}
}
