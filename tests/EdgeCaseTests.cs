using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Edge cases of boosts, the claw, the bike's turns, flying props, the finger, the tutorial's slowdown and sound channels.</summary>
public class EdgeCaseTests
{
	static GameManager GM { get { return GameManager.SharedInstance(); } }

	static Play Start(params string[] save)
	{
		UnityEngine.Random.Seed(1);
		return new Play(Play.SaveWith(new[] { "tutorial b False", "magnetProc f 0", "boostProc f 0", "tempShieldProc f 0", "coinsx2PowerupProc f 0" }.Concat(save).ToArray()));
	}

	/// <summary>Runs on until the condition holds (at most half a minute); what it printed.</summary>
	static string Until(Play p, Func<bool> f)
	{
		string s = "";
		for (int i = 0; i < 300 && !f(); i++) {
			s += p.Run("wait 0.1");
		}
		return s;
	}

	[Fact]
	public void ABoostTooShortForACoinLaysNoneAndLands()
	{
		Play p = Start("currentMinigame i 0", "firstMinigameEver i 0", "boostProc f 1", "boostLevel i 1");
		// A boost of one second at the run's speed leaves no room for a coin.
		GM.boostDuration = 1;
		string s = p.Run("press UIManager.Play") + Until(p, () => GM.IsBoostActive);
		Assert.True(GM.IsBoostActive);
		Assert.Empty(GM.coinPath.path);
		s += p.Run("wait 2.5");
		Assert.False(GM.IsBoostActive);
		Assert.True(GM.currentMinigameManager.players[0].transform.position.y < 1);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void AClawClosedWhileCarryingAPrizeComesBackEmpty()
	{
		Play p = new Play(ClawGiftMissionAndWorldTests.DailySave(30, 4, "hookPrizeCount i 1", "totalCoins i 50000"));
		HookManager hm = GM.hookManager;
		Transform claw = hm.controller.hook.transform;
		string s = p.Run("press UIManager.PickDailyGift", "wait 1.5", "tap right") + Until(p, () => claw.position.y >= 2.05f);
		Assert.NotNull(hm.controller.hook.hitPrize);
		s += p.Run("press UIManager.HideHook", "press ShopSingleUse.BuyHookCoin", "wait 1.5");
		Assert.True(hm.controller.isActive);
		// Drawn back, away from every prize, the claw goes down empty and gives control back.
		s += p.Run("tap middle", "swipe down", "tap middle", "swipe down", "tap middle", "swipe down", "tap middle", "swipe down", "tap right");
		float lowest = claw.position.y;
		for (int i = 0; i < 60; i++) {
			s += p.Run("wait 0.1");
			lowest = Mathf.Min(lowest, claw.position.y);
		}
		Assert.InRange(lowest, 1.5f, 1.65f);
		Assert.True(hm.controller.isActive);
		Assert.Empty(hm.prizesWon);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void ATurnAskedInTheAirIsForgottenAtARevive()
	{
		UnityEngine.Random.Seed(1);
		Play p = new Play(Play.SaveWith("tutorial b False", "totalDiamonds i 9999", "firstMinigameEver i 1", "currentMinigame i 1"));
		Minigame02Manager mg = GM.minigame02Manager;
		// The bike jumps just before a T's turning window and is asked to turn in the air.
		string s = p.Run("press UIManager.Play");
		Func<Track> t = () => GM.levelManager.trackList.FirstOrDefault(k => k.special == Track.trackSpecial.T);
		for (int i = 0; i < 1800 && !(t() && t().transform.position.z - mg.transform.position.z < GM.levelManager.swipeDistance + 3); i++) {
			s += p.Run(UIManager.instance.currentUI == UIManager.UIGroup.dead ? "press UIManager.Revive" : "wait 0.03");
		}
		s += p.Run("swipe up", "swipe right");
		Assert.True(mg.players[0].isJumping);
		Assert.Equal(PlayerController.turn.RIGHT, mg.turnWhenGrounded);
		// Killed before landing and revived: the next landing turns nowhere.
		s += p.Run("press PlayerController.Kill WALL") + Until(p, () => UIManager.instance.currentUI == UIManager.UIGroup.dead);
		s += p.Run("press UIManager.Revive");
		Assert.Equal(PlayerController.turn.NONE, mg.turnWhenGrounded);
		Assert.DoesNotContain("error:", s);
	}

	/// <summary>The waypoints the prop passes in the tenths of a second given; what was printed goes to s.</summary>
	static string Passes(Play p, Plane plane, int tenths, ref string s)
	{
		string passed = "";
		for (int k = 0; k < tenths; k++) {
			s += p.Run("wait 0.1");
			for (int w = 0; w < plane.waypoints.Length; w++) {
				if (plane.isActive && Vector3.Distance(plane.transform.position, plane.waypoints[w].transform.position) < 1f && !passed.EndsWith(w.ToString())) {
					passed += w;
				}
			}
		}
		return passed;
	}

	[Fact]
	public void APropFliesAgainAfterItsRestartAndTurnsBackAtTheEnd()
	{
		// The scene's prop flies its path once, hides, and after its restart time flies again.
		Play p = new Play(Play.SaveWith("tutorial b False"));
		string s = p.Run("press UIManager.Play");
		Plane plane = GM.levelManager.trackList[0].plane;
		s += p.Run("wait 2", "tap middle", "swipe left");
		// Seeded as in MenuAndRunTests: from waypoint 0 to 1 and on to 2.
		UnityEngine.Random.Seed(11);
		Assert.Equal("012", Passes(p, plane, 40, ref s));
		Assert.False(plane.isActive);
		s += Until(p, () => plane.isActive);
		Assert.True(plane.isActive);
		Assert.True(plane.isSpawned);

		// Going back and forth from the last waypoint, it turns there instead of flying past the end.
		p = new Play(Play.SaveWith("tutorial b False"));
		s += p.Run("press UIManager.Play");
		plane = GM.levelManager.trackList[0].plane;
		plane.currentStart = Plane.start.LAST;
		plane.currentRepeatType = Plane.repeatType.PING_PONG;
		s += p.Run("wait 2", "tap middle", "swipe left");
		Assert.Equal("012", Passes(p, plane, 40, ref s));
		float x = plane.transform.position.x;
		s += p.Run("wait 0.3");
		Assert.True(plane.transform.position.x < x);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void TheMouseSwipesAndAFingerDrawnSlowlyEndsItsTapOnRelease()
	{
		// No touch: the mouse drawn to the right moves the middle runner across.
		Play p = Start();
		string s = p.Run("press UIManager.Play", "wait 2", "tap middle");
		PlayerController runner = GM.minigame01Manager.players.First(r => r.currentLane == PlayerController.lane.MIDDLE);
		Vector2 at = new Vector2(Screen.width / 2f, Screen.height / 2f);
		for (int i = 0; i <= 4; i++) {
			Input.FeedMouse(at + new Vector2(i * 60, 0), i < 4);
			EngineHost.Frame();
		}
		s += p.Run("wait 0.5");
		Assert.Equal(PlayerController.lane.RIGHT, runner.currentLane);

		// A finger drawn ten pixels a frame: the tap ends once, when it is lifted.
		int ends = 0;
		Swipe.TapEnd count = () => ends++;
		Swipe.OnTapEnd += count;
		try {
			Input.FeedTouch(at, TouchPhase.Began);
			EngineHost.Frame();
			for (int i = 1; i <= 8; i++) {
				Input.FeedTouch(at + new Vector2(0, i * 10), TouchPhase.Moved);
				EngineHost.Frame();
			}
			Assert.Equal(0, ends);
			Input.FeedTouch(at + new Vector2(0, 80), TouchPhase.Ended);
			EngineHost.Frame();
			Assert.Equal(1, ends);
		}
		finally {
			Swipe.OnTapEnd -= count;
		}
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void TheTutorialsSlowdownSlowsTheAnimationsWithTheGame()
	{
		Play p = new Play();
		TutorialManager tm = GM.tutorialManager;
		string s = p.Run("press UIManager.Play") + Until(p, () => tm.reduceSpeed);
		Assert.True(tm.reduceSpeed);
		List<float> speeds = new List<float>();
		while (tm.reduceSpeed) {
			EngineHost.Frame();
			speeds.Add(MG01AnimController.Instance.piernasAnimator.Animator.speed);
		}
		Assert.True(speeds.Count > 5);
		for (int i = 1; i < speeds.Count; i++) {
			Assert.True(speeds[i] <= speeds[i - 1], string.Join(" ", speeds));
		}
		Assert.InRange(speeds[0], 0.5f, 1f);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void AStoppedSoundGivesItsChannelBackOnce()
	{
		Play p = Start();
		AudioManager am = AudioManager.Instance;
		AudioClip clip = new AudioClip("jump", 1f);
		am.PlayClip(clip, false, AudioManager.soundType.SFX, false);
		am.StopClip(clip, AudioManager.soundType.SFX);
		p.Run("wait 1.5");
		Assert.Equal(am.freeSfxChannels.Count, am.freeSfxChannels.Distinct().Count());
	}
}
