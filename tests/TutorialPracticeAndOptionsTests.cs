/*
 * Plays scripted sessions through the Play harness and checks game state between steps. The
 * sessions cover the first-run tutorial across run, bike and swim, a restart inside it, the shop
 * tutorial after it, buying and playing practice, and the options and language screens. Each test
 * starts its own Play, some from a save built by Play.SaveWith or from an earlier session's save
 * folder. Each test gathers the Run outputs it keeps into one string, so a last check finds no
 * "error:" line in them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialPracticeAndOptionsTests
{
	/// <summary>
	/// Both read the singleton on every access, so each assertion sees the instance as it is after
	/// the latest Run.
	/// </summary>
	static GameManager GM { get { return GameManager.SharedInstance(); } }
	static TutorialManager Tutorial { get { return GameManager.SharedInstance().tutorialManager; } }

	[Fact]
	public void TheFirstRunIsTheTutorialStepByStep()
	{
		Play p = new Play();
		string s = p.Run("press UIManager.Play", "wait 10");
		// Run: the lane step stops the game with the arrow; only the asked direction goes on.
		Assert.Equal(TutorialManager.phase.MG1_CHANGE_LANE, Tutorial.currentTutorialPhase);
		Assert.Equal(0f, GM.CurGameSpeed);
		Assert.True(UIManager.instance.tutorialImageArrow1.activeInHierarchy);
		// The wrong direction is ignored: the speed stays 0.
		s += p.Run("swipe right", "wait 1");
		Assert.Equal(0f, GM.CurGameSpeed);
		s += p.Run("swipe left", "wait 1");
		Assert.False(UIManager.instance.tutorialImageArrow1.activeInHierarchy);
		// The asked swipe hides the arrow and the run goes on at the tutorial's own speed.
		Assert.Equal(Tutorial.tutorialGameSpeed, GM.CurGameSpeed);
		// Bike: tilt hint, then turn, jump and crouch, each shown with the hand until done.
		s += p.Run("wait 10", "tilt 0.5", "wait 1");
		Assert.Equal(GameManager.minigameType.MINIGAME02, GM.currentMinigameType);
		Assert.Equal(TutorialManager.phase.MG2_ACCELEROMETER, Tutorial.currentTutorialPhase);
		Assert.True(UIManager.instance.tutorialImageAccelerometer.activeInHierarchy);
		s += p.Run("tilt -0.5", "wait 1", "tilt 0", "wait 5");
		Assert.False(UIManager.instance.tutorialImageAccelerometer.activeInHierarchy);
		// The turn: the game stops at the L with the hand until the swipe left, which turns the bike.
		Assert.Equal(TutorialManager.phase.MG2_T_TRACKS, Tutorial.currentTutorialPhase);
		Assert.Equal(0f, GM.CurGameSpeed);
		Assert.True(UIManager.instance.tutorialHandWrapper.activeInHierarchy);
		s += p.Run("swipe left", "wait 0.5");
		Assert.False(UIManager.instance.tutorialHandWrapper.activeInHierarchy);
		s += p.Run("wait 9");
		Assert.Equal(270f, GM.minigame02Manager.players[0].mTransform.eulerAngles.y, 1);
		// Jump and crouch follow one pattern in order: "up" must meet JUMP and "down" CROUCH, each
		// with the game stopped and the hand shown until its swipe, then five seconds to the next
		// step.
		foreach (string gesture in new[] { "up", "down" }) {
			Assert.Equal(gesture == "up" ? TutorialManager.action.JUMP : TutorialManager.action.CROUCH, Tutorial.currentAction);
			Assert.Equal(0f, GM.CurGameSpeed);
			Assert.True(UIManager.instance.tutorialHandWrapper.activeInHierarchy);
			s += p.Run("swipe " + gesture, "wait 0.5");
			Assert.False(UIManager.instance.tutorialHandWrapper.activeInHierarchy);
			s += p.Run("wait 5");
		}
		// Swim: lane, jump, dive; the switch back to the run ends the tutorial.
		s += p.Run("wait 7");
		Assert.Equal(TutorialManager.phase.MG4_CHANGE_LANE, Tutorial.currentTutorialPhase);
		s += p.Run("swipe left", "wait 6", "swipe up", "wait 6");
		Assert.Equal(TutorialManager.action.DIVE, Tutorial.currentAction);
		s += p.Run("swipe down", "wait 9");
		Assert.Equal(GameManager.minigameType.MINIGAME01, GM.currentMinigameType);
		// Back on the run the tutorial is over, and savegame.txt in the session's save folder
		// already holds the tutorial flag as a tab-separated false entry.
		Assert.True(UIManager.instance.tutorialTextFreeRide.activeInHierarchy);
		Assert.False(GM.isTutorialActive);
		Assert.Contains("tutorial\tb\tFalse", File.ReadAllText(Path.Combine(p.save, "savegame.txt")));
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void ARestartOnTheBikeStartsTheBikesTutorialAgain()
	{
		Play p = new Play();
		// A restart in the tutorial (from the pause, as after a death) starts the current minigame's steps again.
		string s = p.Run("press UIManager.Play", "wait 10", "swipe left", "wait 11", "press UIManager.ShowPause", "press UIManager.Restart", "wait 11");
		Assert.Equal(GameManager.minigameType.MINIGAME02, GM.currentMinigameType);
		Assert.Equal(TutorialManager.phase.MG2_ACCELEROMETER, Tutorial.currentTutorialPhase);
		Assert.True(UIManager.instance.tutorialImageAccelerometer.activeInHierarchy);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void TheShopTutorialFollowsTheTutorial()
	{
		Play p = new Play();
		// The same inputs as the step-by-step test, with the waits merged (wait 11 = 1 + 10, wait
		// 12.5 = 0.5 + 5 + 7), end the tutorial.
		string s = p.Run("press UIManager.Play", "wait 10", "swipe left", "wait 11", "tilt 0.5", "wait 1", "tilt -0.5", "wait 1", "tilt 0", "wait 5",
			"swipe left", "wait 9.5", "swipe up", "wait 5.5", "swipe down", "wait 12.5", "swipe left", "wait 6", "swipe up", "wait 6", "swipe down", "wait 9");
		Assert.False(GM.isTutorialActive);
		// The scene has no obstacle to end the run on yet: the results come as the run's end brings them (missions first).
		s += p.Run("press UIManager.ShowEndLevelStatic", "wait 3", "press UIManager.HideMissions", "show");
		Assert.Contains("tutorialShopTextStep: Go to the shop", s);
		string[] steps = { "Open the power-ups", "Tap the magnet", "Upgrade the magnet" };
		foreach (string step in steps) {
			// Each press moves the shop tutorial on one step; the loop checks the three step texts
			// in order.
			s += p.Run("press UIManager.ClickButtonCopy", "wait 1", "show");
			Assert.Contains("tutorialShopTextStep: " + step, s);
		}
		Assert.Equal(0, GM.MagnetLevel);
		// A fourth press does the upgrade itself: magnet level 0 becomes 1 and the tutorial group
		// hides.
		s += p.Run("press UIManager.ClickButtonCopy", "show");
		Assert.Equal(1, GM.MagnetLevel);
		Assert.False(UIManager.instance.groupTutorial.activeSelf);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void PracticeIsBoughtAndRunsOneMinigame()
	{
		// The swim record 1234 differs from the overall record 99, so the results show which one
		// practice uses.
		Play p = new Play(Play.SaveWith("maxScoreMG4 f 1234", "maxScore f 99"));
		// Unpaid, the unlock only starts a store purchase, logged in the output; the unlock group
		// stays and practice stays locked.
		string s = p.Run("press UIManager.ShowPractice", "press UIManager.UnlockPractice");
		Assert.Contains("screen: practice", p.Run("show"));
		Assert.Contains("* Store: purchase of superpower_unlockpractice", s);
		Assert.True(UIManager.instance.practiceGroupUnlock.activeSelf);
		Assert.False(GM.HasPractice);
		// The flag is static and shared by all tests, so the finally clears it even if the press
		// throws, and later tests start unpaid.
		InAppManager.paidForTests = true;
		try {
			s = p.Run("press UIManager.UnlockPractice");
		}
		finally {
			InAppManager.paidForTests = false;
		}
		Assert.True(GM.HasPractice);
		Assert.False(UIManager.instance.practiceGroupUnlock.activeSelf);
		s += p.Run("press UIManager.SelectPracticeSwim", "wait 4");
		Assert.True(GM.practiceMode);
		Assert.Equal(GameManager.minigameType.MINIGAME04, GM.currentMinigameType);
		// Practice builds every track from the chosen minigame and reports to its own leaderboard.
		Assert.All(GM.levelManager.trackList, t => Assert.Equal(GameManager.minigameType.MINIGAME04, t.minigame));
		Assert.Equal(FacebookManager.Leaderboard.PRACTICE_SWIM, GM.GetCurrentLeaderboard());
		// The results show the swim's own record (the scene has no obstacle to end the run on yet).
		s += p.Run("press UIManager.ShowEndLevelStatic", "show");
		Assert.Contains("endlevelTextRecord: Record: 1,234m", s);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void OptionsToggleAndAreSaved()
	{
		Play p = new Play();
		UIManager ui = UIManager.instance;
		// Inactive children are included, so the volume checks cover every source under the audio
		// manager.
		AudioSource[] sources = AudioManager.Instance.GetComponentsInChildren<AudioSource>(true);
		string s = p.Run("press UIManager.ShowOptions", "press UIManager.ActivateOrDeactivateMusic", "press UIManager.ActivateOrDeactivateFx");
		Assert.Equal(ui.pauseImageMusicOff, ui.optionsImageMusic.sprite);
		Assert.Equal(ui.pauseImageFxOff, ui.optionsImageFx.sprite);
		// With music and effects both off every source is silent; effects back on makes at least
		// one audible.
		Assert.All(sources, a => Assert.Equal(0f, a.volume));
		s += p.Run("press UIManager.ActivateOrDeactivateFx");
		Assert.NotEqual(ui.pauseImageFxOff, ui.optionsImageFx.sprite);
		Assert.Contains(sources, a => a.volume > 0f);
		// Sensitivity: mid, high, low, mid.
		Accelerometer acc = Accelerometer.Instance;
		Assert.Equal(acc.sensitivityMid, acc.sensitivity);
		// From mid each press steps to high, low, then mid, so three presses close the cycle.
		foreach (float next in new[] { acc.sensitivityHigh, acc.sensitivityLow, acc.sensitivityMid }) {
			s += p.Run("press UIManager.ChangeAccelerometerSensitivity");
			Assert.Equal(next, acc.sensitivity);
		}
		// The tutorial starts on for a fresh game, so one press turns it off and shows the off
		// checkbox.
		s += p.Run("press UIManager.ActivateOrDeactivateTutorial");
		Assert.False(GM.isTutorialActive);
		Assert.Equal(ui.checkOff, ui.optionsCheckTutorial.sprite);
		s += p.Run("press UIManager.ShowCredits", "show", "press UIManager.HideCredits", "press UIManager.ShowIntroVideo", "press UIManager.HideOptions");
		Assert.Contains("creditsLeft: ", s);
		Assert.Contains("* URL opened: https://", s);
		string save = File.ReadAllText(Path.Combine(p.save, "savegame.txt"));
		Assert.Contains("music\tb\tFalse", save);
		Assert.Contains("tutorial\tb\tFalse", save);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void LanguageSwitchesTextsFlagAndNextStart()
	{
		Play p = new Play();
		string s = p.Run("press UIManager.ShowOptions", "press UIManager.ShowLangOptions", "press UIManager.SetLanguage es-ES", "show");
		Assert.Contains("optionsTextFacebook: Conectar", s);
		Assert.Equal(UIManager.instance.flagMiniES, UIManager.instance.optionsImageFlag.sprite);
		// A new Play on the same save folder must open in Spanish, which shows the language was
		// saved.
		p.Run("quit");
		Play next = new Play(p.save);
		s = next.Run("press UIManager.ShowOptions", "show");
		Assert.Contains("optionsTextFacebook: Conectar", s);
		// German has no texts: the English ones show, under its flag.
		s = next.Run("press UIManager.ShowLangOptions", "press UIManager.SetLanguage de-DE", "show");
		Assert.Contains("optionsTextFacebook: Connect", s);
		Assert.Equal(UIManager.instance.flagMiniDE, UIManager.instance.optionsImageFlag.sprite);
		Assert.DoesNotContain("error:", s);
	}
}
