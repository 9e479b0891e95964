using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Death, revive, end of run, pause and the Back key. A run starts on respawn tracks; the first
// obstacle, in the middle lane, is met after about 8 seconds.
public class Issue11RunEndTests
{
	static GameManager GM { get { return GameManager.SharedInstance(); } }

	static Play Player(int diamonds, params string[] more)
	{
		string[] lines = new string[more.Length + 2];
		lines[0] = "tutorial b False";
		lines[1] = "totalDiamonds i " + diamonds;
		more.CopyTo(lines, 2);
		return new Play(Play.SaveWith(lines));
	}

	[Fact]
	public void AnObstacleEndsTheRunOnTheDeadScreen()
	{
		Play p = Player(5);
		string s = p.Run("press UIManager.Play", "wait 12", "show");
		Assert.Contains("screen: dead", s);
		Assert.Contains("deadTextDiamondInventory: 5", s);
		Assert.Contains("deadTextReviveCost: x1", s);
		Assert.DoesNotContain("error:", s);
		Assert.Equal("Obstacle", GM.deathObstacle.name);
		Assert.False(GM.minigame01Manager.players[1].isAlive);
		Assert.Equal(GameManager.gameState.DEAD, GM.currentGameState);
	}

	[Fact]
	public void NoDeathBelowScoreFiveNorThroughAShieldAndADodgeIsACloseCall()
	{
		Play p = Player(5);
		p.Run("press UIManager.Play", "wait 0.1");
		Assert.True(GM.singleScore < 5);
		Assert.False(GM.minigame01Manager.players[1].Kill(Obstacle.obstacleType.REGULAR_OBSTACLE));
		GM.IsTemporaryShieldActive = true;
		string s = p.Run("wait 9", "show");
		Assert.Contains("screen: inGame", s);
		Assert.False(GM.IsTemporaryShieldActive);
		Assert.True(GM.minigame01Manager.players[1].isAlive);

		p = Player(5);
		// The middle runner steps aside; the obstacle passes by the side lanes.
		s = p.Run("press UIManager.Play", "wait 2", "swipe left", "wait 7", "show");
		Assert.Contains("screen: inGame", s);
		Assert.Contains("Sooooo close", s);
	}
}
