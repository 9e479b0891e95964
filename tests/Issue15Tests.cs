using System.IO;
using System.Linq;
using Xunit;

public class Issue15SocialTests
{
	static string Me { get { return FB.IdOf(FB.playerName); } }

	// A save with the tutorial off and a leaderboard file of friends' scores made by hand.
	static Play WithBoard(string scores, params string[] save)
	{
		string folder = Play.SaveWith(new[] { "tutorial b False" }.Concat(save).ToArray());
		File.WriteAllText(Path.Combine(folder, "leaderboard.json"), "{ \"profiles\": { \"anna\": \"Anna Smith\", \"bob\": \"Bob Jones\" }, \"scores\": [ " + scores.Replace("ME", Me) + " ] }");
		return new Play(folder);
	}

	static float Stat(CollectableManager.statType type)
	{
		return GameManager.SharedInstance().collectableManager.achievementList.First(a => a.statType == type).curValue;
	}

	// Runs on until the screen shows the text (at most 10 s).
	static string Until(Play p, string text)
	{
		string s = string.Empty;
		for (int i = 0; i < 40 && !s.Contains(text); i++) {
			s = p.Run("wait 0.25", "show");
		}
		return s;
	}

	[Fact]
	public void FacebookLoginSyncsScoresListsFriendsAndLogsOut()
	{
		Play p = WithBoard("{ \"id\": \"1\", \"game\": \"Triathlon\", \"user\": \"anna\", \"value\": 3000 }, { \"id\": \"2\", \"game\": \"Triathlon\", \"user\": \"ME\", \"value\": 800 }, { \"id\": \"3\", \"game\": \"PracticeRun\", \"user\": \"ME\", \"value\": 900 }", "maxScore f 1200");
		string s = p.Run("press UIManager.FacebookConnect", "press UIManager.ShowOptions", "show");
		Assert.Contains("* Facebook: logged in as", s);
		Assert.Contains("optionsTextFacebook: Log out", s);
		// The higher best wins on each board: the local one is sent, the remote one is kept.
		Assert.Contains("* Leaderboard: 1200 saved for", s);
		Assert.Equal(900f, GameManager.SharedInstance().MaxScoreMG1);
		Assert.True(ShopManager.instance.tableCosmetics[PlayerController.character.PIERNAS + "_" + ShopManager.cosmetic.CHICKEN].owned);
		s = p.Run("press UIManager.HideOptions", "press UIManager.ShowLeaderboards", "show");
		Assert.Contains("friendName: Anna S.\n  friendScore: 3,000m", s);
		s = p.Run("press UIManager.HideLeaderboards", "press UIManager.Play", "wait 4", "press PlayerController.Kill REGULAR_OBSTACLE", "wait 12", "show");
		Assert.Contains("screen: endLevel", s);
		Assert.Contains("friendName: Anna S.", s);
		Assert.DoesNotContain("error:", s);
		s = p.Run("press UIManager.FacebookConnect", "press UIManager.ShowOptions", "show");
		Assert.Contains("logged out", s);
		Assert.Contains("optionsTextFacebook: Connect", s);
		Assert.False(FacebookManager.Instance.isLoggedIn);
	}

	[Fact]
	public void AFriendJustAheadShowsCountsDownAndIsOvertaken()
	{
		Play p = WithBoard("{ \"id\": \"1\", \"game\": \"Triathlon\", \"user\": \"bob\", \"value\": 120 }, { \"id\": \"2\", \"game\": \"Triathlon\", \"user\": \"ME\", \"value\": 60 }");
		p.Run("press UIManager.FacebookConnect", "press UIManager.Play");
		string s = Until(p, "fbspotFriendName: Bob J.");
		Assert.Matches("fbspotDistance: [0-9]+m", s);
		Assert.Contains("fbspotDistance: Overtaken!", Until(p, "Overtaken!"));
		Assert.Equal(1f, Stat(CollectableManager.statType.OVERTAKE_FRIEND_SCORE));
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void ShareAndInvitePostThroughFacebookAndCount()
	{
		Play p = WithBoard(string.Empty);
		string s = p.Run("press UIManager.FacebookConnect", "press UIManager.Play", "wait 4", "press PlayerController.Kill REGULAR_OBSTACLE", "wait 12", "press UIManager.FacebookShare", "press UIManager.InviteFriends");
		Assert.Contains("* Facebook: shared", s);
		Assert.Contains("* Facebook: request", s);
		Assert.Equal(1f, Stat(CollectableManager.statType.INVITE_FRIEND));
		Assert.True(Stat(CollectableManager.statType.SHARE_FB_TW) >= 1f);
	}
}

public class Issue15DebugToolTests
{
	[Fact]
	public void TestTrackInvincibilityAndMinigameSwitches()
	{
		Play p = new Play(Play.SaveWith("tutorial b False"));
		GameManager gm = GameManager.SharedInstance();
		gm.levelManager.testing = true;
		p.Run("press UIManager.Play", "wait 6");
		// The tracks laid in the run are the track under test.
		Assert.True(gm.levelManager.trackList.Count(t => t.name == "TestTrack") >= 2);
		Assert.Equal("TestTrack", gm.levelManager.trackList.Last().name);
		UIManager.instance.debugToggleInvincibility.isOn = true;
		p.Run("press UIManager.ToggleInvincibility", "press PlayerController.Kill REGULAR_OBSTACLE", "wait 2");
		Assert.Equal(GameManager.gameState.PLAYING, gm.currentGameState);
		string s = p.Run("press UIManager.ChangeMinigame02");
		Assert.Equal(GameManager.minigameType.MINIGAME02, gm.currentMinigameType);
		Assert.Equal(GameManager.minigameType.MINIGAME02, gm.minigameSequence[gm.currentMinigameSequenceIndex]);
		Assert.DoesNotContain("error:", s);
		// A minigame missing from the sequence is refused, without hanging.
		p.Run("press UIManager.ChangeMinigame03");
		Assert.Equal(GameManager.minigameType.MINIGAME02, gm.currentMinigameType);
		Assert.Contains(UnityEngine.Debug.lines, l => l.Contains("secuencia de minijuegos forzada"));
		p.Run("press UIManager.ChangeMinigame01");
		Assert.Equal(GameManager.minigameType.MINIGAME01, gm.currentMinigameType);
	}
}
