/*
 * Plays whole sessions from prepared saves and checks the claw machine, daily gifts, mission
 * rewards and the distance unlocks of London and Tokyo. Each test builds a save, often through
 * DailySave, starts a Play on it, drives it with scripted presses, swipes, taps and waits, then
 * reads the printed screen text, GameManager, UIManager and CustomPlayerPrefs. GM is fetched anew
 * at each use rather than stored, so it always follows whichever Play was started last. Fixed
 * waits give animations and timers their time before a check.
 */
using System;
using UnityEngine;
using Xunit;

public class ClawGiftMissionAndWorldTests
{
	static GameManager GM { get { return GameManager.SharedInstance(); } }

	// A save whose last daily gift was picked `hours` ago, with the next gift to give.
	internal static string DailySave(double hours, int next, params string[] more)
	{
		// Ticks of the local clock moved back by hours: DailySave(30, 4) gives a last pick 30
		// hours ago with gift 4 next, which is the spread these tests use when a gift should be
		// offered.
		string[] lines = { "tutorial b False", "lastGiftLoginTime l " + DateTime.Now.AddHours(-hours).Ticks, "nextDailyGift i " + next };
		// The fixed lines come first and the extra lines after them, so DailySave(30, 4, "a", "b")
		// yields five lines in that order.
		string[] all = new string[lines.Length + more.Length];
		lines.CopyTo(all, 0);
		more.CopyTo(all, lines.Length);
		return Play.SaveWith(all);
	}

