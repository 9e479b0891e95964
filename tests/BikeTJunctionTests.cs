using System.Linq;
using UnityEngine;
using Xunit;

// The bike's T junctions: they come while no boost lies on the course, the bike stands while it
// turns, and tilt steers with the player's own sensitivity after the turn.
public class BikeTJunctionTests
{
	static GameManager GM { get { return GameManager.SharedInstance(); } }

	/// <summary>The menu of a bike run, the same course for a seed.</summary>
	static Play Bike(int seed)
	{
		Random.Seed(seed);
		return new Play(Play.SaveWith("tutorial b False", "totalDiamonds i 9999", "totalCoins i 99999", "firstMinigameEver i 1", "currentMinigame i 1"));
	}

	/// <summary>Rides on, revived at each fall, until the condition holds (at most a minute).</summary>
	static bool Ride(Play p, System.Func<bool> until)
	{
		for (int i = 0; i < 600 && !until(); i++) {
			p.Run(UIManager.instance.currentUI == UIManager.UIGroup.dead ? "press UIManager.Revive" : "wait 0.1");
			Assert.Equal(BoostsOnCourse(), GM.boostsSpawned);
		}
		return until();
	}

	static int BoostsOnCourse()
	{
		return GM.levelManager.trackList.Sum(t => t.PowerupList.Count(b => b.currentPowerupType == Powerup.powerupType.BOOSTMG2 && !b.isPicked && b.gameObject.activeSelf));
	}

	[Fact]
	public void TJunctionsComeAgainOnceTheBoostsHaveLeftTheCourse()
	{
		// A boost lies on the opening tracks: no T junction while it is there, then they come.
		Play p = Bike(4);
		Assert.Equal(1, GM.boostsSpawned);
		p.Run("press UIManager.Play");
		Assert.True(Ride(p, () => GM.levelManager.trackList.Any(t => t.special == Track.trackSpecial.T)));
		Assert.Equal(0, GM.boostsSpawned);

		// A boost upgrade bought on the menu lays the course's powerups anew, and the count with them.
		p = Bike(4);
		p.Run("press UIManager.ShowShopWithAnimation true", "press UIManager.ShowShopPowerups true", "press ShopPowerup.BuyBoost", "press ShopPowerup.BuyBoost");
		Assert.Equal(2, GM.BoostLevel);
		Assert.Equal(BoostsOnCourse(), GM.boostsSpawned);
	}

	[Fact]
	public void TheBikeScoresNothingWhileItTurnsAtATAndTiltSteersAfterwards()
	{
		Play p = Bike(1);
		Minigame02Manager mg = GM.minigame02Manager;
		p.Run("press UIManager.Play");
		Assert.True(Ride(p, () => mg.allowedDirections.Count > 0));
		p.Run(mg.allowedDirections.Contains(PlayerController.turn.RIGHT) ? "swipe right" : "swipe left");
		Assert.True(Ride(p, () => mg.canRotate));
		float score = GM.singleScore;
		Assert.True(Ride(p, () => !mg.canRotate));
		// At most the last step ridden after the turn, not the 27 m of a turn.
		Assert.InRange(GM.singleScore, score, score + GM.CurGameSpeed * 0.15f);

		// The scene's sensitivity, 10, is the player's own.
		Assert.Equal(10f, Accelerometer.Instance.sensitivity);
		Vector3 at = mg.players[0].mTransform.localPosition;
		p.Run("wait 1", "tilt -0.5", "wait 0.5");
		Assert.True((mg.players[0].mTransform.localPosition - at).magnitude > 1f);
	}
}
