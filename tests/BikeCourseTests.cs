using System.Linq;
using UnityEngine;
using Xunit;

// The bike's course: a Restart while the switch is queued beside a T, and the banners to pass below.
public class BikeCourseTests
{
	static GameManager GM { get { return GameManager.SharedInstance(); } }

	/// <summary>The menu of a bike run with the worlds open, the same course for a seed.</summary>
	static Play Bike(int seed, params string[] save)
	{
		Random.Seed(seed);
		return new Play(Play.SaveWith(new[] { "tutorial b False", "firstMinigameEver i 1", "currentMinigame i 1", "hasLondon b True", "hasTokyo b True", "hasMoscow b True" }.Concat(save).ToArray()));
	}

	/// <summary>Rides on (at most two minutes) until the condition holds.</summary>
	static string Ride(Play p, System.Func<bool> until)
	{
		string s = "";
		for (int i = 0; i < 1200 && !until(); i++) {
			s += p.Run("wait 0.1");
		}
		Assert.True(until());
		return s;
	}

	static Obstacle Ahead(PlayerController bike, string name)
	{
		return Object.FindAll<Obstacle>().Where(o => o.name == name && o.gameObject.activeInHierarchy && o.transform.position.z > bike.transform.position.z).OrderBy(o => o.transform.position.z).FirstOrDefault();
	}

	static bool Within(PlayerController bike, Obstacle o, float m)
	{
		return o != null && o.transform.position.z - bike.transform.position.z < m;
	}

	[Fact]
	public void ARestartWhileTheSwitchIsQueuedBesideATLeavesTheNextRunWhole()
	{
		// Seed 1: at the 1,000 m switch a T splits the course; a Restart queues no second switch.
		Play p = Bike(1);
		GM.ForcedInvincibility = true;
		string s = p.Run("press UIManager.Play") + Ride(p, () => GM.levelManager.twoSwitch);
		s += p.Run("key Escape", "press UIManager.Restart", "wait 30");
		Assert.False(GM.levelManager.twoSwitch);
		Assert.DoesNotContain("error:", s);
		// Seed 4: the second switch is turned down; it goes back to the pool, and the next run stays on the bike.
		p = Bike(4);
		GM.ForcedInvincibility = true;
		s = p.Run("press UIManager.Play") + Ride(p, () => GM.levelManager.twoSwitch) + Ride(p, () => !GM.levelManager.twoSwitch);
		s += p.Run("wait 3", "key Escape", "press UIManager.Restart");
		Assert.DoesNotContain(Object.FindAll<Track>(), t => t.gameObject.activeSelf && !GM.levelManager.trackList.Contains(t));
		s += p.Run("wait 10");
		Assert.Equal(GameManager.minigameType.MINIGAME02, GM.currentMinigameType);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void ACrouchingBikePassesBelowTheBannerAndAStandingOneHitsIt()
	{
		foreach (bool crouch in new[] { true, false }) {
			Play p = Bike(2, "activeMissionIDs s 10$6$12$");
			PlayerController bike = GM.minigame02Manager.players[0];
			p.Run("press UIManager.Play");
			float banner = 0;
			for (int i = 0; i < 600 && bike.isAlive && (banner == 0 || bike.transform.position.z < banner + 2); i++) {
				Obstacle b = Ahead(bike, "Banner");
				banner = banner == 0 && Within(bike, b, 8) ? b.transform.position.z : banner;
				p.Run(crouch && Within(bike, b, 8) && !bike.isCrouching ? "swipe down" : Within(bike, Ahead(bike, "Hole"), 12) && !bike.isJumping ? "swipe up" : "wait 0.1");
			}
			Assert.Equal(crouch ? null : "Banner", bike.isAlive ? null : GM.deathObstacle.name);
			Assert.Equal(crouch ? 1f : 0f, GM.collectableManager.activeMissionList.Single(m => m.statType == CollectableManager.statType.OBSTACLES_PASSED_BELOW).curValue);
		}
	}
}