	[Fact]
	public void ClawTicketTurnsMovesDropsAndPays()
	{
		// Gift 4 opens the claw machine at once: the hook screen shows and TotalHookCoins is
		// already back to 0.
		Play p = new Play(DailySave(30, 4, "hookPrizeCount i 1", "totalCoins i 50000"));
		HookManager hm = GM.hookManager;
		string s = p.Run("press UIManager.PickDailyGift", "wait 1.5", "show");
		Assert.Contains("screen: hook", s);
		Assert.Equal(0, GM.TotalHookCoins);
		Assert.True(hm.controller.isActive);
		Transform claw = hm.controller.hook.transform;
		p.Run("swipe right");
		// The claw starts at x 1000; a right swipe moves it more than 0.05 past that and a left
		// swipe brings it back to within 0.02.
		Assert.True(claw.position.x > 1000.05f);
		p.Run("swipe left");
		Assert.InRange(claw.position.x, 999.98f, 1000.02f);
		// Turned to its next side, the machine shows that side's button where the first was.
		p.Run("press UIManager.HookRotateRight", "wait 11");
		Assert.Equal(1, hm.buttonIndex);
		int coins = GM.TotalCoins, diamonds = GM.TotalDiamonds;
		// The right tap starts the drop; after six seconds exactly one prize has been won.
		s = p.Run("tap right", "wait 6", "show");
		HookPrize won = Assert.Single(hm.prizesWon);
		Assert.Contains("* Analytics: event Hook / " + won.type, s);
		// The popup count is the present's subTypeAmount for a PRESENT and the prize amount
		// otherwise; coins and diamonds each rise only for their own prize type.
		Assert.Contains("hookTextCount: " + (won.type == HookPrize.prizeType.PRESENT ? won.subTypeAmount : won.amount), s);
		Assert.Equal(coins + (won.type == HookPrize.prizeType.COIN ? won.amount : 0), GM.TotalCoins);
		Assert.Equal(diamonds + (won.type == HookPrize.prizeType.DIAMOND ? won.amount : 0), GM.TotalDiamonds);
		Assert.True(UIManager.instance.hookPopupReward.activeSelf);
		s = p.Run("press UIManager.HideHook", "show");
		Assert.Contains("screen: main", s);
		Assert.Equal(GameManager.gameState.MENU, GM.currentGameState);
		// Leaving the machine returns to the main menu with the claw's camera off.
		Assert.False(hm.cam.enabled);
		// A ticket bought in the shop opens the machine again, with diamonds left out.
		s += p.Run("press ShopSingleUse.BuyHookCoin", "wait 1.5");
		Assert.True(hm.controller.isActive);
		// The bought ticket is spent on opening, so the count is 0 again.
		Assert.Equal(0, GM.TotalHookCoins);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void AnOwnedOutfitIsNeverDrawnAsAPrize()
	{
		string[] owned = { "SMART_SMOKING", "SMART_ROCKER", "PIERNAS_HIPPIE", "PIERNAS_FOOTBALL", "ROSA_MONKEY", "ROSA_SAIYAN", "BICYCLE_FLAT", "BICYCLE_CANDY", "DIVESUIT_SMOKING", "DIVESUIT_KILL" };
		// Each outfit key becomes a save line such as hasSMART_SMOKING b True, so all ten outfits
		// are owned.
		Play p = new Play(Play.SaveWith(Array.ConvertAll(owned, k => "has" + k + " b True")));
		HookPrize present = UIManager.instance.dailyGiftPrize;
		present.type = HookPrize.prizeType.PRESENT;
		// The subtype is drawn thirty times, and no draw may come out COSMETIC.
		for (int i = 0; i < 30; i++) {
			present.CalculateSubType();
			Assert.NotEqual(HookPrize.prizeSubType.COSMETIC, present.subType);
		}
	}

	[Fact]
	public void DailyGiftOfTheNextDayIsGivenAndSaved()
	{
		Play p = new Play(DailySave(30, 2, "totalCoins i 100"));
		Assert.True(UIManager.instance.groupDailyGift.activeSelf);
		string s = p.Run("press UIManager.PickDailyGift", "quit");
		// Quitting after the pick prints the scheduled notification.
		Assert.Contains("* Notification", s);
		Assert.False(UIManager.instance.groupDailyGift.activeSelf);
		// Gift 2 adds 750 coins: the 100 in the save become 850.
		Assert.Equal(850, GM.TotalCoins);
		// The next start, a day later, gives the third gift: a head start.
		Assert.Equal(3, CustomPlayerPrefs.GetInt("nextDailyGift"));
		// The pick stores the current time, checked here to within a minute.
		Assert.True(new TimeSpan(DateTime.Now.Ticks - CustomPlayerPrefs.GetLong("lastGiftLoginTime")).TotalMinutes < 1);
		// The fifth and later gifts are a random prize, shown in the prize popup.
		p = new Play(DailySave(30, 5));
		s = p.Run("press UIManager.PickDailyGift", "wait 1", "show");
		// A count from 1 to 9 at the start of hookTextCount shows that a prize was drawn and
		// displayed.
		Assert.Matches("hookTextCount: [1-9]", s);
		Assert.True(UIManager.instance.hookButtonPickDaily.activeInHierarchy);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void DailyGiftCountStartsOnFirstStartAndStartsOverAfterTwoDays()
	{
		new Play();
		// With no save, the first start schedules a notification 24 hours ahead and stores a login
		// time, yet offers no gift.
		Assert.Contains(EngineHost.Reports, r => r.StartsWith("Notification") && r.EndsWith("in 24 h"));
		Assert.NotEqual(0, UIManager.instance.lastGiftLoginTime);
		Assert.False(UIManager.instance.groupDailyGift.activeSelf);
		// 20 hours after the last pick no gift is offered and gift 3 stays next; 60 hours after,
		// still no gift, and the count falls back to 1.
		new Play(DailySave(20, 3));
		Assert.False(UIManager.instance.groupDailyGift.activeSelf);
		Assert.Equal(3, UIManager.instance.nextDailyGift);
		new Play(DailySave(60, 3));
		Assert.False(UIManager.instance.groupDailyGift.activeSelf);
		Assert.Equal(1, UIManager.instance.nextDailyGift);
	}

	[Fact]
	public void AThirdMissionShowsAtOncePaysRaisesTheMultiplierAndGivesAClawTicket()
	{
		// The third of three active missions, one coin short, two missions done before.
		Play p = new Play(Play.SaveWith("tutorial b False", "activeMissionIDs s 36$1$2$", "Mission_36_curValue f 999", "missionsCompletedEver i 2"));
		// OpenLeaderboards brings up the missions screen here, listing mission 36 at 999 of 1,000.
		string s = p.Run("press UIManager.OpenLeaderboards", "show");
		Assert.Contains("screen: missions", s);
		Assert.Contains("textName: Collect 1,000 coins over several games", s);
		Assert.Contains("textName: Run 500m", s);
		Assert.Contains("textProgress: 999/1,000", s);
		// Five seconds of running collect the missing coin; the pause screen then names the
		// finished mission.
		s = p.Run("press UIManager.HideMissions", "press UIManager.Play", "wait 5", "key Escape", "show");
		Assert.Contains("missionAccomplishedText: Collect 1,000 coins over several games", s);
		Assert.Contains("screen: pause", s);
		Assert.Contains("textProgress: 1,000/1,000", s);
		// The run ends: the missions screen pays the mission and puts the first one left in its place.
		p.Run("press UIManager.Resume", "wait 4");
		int coins = GM.TotalCoins;
		// Killing the runner against a WALL ends the run; eight seconds bring up the missions
		// screen.
		s = p.Run("press PlayerController.Kill WALL", "wait 8", "show");
		Assert.Contains("screen: missions", s);
		// Exactly 700 coins are added to the total read just before the kill.
		Assert.Equal(coins + 700, GM.TotalCoins);
		Assert.Contains("textName: Collect 100 coins in one game", s);
		// Past the screen marker, with the accomplished text removed, the old mission must not
		// appear in the list.
		Assert.DoesNotContain("Collect 1,000", s.Substring(s.IndexOf("screen: missions")).Replace("missionAccomplishedText: Collect 1,000", ""));
		Assert.Equal(3, GM.collectableManager.MissionsCompletedEver);
		// The third completion ever raises the multiplier to 2, shows x2 and gives one claw
		// ticket.
		Assert.Equal(2f, GM.scoreMultiplier);
		Assert.Contains("missionsTextMultiplierValue: x2", s);
		Assert.Equal(1, GM.TotalHookCoins);
		s = p.Run("press UIManager.HideMissions", "wait 1.5", "show");
		Assert.Contains("screen: hook", s);
		Assert.DoesNotContain("error:", s);
		// Counters come back at the next start.
		p.Run("quit");
		// A new Play on the saved data checks that the count and the GET_HOOK_TICKET achievement
		// were persisted.
		new Play(p.save);
		Assert.Equal(3, GM.collectableManager.MissionsCompletedEver);
		Assert.Equal(1f, GM.collectableManager.achievementList.Find(a => a.statType == CollectableManager.statType.GET_HOOK_TICKET).curValue);
	}

	[Fact]
	public void AtTheMultipliersCapAThirdMissionStillGivesATicket()
	{
		// Mission 36 is done but unpaid, five missions were completed before, and the multiplier
		// is already 10.
		Play p = new Play(Play.SaveWith("tutorial b False", "activeMissionIDs s 36$1$2$", "Mission_36_isDone b True", "Mission_36_isRewarded b False",
			"missionsCompletedEver i 5", "scoreMultiplier f 10"));
		string s = p.Run("press UIManager.Play", "wait 5", "press PlayerController.Kill WALL", "wait 8", "show");
		Assert.Contains("screen: missions", s);
		// Paying it makes six completions: the multiplier stays at 10, but the ticket is still
		// given.
		Assert.Equal(6, GM.collectableManager.MissionsCompletedEver);
		Assert.Equal(10f, GM.scoreMultiplier);
		Assert.Equal(1, GM.TotalHookCoins);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void PassingLondonsDistanceUnlocksItAndTheCannonTakesTheRunThere()
	{
		// The save starts ten metres short of 5,000, so the run crosses that total within its
		// first seconds.
		Play p = new Play(Play.SaveWith("tutorial b False", "totalDistanceTraveled f 4990"));
		// The middle runner stacks onto the left one, clear of the obstacles in the middle lane.
		string s = p.Run("press UIManager.Play", "wait 2", "tap middle", "swipe left", "wait 6");
		Assert.Contains("* Analytics: event UnlockAmbient / London", s);
		Assert.True(GM.HasLondon);
		Assert.True(CustomPlayerPrefs.GetBool("hasLondon"));
		// The unlock is saved at once and the cannon track is placed on the course.
		Assert.True(GM.levelManager.isCannonTrackPlaced);
		// Half way along the cannon track the camera turns up and the cannon fires.
		p.Run("wait 11");
		Assert.Equal(GameManager.gameState.CHANGING_WORLD, GM.currentGameState);
		// localEulerAngles runs from 0 to 360, so 330 to 340 is a pitch of -30 to -20 degrees.
		Assert.InRange(GM.SmoothCamera.mTransform.localEulerAngles.x, 330f, 340f);
		s = p.Run("wait 7", "quit");
		Assert.Equal(AmbientManager.world.London, AmbientManager.Instance.currentWorld);
		Assert.Equal(GameManager.gameState.PLAYING, GM.currentGameState);
		// The new world is saved under the world key as its enum value.
		Assert.Equal((int)AmbientManager.world.London, CustomPlayerPrefs.GetInt("world"));
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void WithLondonOwnedTokyosDistanceUnlocksTokyoAndGoesThere()
	{
		// London already owned and 14,990 m travelled: the next unlock is Tokyo, and Moscow stays
		// locked.
		Play p = new Play(Play.SaveWith("tutorial b False", "hasLondon b True", "totalDistanceTraveled f 14990"));
		// Twenty-four seconds of riding carry the run through the unlock and into Tokyo.
		string s = p.Run("press UIManager.Play", "wait 2", "tap middle", "swipe left", "wait 24");
		Assert.Contains("* Analytics: event UnlockAmbient / Tokyo", s);
		Assert.True(GM.HasTokyo);
		Assert.False(GM.HasMoscow);
		Assert.Equal(AmbientManager.world.Tokyo, AmbientManager.Instance.currentWorld);
	}
}
