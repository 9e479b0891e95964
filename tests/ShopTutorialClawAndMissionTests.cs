using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The shop tutorial, the claw machine, missions and prizes.
public class ShopTutorialClawAndMissionTests
{
	static GameManager GM { get { return GameManager.SharedInstance(); } }

	/// <summary>Runs on until the player is at z (at most a minute), then gives the commands.</summary>
	static string At(Play p, PlayerController player, float z, params string[] then)
	{
		for (int i = 0; i < 600 && player.transform.position.z < z; i++) {
			p.Run("wait 0.1");
		}
		return p.Run(then);
	}

	static float Mission(CollectableManager.statType type)
	{
		return GM.collectableManager.activeMissionList.Single(m => m.statType == type).curValue;
	}

	[Fact]
	public void BackPausesTheFreeRideAndTheShopTutorialComesWithTheResults()
	{
		UnityEngine.Random.Seed(1);
		Play p = new Play();
		string s = p.Run("press UIManager.Play", "wait 10", "swipe left", "wait 11", "tilt 0.5", "wait 1", "tilt -0.5", "wait 1", "tilt 0", "wait 5",
			"swipe left", "wait 9.5", "swipe up", "wait 5.5", "swipe down", "wait 12.5", "swipe left", "wait 6", "swipe up", "wait 6", "swipe down", "wait 9");
		Assert.False(GM.isTutorialActive);
		Assert.Contains("screen: pause", p.Run("key Escape", "show"));
		// The run goes on to an obstacle; the revive's time runs out; the missions, then the results.
		s += p.Run("press UIManager.Resume", "wait 30", "show");
		Assert.Contains("screen: missions", s);
		s += p.Run("press UIManager.HideMissions", "show");
		Assert.Contains("tutorialShopTextStep: Go to the shop", s);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void AClawGameAfterATurnStartsFromTheFront()
	{
		Play p = new Play(ClawGiftMissionAndWorldTests.DailySave(30, 4, "hookPrizeCount i 1", "totalCoins i 50000"));
		HookManager hm = GM.hookManager;
		Transform claw = hm.controller.hook.transform;
		string s = p.Run("press UIManager.PickDailyGift", "wait 1.5", "press UIManager.HookRotateRight", "wait 11", "tap right", "wait 6", "press UIManager.HideHook");
		s += p.Run("press ShopSingleUse.BuyHookCoin", "wait 1.5", "tap middle", "swipe right");
		Assert.Equal(0f, hm.background.transform.localEulerAngles.y, 1);
		Assert.InRange(claw.position.x, 1000.05f, 1000.4f);
		// A turn goes from the front to the next side, with that side's controls.
		s += p.Run("press UIManager.HookRotateRight", "wait 11");
		Assert.Equal(90f, hm.background.transform.localEulerAngles.y, 1);
		Assert.Equal(1, hm.buttonIndex);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void OutfitsBoughtAreNotClawPrizesAndACoinPrizeReachesTheAchievement()
	{
		Play p = new Play(Play.SaveWith("tutorial b False", "totalCoins i 1000000", "totalDiamonds i 1000"));
		string s = p.Run("press UIManager.ShowShopWithAnimation true", "wait 0.5", "press UIManager.ShowShopHats true", "wait 0.5");
		for (int c = 0; c < 5; c++) {
			s += p.Run("press UIManager.LoadCosmetics " + c, "press UIManager.LoadCosmeticInfo 1", "press UIManager.BuyCosmetic", "press UIManager.LoadCosmeticInfo 2", "press UIManager.BuyCosmetic");
		}
		string[] outfits = { "SMART_SMOKING", "SMART_ROCKER", "PIERNAS_HIPPIE", "PIERNAS_FOOTBALL", "ROSA_MONKEY", "ROSA_SAIYAN", "BICYCLE_FLAT", "BICYCLE_CANDY", "DIVESUIT_SMOKING", "DIVESUIT_KILL" };
		Assert.All(outfits, o => Assert.True(ShopManager.instance.tableCosmetics[o].owned, o));
		HookPrize present = UIManager.instance.dailyGiftPrize;
		present.type = HookPrize.prizeType.PRESENT;
		for (int i = 0; i < 30; i++) {
			present.CalculateSubType();
			Assert.NotEqual(HookPrize.prizeSubType.COSMETIC, present.subType);
		}
		// The coin prize, in hundreds, reaches the 5,000 that the achievement asks for.
		UnityEngine.Random.Seed(19);
		HookPrize coin = GM.hookManager.coinPrize;
		int top = 0;
		for (int i = 0; i < 3000; i++) {
			coin.CalculatePrizeReward();
			Assert.Equal(0, coin.amount % 100);
			top = Math.Max(top, coin.amount);
		}
		Assert.Equal(5000, top);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void JumpsOverObstaclesAndHolesAndPassesBelowCountOnlyAsTheirMissionsSay()
	{
		// A run: the middle runner jumps the first obstacle; the others run past it.
		UnityEngine.Random.Seed(1);
		Play p = new Play(Play.SaveWith("tutorial b False", "activeMissionIDs s 2$10$12$"));
		PlayerController runner = GM.minigame01Manager.players[1];
		string s = p.Run("press UIManager.Play");
		s += At(p, runner, 104, "swipe up", "wait 2");
		Assert.True(runner.isAlive);
		Assert.Equal(1f, Mission(CollectableManager.statType.OBSTACLES_JUMPED_OVER));
		Assert.Equal(0f, Mission(CollectableManager.statType.OBSTACLES_PASSED_BELOW));
		Assert.Equal(0f, Mission(CollectableManager.statType.JUMPS));
		// A bike jumps the first hole: it counts as a hole, not as a jump out of the water.
		UnityEngine.Random.Seed(1);
		p = new Play(Play.SaveWith("tutorial b False", "firstMinigameEver i 1", "currentMinigame i 1", "activeMissionIDs s 6$12$10$"));
		PlayerController bike = GM.minigame02Manager.players[0];
		s += p.Run("press UIManager.Play");
		s += At(p, bike, 102, "swipe up", "wait 2", "key Escape", "show");
		Assert.Contains("textProgress: 1/5", s);
		Assert.Equal(0f, Mission(CollectableManager.statType.JUMPS));
		// The swimmer's jump out of the water counts.
		p = new Play(Play.SaveWith("tutorial b False", "firstMinigameEver i 3", "currentMinigame i 3", "activeMissionIDs s 12$6$10$"));
		s += p.Run("press UIManager.Play", "wait 6", "swipe up", "wait 2", "key Escape", "show");
		Assert.Contains("textProgress: 1/10", s);
		Assert.DoesNotContain("error:", s);
	}
}
