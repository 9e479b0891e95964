/*
 * Checks the social and outside-service features by playing the game through Play. SocialTests
 * writes a hand-made leaderboard.json into the save folder so Facebook has friends and scores,
 * DebugToolTests drives the debug switches, and ServiceTests follows Google Play Games sign-in,
 * links, the app rater and ads. Outside calls show up as starred report lines, either in the text
 * Run returns or in UnityEngine.EngineHost.Reports, and the tests search those. GameManager and
 * UIManager are read directly for state the screen text does not show.
 */
using System.IO;
using System.Linq;
using Xunit;

public class SocialTests
{
	/// <summary>
	/// The player's id, which WithBoard puts in place of ME in the scores.
	/// </summary>
	static string Me { get { return FB.IdOf(FB.playerName); } }

	// A save with the tutorial off and a leaderboard file of friends' scores made by hand.
	static Play WithBoard(string scores, params string[] save)
	{
		// The tutorial-off line goes first, then the caller's save lines.
		string folder = Play.SaveWith(new[] { "tutorial b False" }.Concat(save).ToArray());
		// Written into the save folder before the Play is made, so the board is already there when
		// the game loads; the profiles map the user ids anna and bob to full names.
		File.WriteAllText(Path.Combine(folder, "leaderboard.json"), "{ \"profiles\": { \"anna\": \"Anna Smith\", \"bob\": \"Bob Jones\" }, \"scores\": [ " + scores.Replace("ME", Me) + " ] }");
		return new Play(folder);
	}

	static float Stat(CollectableManager.statType type)
	{
		// The first achievement tracking the stat; First throws if there is none.
		return GameManager.SharedInstance().collectableManager.achievementList.First(a => a.statType == type).curValue;
	}

	// Runs on until the screen shows the text (at most 10 s).
	static string Until(Play p, string text)
	{
		// Polls every 0.25 s for up to 40 tries, 10 s in all, and returns the last screen text
		// whether or not it holds the text, so the check is left to the caller.
		string s = string.Empty;
		for (int i = 0; i < 40 && !s.Contains(text); i++) {
			s = p.Run("wait 0.25", "show");
		}
		return s;
	}

	[Fact]
	public void FacebookLoginSyncsScoresListsFriendsAndLogsOut()
	{
		// On Triathlon the local 1,200 beats the remote 800, while on PracticeRun the remote 900
		// ends up as MaxScoreMG1; Anna's 3,000 is the friend's score.
		Play p = WithBoard("{ \"id\": \"1\", \"game\": \"Triathlon\", \"user\": \"anna\", \"value\": 3000 }, { \"id\": \"2\", \"game\": \"Triathlon\", \"user\": \"ME\", \"value\": 800 }, { \"id\": \"3\", \"game\": \"PracticeRun\", \"user\": \"ME\", \"value\": 900 }", "maxScore f 1200");
		string s = p.Run("press UIManager.FacebookConnect", "press UIManager.ShowOptions", "show");
		Assert.Contains("* Facebook: logged in as", s);
		Assert.Contains("optionsTextFacebook: Log out", s);
		// The higher best wins on each board: the local one is sent, the remote one is kept.
		Assert.Contains("* Leaderboard: 1200 saved for", s);
		Assert.Equal(900f, GameManager.SharedInstance().MaxScoreMG1);
		// Logging in also gives PIERNAS the CHICKEN outfit.
		Assert.True(ShopManager.instance.tableCosmetics[PlayerController.character.PIERNAS + "_" + ShopManager.cosmetic.CHICKEN].owned);
		s = p.Run("press UIManager.HideOptions", "press UIManager.ShowLeaderboards", "show");
		// Friends are listed by first name and initial, with scores shown with a thousands
		// separator and metres.
		Assert.Contains("friendName: Anna S.\n  friendScore: 3,000m", s);
		// The kill and a 12 s wait carry the run to the end-level screen, where the friend shows
		// again.
		s = p.Run("press UIManager.HideLeaderboards", "press UIManager.Play", "wait 4", "press PlayerController.Kill REGULAR_OBSTACLE", "wait 12", "show");
		Assert.Contains("screen: endLevel", s);
		Assert.Contains("friendName: Anna S.", s);
		Assert.DoesNotContain("error:", s);
		// FacebookConnect toggles, so pressing it while logged in logs out.
		s = p.Run("press UIManager.FacebookConnect", "press UIManager.ShowOptions", "show");
		Assert.Contains("logged out", s);
		Assert.Contains("optionsTextFacebook: Connect", s);
		Assert.False(FacebookManager.Instance.isLoggedIn);
	}

