/*
 * Drives whole plays through Play's commands: the boot into the main menu from a fresh or saved
 * state, the pause and save on losing focus and on quit, the menu drawer, the camera intro before
 * a run, the course built for each minigame, the record, the multiplied score at a minigame
 * switch, the fast-fingers feedback and the plane prop. Most tests seed UnityEngine.Random before
 * or during the run so the course comes out the same. They check the printed screen, the live
 * singletons and, through Saved, the save file the game wrote.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuAndRunTests
{
	/// <summary>
	/// Reads a key's stored value from the save folder. Lines are "key\ttype\tvalue", as
	/// Play.SaveWith writes them, so field 2 is the value: "maxScore\tf\t250" gives "250". Returns
	/// null when the key was never written.
	/// </summary>
	static string Saved(Play p, string key)
	{
		// The tab after the key keeps a longer key that begins with the same letters from
		// matching.
		string line = File.ReadAllLines(Path.Combine(p.save, "savegame.txt")).FirstOrDefault(l => l.StartsWith(key + "\t"));
		return line == null ? null : line.Split('\t')[2];
	}

	[Fact]
	public void BootOpensTheMenuNewOrFromAnEarlierPlay()
	{
		// No save folder: Play makes a new empty one, so the game starts with its defaults.
		Play p = new Play();
		GameManager g = GameManager.SharedInstance();
		Assert.Contains("screen: main", p.Run("show"));
		Assert.True(g.isTutorialActive && g.HasBarcelona && SettingsManager.instance.isMusicActive && SettingsManager.instance.isSFXActive);
		Assert.False(g.HasLondon || g.HasMidas || g.TotalCoins > 0 || g.TotalDiamonds > 0 || ShopManager.instance.BoostCount > 0);
		// Nothing run yet: no drawer, no video button.
		Assert.False(UIManager.instance.mainImageDrawer.gameObject.activeSelf || UIManager.instance.mainButtonVideoDiamonds.activeSelf);

		// Every stored type is used (b, i, f, s), and each value is checked below against the
		// state the game loaded from it.
		p = new Play(Play.SaveWith("tutorial b False", "totalDiamonds i 7", "magnetLevel i 2", "boostCount i 3", "hasPIERNAS_HIPPIE b True",
			"currentCosmeticLegs i 6", "hasLondon b True", "world i 1", "maxScore f 250", "music b False", "lang s de-DE"));
		// Read again after the second Play so the checks see the game it built.
		g = GameManager.SharedInstance();
		Assert.Equal(7, g.TotalDiamonds);
		Assert.Equal(2, g.MagnetLevel);
		Assert.Equal(3, ShopManager.instance.BoostCount);
		Assert.True(ShopManager.instance.tableCosmetics["PIERNAS_HIPPIE"].owned);
		Assert.Equal(ShopManager.cosmetic.HIPPIE, ShopManager.instance.currentCosmeticLegs);
		Assert.True(g.HasLondon);
		Assert.Equal(AmbientManager.world.London, AmbientManager.Instance.currentWorld);
		Assert.Equal(250f, g.MaxScore);
		Assert.False(SettingsManager.instance.isMusicActive);
		Assert.Equal("de-DE", I2.Loc.LocalizationManager.CurrentLanguage);
		Assert.DoesNotContain("error:", p.Run("show"));
	}

	[Fact]
	public void FocusOffPausesAndSavesQuitSaves()
	{
		Play p = new Play(Play.SaveWith("tutorial b False"));
		GameManager g = GameManager.SharedInstance();
		// Four seconds take the run past the intro, and losing focus then pauses it.
		string s = p.Run("press UIManager.Play", "wait 4", "focus off", "show");
		Assert.Contains("screen: pause", s);
		Assert.True(g.isPaused);
		Assert.Equal(0f, Time.timeScale);
		// The saved value uses the invariant culture, so the expected string is built the same
		// way.
		Assert.Equal(g.totalDistanceTraveled.ToString(System.Globalization.CultureInfo.InvariantCulture), Saved(p, "totalDistanceTraveled"));
		Assert.True(g.totalDistanceTraveled > 30f);
		// A purchase stages the inventory without writing it; the next save writes it.
		g.TotalCoins += 500;
		SettingsManager.SaveInventory("test");
		Assert.NotEqual(g.TotalCoins.ToString(), Saved(p, "totalCoins"));
		int coins = g.TotalCoins;
		// Quitting writes the staged inventory.
		p.Run("quit");
		Assert.Equal(coins.ToString(), Saved(p, "totalCoins"));

		// A new Play on the same folder loads what the quit saved.
		new Play(p.save);
		Assert.Equal(coins, GameManager.SharedInstance().TotalCoins);
		// s still holds the output of the pause step.
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void TheMenuDrawerAndItsCounts()
	{
		// Unlike the fresh boot above, this save has distance and coins, which the counts and the
		// drawer below depend on.
		Play p = new Play(Play.SaveWith("tutorial b False", "totalDistanceTraveled f 500", "totalCoins i 5000"));
		UIManager ui = UIManager.instance;
		string s = p.Run("show");
		Assert.Contains("mainTextVideoDiamonds: " + ShopManager.instance.GetDiamondsAmountVideo(), s);
		Assert.True(ShopManager.instance.GetBuyableItemCount() > 0);
		Assert.Contains("mainTextShopInventory: " + ShopManager.instance.GetBuyableItemCount(), s);
		// Closed, the drawer sits at -510 scaled by the canvas: at scale factor 1 it is -510.
		float closed = ui.mainImageDrawer.transform.position.y;
		Assert.Equal(-510 * ui.canvasUI.scaleFactor, closed);
		// Each press moves the drawer over half a second: open at y 0, then back to the closed
		// height.
		p.Run("press UIManager.OpenOrCloseDrawer", "wait 0.5");
		Assert.Equal(0f, ui.mainImageDrawer.transform.position.y);
		p.Run("press UIManager.OpenOrCloseDrawer", "wait 0.5");
		Assert.Equal(closed, ui.mainImageDrawer.transform.position.y);
		Assert.DoesNotContain("error:", p.Run("show"));
	}

	[Fact]
	public void PlayRunsTheCameraIntroThenAPlainRun()
	{
		Play p = new Play(Play.SaveWith("tutorial b False"));
		GameManager g = GameManager.SharedInstance();
		p.Run("press UIManager.Play");
		// The intro plays first; its end event starts the run.
		Assert.True(g.SmoothCamera.camAnimator.GetCurrentAnimatorStateInfo(0).IsName("INTRO"));
		Assert.NotEqual(GameManager.gameState.PLAYING, g.currentGameState);
		Assert.False(UIManager.instance.groupMain.activeSelf);
		Assert.True(UIManager.instance.groupInGame.activeSelf);
		// The intro's end event has fired by 4 seconds, and the tutorial is off after it.
		p.Run("wait 4");
		Assert.Equal(GameManager.gameState.PLAYING, g.currentGameState);
		Assert.False(g.isTutorialActive);
		Transform runner = g.minigame01Manager.players[0].transform;
		float z = runner.position.z, speed = g.CurGameSpeed;
		p.Run("wait 1");
		// In one second the runner should cover about one second of speed; at speed 10 it must
		// move between 9 and 12, which allows for the speed growing and for frame steps.
		Assert.InRange(runner.position.z - z, speed * 0.9f, speed * 1.2f);
		Assert.DoesNotContain("error:", p.Run("show"));
	}

	[Fact]
	public void TheCourseGrowsAheadForEachMinigame()
	{
		// Minigames 0, 1 and 3 are checked for obstacle, hole and water content in turn.
		foreach (int mg in new[] { 0, 1, 3 }) {
			// The same seed for each minigame so every course is laid the same way.
			UnityEngine.Random.Seed(8);
			Play p = new Play(Play.SaveWith("tutorial b False", "currentMinigame i " + mg));
			GameManager g = GameManager.SharedInstance();
			LevelManager l = g.levelManager;
			p.Run("press UIManager.Play");
			// The run always opens on a respawn track.
			Assert.Equal(Track.trackSpecial.RESPAWN, l.trackList[0].special);
			// A copy of the first tracks, to see below that the passed one is switched off.
			Track[] first = l.trackList.ToArray();
			string s = p.Run("wait 7", "show");
			// After 7 seconds the list is full, holds no track twice, and the first track has been
			// taken out.
			Assert.True(l.trackList.Count >= l.maxNumTracks);
			Assert.Equal(l.trackList.Count, l.trackList.Distinct().Count());
			Assert.False(first[0].gameObject.activeSelf);
			Track.trackContent want = mg == 0 ? Track.trackContent.OBSTACLE : mg == 1 ? Track.trackContent.HOLE : Track.trackContent.WATER;
			// Switch tracks are left out, since they lead into the next minigame.
			Assert.All(l.trackList.Where(t => t.special != Track.trackSpecial.SWITCH), t => Assert.Equal(want, t.content));
			Assert.True(l.trackList.Sum(t => t.GetComponentsInChildren<Coin>(false).Length) > 0);
			// Each unpicked powerup hangs two levels under a PowerupSpots object.
			Assert.All(l.trackList.SelectMany(t => t.PowerupList).Where(x => !x.isPicked), x => Assert.Equal("PowerupSpots", x.transform.parent.parent.name));
			// A player with no diamond is given one early.
			Assert.True(g.diamondRewarded);
			Assert.True(g.CurGameSpeed > g.initialGameSpeed);
			Assert.DoesNotContain("error:", s);
		}
	}

	[Fact]
	public void ARunAboveTheRecordBecomesTheRecord()
	{
		// A low record of 50, which a few seconds of running pass.
		Play p = new Play(Play.SaveWith("tutorial b False", "maxScore f 50"));
		GameManager g = GameManager.SharedInstance();
		UnityEngine.Random.Seed(8);
		string s = p.Run("press UIManager.Play", "wait 5", "show");
		// The score on screen is written with Util.FormatScore, as are the record texts below.
		Assert.Contains("inGameTextScore: " + Util.FormatScore(g.singleScore, true), s);
		Assert.Contains("New record!", s);
		// The run ends (no obstacle in the blank tracks: the runner is killed as one would).
		g.minigame01Manager.players[0].Kill(Obstacle.obstacleType.REGULAR_OBSTACLE);
		// Eight seconds take the death through to the results screen.
		s = p.Run("wait 8", "show");
		Assert.Contains("screen: endLevel", s);
		Assert.Equal(g.singleScore, g.MaxScore);
		Assert.Contains("endlevelTextRecord: Record: " + Util.FormatScore(g.singleScore, true), s);
		// The record is saved in the invariant culture's form.
		Assert.Equal(g.MaxScore.ToString(System.Globalization.CultureInfo.InvariantCulture), Saved(p, "maxScore"));
		Assert.DoesNotContain("error:", s);

		// A run below the record leaves it.
		p = new Play(Play.SaveWith("tutorial b False", "maxScore f 5000"));
		p.Run("press UIManager.Play", "wait 3");
		GameManager.SharedInstance().minigame01Manager.players[0].Kill(Obstacle.obstacleType.REGULAR_OBSTACLE);
		p.Run("wait 8");
		Assert.Equal(5000f, GameManager.SharedInstance().MaxScore);
		// A float of 5000 is written without a decimal part.
		Assert.Equal("5000", Saved(p, "maxScore"));
	}

	[Fact]
	public void AtASwitchTheStretchRunCountsTimesTheMultiplier()
	{
		// A sequence with the swim (no obstacles) after the run.
		UnityEngine.Random.Seed(2);
		// A stored multiplier of 2, printed as x2 during the run.
		Play p = new Play(Play.SaveWith("tutorial b False", "scoreMultiplier f 2"));
		GameManager g = GameManager.SharedInstance();
		// A short stretch before each switch.
		g.partialScoreLimitToChangeMinigame = 100;
		// The middle runner joins the left one, clear of the middle lane's obstacles.
		string s = p.Run("press UIManager.Play", "wait 3", "tap middle", "swipe left", "wait 21", "show");
		// By the end of the 21 seconds the run has switched to another minigame.
		Assert.NotEqual(GameManager.minigameType.MINIGAME01, g.currentMinigameType);
		Assert.Contains("inGameTextMultiplier: x2", s);
		Assert.Contains("inGameTextScore: " + Util.FormatScore(g.singleScore, true), s);
		// The score is the distance, plus the stretch before the switch once more.
		float stretch = g.totalDistanceTraveled - g.PartialScore;
		// One unit either way allows for the last frame. Example: distance 300 and partial score
		// 120 make a stretch of 180, so the score should be about 480.
		Assert.InRange(g.singleScore - g.totalDistanceTraveled, stretch - 1f, stretch + 1f);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void FeedbackShowsFastFingersAndHidesAfterTwoSeconds()
	{
		// All four spawn chances at 0, so no powerup appears.
		Play p = new Play(Play.SaveWith("tutorial b False", "boostProc f 0", "magnetProc f 0", "tempShieldProc f 0", "coinsx2PowerupProc f 0"));
		UnityEngine.Random.Seed(8);
		// Three swipes left before the six right swipes that follow.
		p.Run("press UIManager.Play", "wait 3", "swipe left", "swipe left", "swipe left");
		string s = null;
		// Six swipes right, 0.1 s apart, to earn the feedback text.
		for (int i = 0; i < 6; i++) {
			s = p.Run("swipe right", "wait 0.1", "show");
		}
		Assert.Contains("inGamePositiveFeedbackText: Fast fingers", s);
		// Two seconds later the text is gone.
		Assert.DoesNotContain("inGamePositiveFeedbackText", p.Run("wait 2", "show"));
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void APlaneFromARandomStartFliesOnTheWayItCame()
	{
		// Seeded as the runner nears the prop: seed 11 spawns it at waypoint 0 aiming at 1, seed 16 at 1 aiming
		// at 0 and then round to 2 (its track is passed first).
		foreach (var run in new[] { (11, "012"), (16, "10") }) {
			Play p = new Play(Play.SaveWith("tutorial b False"));
			string s = p.Run("press UIManager.Play");
			Plane plane = GameManager.SharedInstance().levelManager.trackList[0].plane;
			// The runners step out of the middle lane before the seed is set.
			s += p.Run("wait 2", "tap middle", "swipe left");
			Random.Seed(run.Item1);
			string passed = "";
			for (int k = 0; k < 40; k++) {
				s += p.Run("wait 0.1");
				for (int w = 0; w < 3; w++) {
					// A waypoint counts when the plane is within 1 unit of it, and it is not
					// counted twice in a row.
					if (plane.isActive && Vector3.Distance(plane.transform.position, plane.waypoints[w].transform.position) < 1f && !passed.EndsWith(w.ToString())) {
						passed += w;
					}
				}
			}
			// It flies on past its first waypoint instead of turning back, and never past the end.
			Assert.Equal(run.Item2, passed);
			Assert.DoesNotContain("error:", s);
		}
	}
}
