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

	/// <summary>Runs on until the screen is the one given (at most a minute) and prints it.</summary>
	static string Until(Play p, UIManager.UIGroup screen)
	{
		for (int i = 0; i < 120 && UIManager.instance.currentUI != screen; i++) {
			p.Run("wait 0.5");
		}
		return p.Run("show");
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

	[Fact]
	public void DiamondsReviveTheRunWhereItCrashed()
	{
		Play p = Player(5);
		p.Run("press UIManager.Play");
		Until(p, UIManager.UIGroup.dead);
		float score = GM.singleScore;
		int diamonds = GM.TotalDiamonds;
		string s = p.Run("press UIManager.Revive", "wait 0.5", "show");
		Assert.Contains("screen: inGame", s);
		Assert.Equal(diamonds - 1, GM.TotalDiamonds);
		Assert.Equal(GameManager.gameState.PLAYING, GM.currentGameState);
		Assert.InRange(GM.singleScore, score, score + 15);
		// Each runner is back in the lane it stands in.
		float[] x = { GM.MG1LanesX.x, GM.MG1LanesX.y, GM.MG1LanesX.z };
		foreach (PlayerController r in GM.minigame01Manager.players) {
			Assert.True(r.isAlive);
			Assert.Equal(x[(int)r.currentLane], r.transform.localPosition.x, 1);
		}
		// The next revive costs two.
		s = Until(p, UIManager.UIGroup.dead);
		Assert.Contains("deadTextReviveCost: x2", s);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void WithoutDiamondsTheVideoRevivesAndTheBarEndsTheRun()
	{
		Play p = Player(0);
		p.Run("press UIManager.Play");
		Until(p, UIManager.UIGroup.dead);
		// A diamond met on the way is put back.
		GM.TotalDiamonds = 0;
		string s = p.Run("press UIManager.Revive", "show");
		Assert.Contains("screen: noDiamonds", s);
		s = p.Run("key Escape", "press UIManager.ReviveAd", "show");
		Assert.Contains("* Ads: rewarded video for revive", s);
		Assert.Contains("screen: inGame", s);
		Assert.Contains("countdownTextCountdown: 3", s);
		Assert.True(GM.minigame01Manager.players[1].isAlive);
		// Dead again: three taps skip three of the bar's four seconds.
		Assert.Contains("screen: dead", Until(p, UIManager.UIGroup.dead));
		s = p.Run("press UIManager.SkipReviveBar", "press UIManager.SkipReviveBar", "press UIManager.SkipReviveBar", "wait 0.6", "show");
		Assert.Contains("screen: endLevel", s);
		Assert.DoesNotContain("error:", s);
	}
}