	[Fact]
	public void AFriendJustAheadShowsCountsDownAndIsOvertaken()
	{
		// The player's own best lies between the friend and the next entry: it is never shown.
		Play p = WithBoard("{ \"id\": \"1\", \"game\": \"Triathlon\", \"user\": \"bob\", \"value\": 120 }, { \"id\": \"2\", \"game\": \"Triathlon\", \"user\": \"ME\", \"value\": 130 }");
		// The middle runner steps onto the left one, so no runner meets the middle lane's obstacles.
		p.Run("press UIManager.FacebookConnect", "press UIManager.Play", "wait 2", "tap middle", "swipe left");
		// Waits until Bob's spot appears, then until it reads Overtaken!
		string s = Until(p, "fbspotFriendName: Bob J.");
		Assert.Matches("fbspotDistance: [0-9]+m", s);
		Assert.Contains("fbspotFriendName: Bob J.", Until(p, "Overtaken!"));
		// Two seconds after the overtake, the friend's spot is gone.
		s = p.Run("wait 2", "show");
		Assert.DoesNotContain("fbspotFriendName", s);
		Assert.True(Stat(CollectableManager.statType.OVERTAKE_FRIEND_SCORE) >= 1f);
	}

	[Fact]
	public void ShareAndInvitePostThroughFacebookAndCount()
	{
		Play p = WithBoard(string.Empty);
		string s = p.Run("press UIManager.FacebookConnect", "press UIManager.Play", "wait 4", "press PlayerController.Kill REGULAR_OBSTACLE", "wait 12", "press UIManager.FacebookShare", "press UIManager.InviteFriends");
		Assert.Contains("* Facebook: shared", s);
		Assert.Contains("* Facebook: request", s);
		// One invite counts exactly once, while the share stat only needs to reach 1.
		Assert.Equal(1f, Stat(CollectableManager.statType.INVITE_FRIEND));
		Assert.True(Stat(CollectableManager.statType.SHARE_FB_TW) >= 1f);
	}
}

/// <summary>
/// Checks the debug switches: the test track, invincibility and forced minigame changes.
/// </summary>
public class DebugToolTests
{
	[Fact]
	public void TestTrackInvincibilityAndMinigameSwitches()
	{
		Play p = new Play(Play.SaveWith("tutorial b False"));
		GameManager gm = GameManager.SharedInstance();
		gm.levelManager.testing = true;
		// isOn is set on the toggle before ToggleInvincibility is pressed.
		UIManager.instance.debugToggleInvincibility.isOn = true;
		p.Run("press UIManager.ToggleInvincibility");
		// A copy of the track list taken before the run, so Except leaves only the tracks laid
		// during it.
		System.Collections.Generic.List<Track> before = gm.levelManager.trackList.ToList();
		p.Run("press UIManager.Play", "wait 8");
		// The tracks laid in the run are the track under test.
		Track[] laid = gm.levelManager.trackList.Except(before).ToArray();
		Assert.NotEmpty(laid);
		Assert.All(laid, t => Assert.Equal("TestTrack", t.name));
		p.Run("press PlayerController.Kill REGULAR_OBSTACLE", "wait 2");
		// With invincibility on, a kill leaves the game PLAYING.
		Assert.Equal(GameManager.gameState.PLAYING, gm.currentGameState);
		// Forcing minigame 2 changes both the current type and the entry at the current sequence
		// index.
		string s = p.Run("press UIManager.ChangeMinigame02");
		Assert.Equal(GameManager.minigameType.MINIGAME02, gm.currentMinigameType);
		Assert.Equal(GameManager.minigameType.MINIGAME02, gm.minigameSequence[gm.currentMinigameSequenceIndex]);
		Assert.DoesNotContain("error:", s);
		// A minigame missing from the sequence is refused, without hanging.
		p.Run("press UIManager.ChangeMinigame03");
		// MINIGAME03 is refused: the type stays MINIGAME02 and the debug log gets the
		// forced-sequence line.
		Assert.Equal(GameManager.minigameType.MINIGAME02, gm.currentMinigameType);
		Assert.Contains(UnityEngine.Debug.lines, l => l.Contains("secuencia de minijuegos forzada"));
		p.Run("press UIManager.ChangeMinigame01");
		Assert.Equal(GameManager.minigameType.MINIGAME01, gm.currentMinigameType);
	}
}

