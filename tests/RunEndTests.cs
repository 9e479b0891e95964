/*
 * Checks how a run ends and what follows: death on an obstacle or a hole, the cases with no death,
 * revives with diamonds or an ad, the skippable revive bar, the results screen and its offers,
 * pause with its sound toggles, and the Back key on each screen. Player builds a save with the
 * tutorial off and a given number of diamonds, and seeds Random before the Play so the course is
 * the same each time. Until polls the current screen in half-second steps. GM is read through
 * SharedInstance on each use, so it follows whichever Play was built last.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Death, revive, end of run, pause and the Back key. A run starts on respawn tracks; the first
// obstacle, in the middle lane, is met after about 8 seconds.
public class RunEndTests
{
	/// <summary>
	/// Calls SharedInstance on each use instead of keeping a reference.
	/// </summary>
	static GameManager GM { get { return GameManager.SharedInstance(); } }

	static Play Player(int diamonds, params string[] more)
	{
		// Two fixed lines, then the caller's extra ones, copied from index 2.
		string[] lines = new string[more.Length + 2];
		lines[0] = "tutorial b False";
		lines[1] = "totalDiamonds i " + diamonds;
		more.CopyTo(lines, 2);
		// The same course every time.
		Random.Seed(1);
		return new Play(Play.SaveWith(lines));
	}

	/// <summary>Runs on until the screen is the one given (at most a minute) and prints it.</summary>
	static string Until(Play p, UIManager.UIGroup screen)
	{
		// At most 120 steps of half a second, a minute in all. The screen is printed whether or
		// not it was reached, and the caller's checks catch a miss.
		for (int i = 0; i < 120 && UIManager.instance.currentUI != screen; i++) {
			p.Run("wait 0.5");
		}
		return p.Run("show");
	}

	[Fact]
	public void AnObstacleEndsTheRunOnTheDeadScreen()
	{
		Play p = Player(5);
		// Twelve seconds reach past the first obstacle, about 8 seconds in.
		string s = p.Run("press UIManager.Play", "wait 12", "show");
		Assert.Contains("screen: dead", s);
		Assert.Contains("deadTextDiamondInventory: " + GM.TotalDiamonds, s);
		// The first revive costs one diamond.
		Assert.Contains("deadTextReviveCost: x1", s);
		Assert.DoesNotContain("error:", s);
		// The revive bar runs down from 425.
		Assert.InRange(UIManager.instance.deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition.x, 1f, 424f);
		Assert.Equal("Obstacle", GM.deathObstacle.name);
		// players[1] is the runner that met the obstacle.
		Assert.False(GM.minigame01Manager.players[1].isAlive);
		Assert.Equal(GameManager.gameState.DEAD, GM.currentGameState);
	}

	[Fact]
	public void AHoleEndsABikeRun()
	{
		// Minigame 1 both stored and as the first one, so the run opens on the bike.
		Play p = Player(5, "firstMinigameEver i 1", "currentMinigame i 1");
		p.Run("press UIManager.Play");
		string s = Until(p, UIManager.UIGroup.dead);
		Assert.Equal(GameManager.minigameType.MINIGAME02, GM.currentMinigameType);
		Assert.Equal("Hole", GM.deathObstacle.name);
		// The bike's animator has entered its hole death.
		Assert.True(MG02AnimController.Instance.biciAnimator.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DEATH_HOLE"));
		Assert.Contains("deadTextReviveCost: x1", s);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void NoDeathBelowScoreFiveNorThroughAShieldAndADodgeIsACloseCall()
	{
		Play p = Player(5);
		// After 0.1 s the score is still below 5, so a kill returns false and the runner lives.
		p.Run("press UIManager.Play", "wait 0.1");
		Assert.True(GM.singleScore < 5);
		Assert.False(GM.minigame01Manager.players[1].Kill(Obstacle.obstacleType.REGULAR_OBSTACLE));
		// The shield is set by hand, and the 9 seconds pass the first obstacle with it.
		GM.IsTemporaryShieldActive = true;
		string s = p.Run("wait 9", "show");
		Assert.Contains("screen: inGame", s);
		// The obstacle used up the shield.
		Assert.False(GM.IsTemporaryShieldActive);
		Assert.True(GM.minigame01Manager.players[1].isAlive);
		// The hit the shield took is no close call.
		Assert.DoesNotContain("Sooooo close", s);

		p = Player(5);
		// The middle runner steps aside; the obstacle passes by the side lanes.
		s = p.Run("press UIManager.Play", "wait 2", "swipe left", "wait 7", "show");
		Assert.Contains("screen: inGame", s);
		Assert.Contains("Sooooo close", s);
	}

	[Fact]
	public void AnObstacleMetWhileTheRunnersBlinkIsNoCloseCall()
	{
		// A shield hit while the first obstacle is 2.8 s ahead: it comes near in the last of the 3 s blinking.
		Play p = Player(5, "activeMissionIDs s 14$0$1$");
		PlayerController runner = GM.minigame01Manager.players[1];
		p.Run("press UIManager.Play");
		// The nearest active obstacle on the course.
		Obstacle first = Object.FindAll<Obstacle>().Where(o => o.gameObject.activeInHierarchy).OrderBy(o => o.transform.position.z).First();
		// Waits until the obstacle is no further than 3.5 plus 2.8 s of speed. At speed 10 that is
		// 31.5 units. The 400 steps of 0.05 s allow 20 seconds.
		for (int i = 0; i < 400 && first.transform.position.z - runner.transform.position.z > 3.5f + GM.CurGameSpeed * 2.8f; i++) {
			p.Run("wait 0.05");
		}
		// The shield makes the hit start the 3-second blinking instead of a death.
		GM.IsTemporaryShieldActive = true;
		string s = p.Run("press PlayerController.Kill WALL", "wait 4", "show");
		Assert.True(runner.isAlive);
		Assert.DoesNotContain("Sooooo close", s);
		// The first active mission counts nothing from this pass.
		Assert.Equal(0f, GM.collectableManager.activeMissionList[0].curValue);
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
		// The revive returns the score kept at the crash; the 0.5 s of running after it add less
		// than 15.
		Assert.InRange(GM.singleScore, score, score + 15);
		// Each runner is back in the lane it stands in.
		float[] x = { GM.MG1LanesX.x, GM.MG1LanesX.y, GM.MG1LanesX.z };
		foreach (PlayerController r in GM.minigame01Manager.players) {
			Assert.True(r.isAlive);
			// Checked to one decimal place.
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
		// Diamonds picked up on the way are taken back.
		GM.TotalDiamonds = 0;
		// Reviving with no diamonds opens the no-diamonds screen, where the video button shows.
		string s = p.Run("press UIManager.Revive", "show");
		Assert.Contains("screen: noDiamonds", s);
		Assert.True(UIManager.instance.deadButtonReviveVideo.gameObject.activeSelf);
		// Back returns to the dead screen.
		p.Run("key Escape");
		Assert.Equal(UIManager.UIGroup.dead, UIManager.instance.currentUI);
		// The ad revive is reported, then the run resumes after a countdown from 3.
		s = p.Run("press UIManager.ReviveAd", "show");
		Assert.Contains("* Ads: rewarded video for revive", s);
		Assert.Contains("screen: inGame", s);
		Assert.Contains("countdownTextCountdown: 3", s);
		Assert.True(GM.minigame01Manager.players[1].isAlive);
		// Dead again: three taps skip three of the bar's four seconds.
		Assert.Contains("screen: dead", Until(p, UIManager.UIGroup.dead));
		s = p.Run("press UIManager.SkipReviveBar", "press UIManager.SkipReviveBar", "press UIManager.SkipReviveBar", "wait 1", "show");
		Assert.Contains("screen: endLevel", s);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void TheResultsScreenSavesThenRestartsOrExits()
	{
		// A low record and a known coin count, so the run sets a record and the saved coins can be
		// seen to grow.
		Play p = Player(2, "maxScore f 50", "totalCoins i 100");
		p.Run("press UIManager.Play");
		string s = Until(p, UIManager.UIGroup.endLevel);
		string score = Util.FormatScore(GM.singleScore, true);
		Assert.Contains("endlevelTextScore: " + score, s);
		Assert.Contains("endlevelTextRecord: Record: " + score, s);
		// A new record: the share card.
		Assert.True(UIManager.instance.endLevelGroupShare.activeSelf);
		string save = File.ReadAllText(Path.Combine(p.save, "savegame.txt"));
		// The save holds "key\ttype\tvalue" lines; the first game makes totalGamesPlayed 1.
		Assert.Contains("totalGamesPlayed\ti\t1\n", save);
		Assert.Contains("totalCoins\ti\t" + GM.TotalCoins + "\n", save);
		Assert.Contains("totalDiamonds\ti\t" + GM.TotalDiamonds + "\n", save);
		Assert.True(GM.TotalCoins > 100);

		// Restart runs the intro again, and 4 seconds in the score is between 1 and 50.
		s = p.Run("press UIManager.Restart", "wait 4", "show");
		Assert.Contains("screen: inGame", s);
		Assert.Equal(GameManager.gameState.PLAYING, GM.currentGameState);
		Assert.InRange(GM.singleScore, 1, 50);
		Until(p, UIManager.UIGroup.endLevel);
		// Exit goes back to the main menu.
		s = p.Run("press UIManager.Exit", "show");
		Assert.Contains("screen: main", s);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void TheResultsScreenShowsOneOfferOrTheShareCardAndNoOfferAfterANewRecord()
	{
		Play p = Player(0);
		UIManager ui = UIManager.instance;
		// The private methods that show and hide the results screen's groups are called directly.
		MethodInfo show = typeof(UIManager).GetMethod("ShowEndLevel", BindingFlags.Instance | BindingFlags.NonPublic);
		MethodInfo hide = typeof(UIManager).GetMethod("HideEndLevel", BindingFlags.Instance | BindingFlags.NonPublic);
		GameObject[] groups = { ui.endLevelGroupShare, ui.endLevelGroupOffer, ui.endLevelGroupNoOffer, ui.endLevelGroupWorld };
		Random.Seed(11);
		int offers = 0;
		// 42 showings: the first 21 without a new record, the last 21 with one.
		for (int i = 0; i < 42; i++) {
			GM.newRecordUIShown = i >= 21;
			// The screen is set to main so each hide and show starts from outside the results
			// screen.
			ui.currentUI = UIManager.UIGroup.main;
			hide.Invoke(ui, null);
			show.Invoke(ui, null);
			// Exactly one of the four groups is shown each time.
			Assert.Equal(1, System.Array.FindAll(groups, g => g.activeSelf).Length);
			if (!ui.endLevelGroupShare.activeSelf) {
				// Any group other than the share card must come from a showing without a record,
				// so every record showing gives the share card.
				Assert.False(GM.newRecordUIShown);
				offers++;
			}
		}
		// With seed 11, between 3 and 18 of the 21 showings without a record give a group other
		// than the share card.
		Assert.InRange(offers, 3, 18);
	}

	[Fact]
	public void PauseStopsTimeShowsMissionsTogglesSoundAndResumesAfterACountdown()
	{
		Play p = Player(0);
		UIManager ui = UIManager.instance;
		// Pausing 3 seconds into the run stops time and lists three missions.
		string s = p.Run("press UIManager.Play", "wait 3", "press UIManager.ShowPause", "show");
		Assert.Contains("screen: pause", s);
		Assert.Equal(3, s.Split("textName: ").Length - 1);
		Assert.Equal(0f, Time.timeScale);
		float score = GM.singleScore;
		// Two seconds of waiting while paused leave the score as it was.
		p.Run("wait 2", "press UIManager.ActivateOrDeactivateMusic", "press UIManager.ActivateOrDeactivateFx");
		Assert.Equal(score, GM.singleScore);
		// The music channels are private, so they are read by reflection.
		AudioSource[] music = (AudioSource[])typeof(AudioManager).GetField("musicSourceChannels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AudioManager.Instance);
		Assert.False(SettingsManager.instance.isMusicActive);
		Assert.False(SettingsManager.instance.isSFXActive);
		Assert.Equal(0f, music[0].volume);
		Assert.Same(ui.pauseImageMusicOff, ui.pauseImageMusic.sprite);
		Assert.Same(ui.pauseImageFxOff, ui.pauseImageFx.sprite);
		p.Run("press UIManager.ActivateOrDeactivateMusic");
		// Turning the music on again gives the channel back its default volume.
		Assert.Equal(AudioManager.Instance.musicDefaultVolume, music[0].volume);
		Assert.Same(ui.pauseImageMusicOn, ui.pauseImageMusic.sprite);

		// After Resume the countdown shows 3, and 2 seconds later the score has still not moved.
		s = p.Run("press UIManager.Resume", "show", "wait 2");
		Assert.Contains("countdownTextCountdown: 3", s);
		Assert.Equal(score, GM.singleScore);
		// After 1.5 seconds more the countdown is over and the score grows again.
		p.Run("wait 1.5");
		Assert.Equal(GameManager.gameState.PLAYING, GM.currentGameState);
		Assert.True(GM.singleScore > score);
	}

	[Fact]
	public void TheBackKeyOnEachScreen()
	{
		Play p = Player(0);
		UIManager ui = UIManager.instance;
		// Language goes back to the options, and the options to the main menu.
		p.Run("press UIManager.ShowOptions", "press UIManager.ShowLangOptions", "key Escape");
		Assert.Equal(UIManager.UIGroup.options, ui.currentUI);
		Assert.True(ui.groupOptions.activeSelf);
		Assert.False(ui.groupLanguage.activeSelf);
		p.Run("key Escape");
		Assert.Equal(UIManager.UIGroup.main, ui.currentUI);
		// Back from each of these screens leads to the main menu.
		foreach (string screen in new[] { "ShowShopWithAnimation true", "ShowPractice", "OpenLeaderboards", "ShowLeaderboards" }) {
			p.Run("press UIManager." + screen, "key Escape");
			Assert.Equal(UIManager.UIGroup.main, ui.currentUI);
		}
		// No Back press on the menu screens has asked to quit.
		Assert.False(Application.quitRequested);

		// In a run: pause, resume, nothing on the dead screen, the main menu from the results.
		p.Run("press UIManager.Play", "wait 3", "key Escape");
		Assert.Equal(UIManager.UIGroup.pause, ui.currentUI);
		p.Run("key Escape");
		Assert.Equal(UIManager.UIGroup.inGame, ui.currentUI);
		Until(p, UIManager.UIGroup.dead);
		// On the dead screen, Back does nothing.
		p.Run("key Escape");
		Assert.Equal(UIManager.UIGroup.dead, ui.currentUI);
		Until(p, UIManager.UIGroup.endLevel);
		// From the results screen Back goes to the main menu, and Back on the main menu quits.
		string s = p.Run("key Escape", "show", "key Escape");
		Assert.Contains("screen: main", s);
		Assert.Contains("* Application quit", s);
		Assert.DoesNotContain("error:", s);
	}
}