/// <summary>
/// Google Play Games, links, the app rater and ads, checked through their report lines.
/// </summary>
public class ServiceTests
{
	[Fact]
	public void GooglePlaySignsInAtFirstStartOutAndInAgainAndShowsAchievements()
	{
		Play p = new Play(Play.SaveWith("tutorial b False"));
		// Sign-in happens while the Play is made, so it shows in the engine reports rather than in
		// a Run result.
		Assert.Contains("Google Play Games: signed in as", string.Join("\n", UnityEngine.EngineHost.Reports));
		// GoogleConnect toggles, so pressing it while signed in signs out.
		string s = p.Run("press UIManager.ShowOptions", "press UIManager.GoogleConnect", "show");
		Assert.Contains("* Google Play Games: signed out", s);
		Assert.Contains("optionsTextGooglePlus: Connect", s);
		s = p.Run("press UIManager.GoogleConnect", "show", "press UIManager.OpenMail");
		Assert.Contains("optionsTextGooglePlus: Log out", s);
		// OpenMail reports the unlocked achievements, with none so far.
		Assert.Contains("* Google Play Games: achievements unlocked (0)", s);
		// A claw prize of 5,000 coins or more unlocks its achievement; 4,900 does not.
		GameManager gm = GameManager.SharedInstance();
		// PrizeWon runs on the coin prize first with coinGoodGroupProc at 4,900 on both
		// components, then at 5,000; only the second adds an achievement.
		gm.coinGoodGroup = 1f;
		gm.coinGoodGroupProc = new UnityEngine.Vector2(4900, 4900);
		gm.hookManager.PrizeWon(gm.hookManager.coinPrize);
		Assert.DoesNotContain("achievement unlocked", p.Run("wait 0.1"));
		gm.coinGoodGroupProc = new UnityEngine.Vector2(5000, 5000);
		gm.hookManager.PrizeWon(gm.hookManager.coinPrize);
		s = p.Run("press UIManager.OpenMail");
		Assert.Contains("* Google Play Games: achievements unlocked (1): YOUR_ACHIEVEMENT_ID_WIN_5K_COINS", s);
	}

	[Fact]
	public void LinksAndTheAppRaterDoWhatTheySay()
	{
		Play p = new Play(Play.SaveWith("tutorial b False"));
		string s = p.Run("press UIManager.OpenFacebook", "press UIManager.OpenTwitter");
		// Each link is reported as an opened URL.
		Assert.Contains("* URL opened: https://facebook.", s);
		Assert.Contains("* URL opened: https://twitter.", s);
		UIManager ui = UIManager.instance;
		// Rating from the app rater opens the store page and returns to the main screen.
		s = p.Run("press UIManager.ShowAppRater", "press UIManager.AppRaterMarket");
		Assert.Contains("* Analytics: event AppRater / Showed", s);
		Assert.Contains("* URL opened: https://play.google.com/store/apps/details?id=", s);
		Assert.Equal(UIManager.UIGroup.main, ui.currentUI);
		p.Run("press UIManager.ShowAppRater", "press UIManager.AppRaterShowMail");
		// AppRaterShowMail swaps the rater's first group for the second.
		Assert.True(ui.appRaterGroup2.activeSelf && !ui.appRaterGroup1.activeSelf);
		Assert.Contains("* URL opened: mailto:", p.Run("press UIManager.AppRaterSendMail"));
		// Escape closes the rater and logs the None event.
		s = p.Run("press UIManager.ShowAppRater", "key Escape");
		Assert.Contains("* Analytics: event AppRater / None", s);
		Assert.False(ui.groupAppRater.activeSelf);
		Assert.Equal(UIManager.UIGroup.main, ui.currentUI);
	}

	[Fact]
	public void AdsGoThroughTheAdServiceAndScreensToAnalytics()
	{
		// The save has 500 m travelled, and the first main screen is reported without a menu ad.
		Play p = new Play(Play.SaveWith("tutorial b False", "totalDistanceTraveled f 500"));
		string s = string.Join("\n", UnityEngine.EngineHost.Reports);
		Assert.Contains("Analytics: screen main", s);
		Assert.DoesNotContain("menu ad", s);
		// Diamonds are read before the video, so the reward shows as an increase.
		int diamonds = GameManager.SharedInstance().TotalDiamonds;
		s = p.Run("press UIManager.GetCoinsShowVideo", "wait 0.1");
		Assert.Contains("* Ads: rewarded video for freeDiamond", s);
		Assert.True(GameManager.SharedInstance().TotalDiamonds > diamonds);
		// The run ends with the interstitial; a menu opening after the first has the menu ad.
		s = p.Run("press UIManager.Play", "wait 4", "press PlayerController.Kill REGULAR_OBSTACLE", "wait 12", "press UIManager.Exit");
		// A kill and 12 s reach the end screens, and Exit from there brings the interstitial.
		Assert.Contains("* Analytics: screen dead", s);
		Assert.Contains("* Analytics: screen endLevel", s);
		Assert.Contains("* Ads: interstitial", s);
		// In the second run ReviveAd is pressed 3 s after the kill, and the run goes back to
		// inGame.
		s = p.Run("press UIManager.Play", "wait 4", "press PlayerController.Kill REGULAR_OBSTACLE", "wait 3", "press UIManager.ReviveAd", "wait 1");
		Assert.Contains("* Ads: rewarded video for revive", s);
		Assert.Equal(UIManager.UIGroup.inGame, UIManager.instance.currentUI);
		// Leaving through pause opens the menu again, this time with the menu ad.
		s = p.Run("wait 4", "press UIManager.ShowPause", "press UIManager.Exit");
		Assert.Contains("* Analytics: screen pause", s);
		Assert.Contains("* Ads: menu ad", s);
	}
}
