using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Steering in run, bike and swim, and the switch between them mid-run.</summary>
public class SteeringTests
{
	static GameManager G { get { return GameManager.SharedInstance(); } }

	static float Mission(CollectableManager.statType type)
	{
		return G.collectableManager.activeMissionList.First(m => m.statType == type).curValue;
	}

	[Fact]
	public void RunnersChangeLaneStackIntoTowersAndJump()
	{
		Random.Seed(1);
		// Missions 5 and 12 count lane changes and jumps out of the water (not a runner's).
		Play p = new Play(Play.SaveWith("tutorial b False", "activeMissionIDs s 5$12$"));
		p.Run("press UIManager.Play", "wait 3");
		var run = G.minigame01Manager.players;
		// Left runner onto the middle one: a tower of two.
		string s = p.Run("tap left", "swipe right", "wait 1");
		Assert.Equal(PlayerController.lane.MIDDLE, run[0].currentLane);
		Assert.Equal(1.5f, run[0].mTransform.localPosition.y, 1);
		Assert.False(run[1].isHeadOfPile);
		Assert.Equal(SmoothCamera.mode.PILE_OF_2, G.SmoothCamera.currentMode);
		// Right runner on top: a tower of three.
		s += p.Run("tap right", "swipe left", "wait 1");
		Assert.Equal(3f, run[2].mTransform.localPosition.y, 1);
		Assert.Equal(SmoothCamera.mode.PILE_OF_3, G.SmoothCamera.currentMode);
		// The top of the tower jumps.
		s += p.Run("tap middle", "swipe up");
		Assert.True(run[2].mTransform.localPosition.y > 3.5f);
		Assert.True(2 == Mission(CollectableManager.statType.LANE_CHANGES), s + string.Join(",", G.collectableManager.activeMissionList.Select(m => m.ID + ":" + m.curValue)));
		Assert.Equal(0, Mission(CollectableManager.statType.JUMPS));
		Assert.DoesNotContain("error:", s);
	}

	/// <summary>Rides on, jumping the holes just ahead, until the T junction's window opens.</summary>
	static string RideToTheT(Play p, PlayerController bike)
	{
		string s = "";
		for (int i = 0; i < 300 && G.minigame02Manager.allowedDirections.Count == 0; i++) {
			float z = bike.mTransform.position.z;
			bool hole = G.levelManager.trackList.SelectMany(t => t.GetComponentsInChildren<Obstacle>(false)).Any(o => o.transform.position.z - z > 4 && o.transform.position.z - z < 12);
			s += p.Run(hole && !bike.isJumping ? "swipe up" : "wait 0.1");
		}
		return s;
	}

	[Fact]
	public void BikeTiltsJumpsCrouchesAndTurnsAtATJunction()
	{
		Random.Seed(1);
		Play p = new Play(Play.SaveWith("tutorial b False", "firstMinigameEver i 1", "currentMinigame i 1"));
		p.Run("press UIManager.Play", "wait 3");
		PlayerController bike = G.minigame02Manager.players[0];
		string s = p.Run("tilt 0.5", "wait 1");
		Assert.Equal(G.scenaryLimits.y, bike.mTransform.localPosition.x, 2);
		s += p.Run("tilt -0.5", "wait 2", "tilt 0");
		Assert.Equal(G.scenaryLimits.x, bike.mTransform.localPosition.x, 2);
		// The jump clears the first hole.
		s += p.Run("wait 0.5", "swipe up");
		Assert.True(bike.mTransform.localPosition.y > 1f);
		s += p.Run("wait 1.5", "swipe down");
		Assert.True(bike.isCrouching);
		// At the T junction's window a swipe left turns the bike 90 degrees to the left.
		s += RideToTheT(p, bike);
		s += p.Run("swipe left", "wait 5");
		Assert.Equal(270f, bike.mTransform.eulerAngles.y, 1);
		Assert.True(bike.isAlive);
		Assert.True(bike.mTransform.position.x < -20f);
		// It rides along the branch's centre line.
		Assert.Contains(G.levelManager.trackList, t => Mathf.Abs(t.transform.eulerAngles.y - 270f) < 1f && Mathf.Abs(t.transform.position.z - G.minigame02Manager.mTransform.position.z) < 0.1f);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void BikeWithoutASwipeRunsOffTheTJunction()
	{
		Random.Seed(1);
		Play p = new Play(Play.SaveWith("tutorial b False", "firstMinigameEver i 1", "currentMinigame i 1"));
		p.Run("press UIManager.Play", "wait 3");
		PlayerController bike = G.minigame02Manager.players[0];
		RideToTheT(p, bike);
		Assert.True(bike.isAlive);
		p.Run("wait 5");
		Assert.Equal(0f, bike.mTransform.eulerAngles.y, 1);
		Assert.False(bike.isAlive);
	}

	[Fact]
	public void SwimmerChangesLaneJumpsAndDives()
	{
		Random.Seed(1);
		// Missions 4, 5 and 12 count dives, lane changes and jumps.
		Play p = new Play(Play.SaveWith("tutorial b False", "firstMinigameEver i 3", "currentMinigame i 3", "activeMissionIDs s 4$5$12$"));
		p.Run("press UIManager.Play", "wait 3");
		PlayerController diver = G.minigame04Manager.players[0];
		string s = p.Run("swipe left", "wait 1");
		Assert.Equal(G.MG4LanesX.x, diver.mTransform.localPosition.x, 2);
		s += p.Run("swipe right", "wait 0.5", "swipe right", "wait 1");
		Assert.Equal(PlayerController.lane.RIGHT, diver.currentLane);
		Assert.Equal(G.MG4LanesX.z, diver.mTransform.localPosition.x, 2);
		s += p.Run("swipe up");
		Assert.True(diver.mTransform.localPosition.y > 1f);
		s += p.Run("wait 2", "swipe down");
		Assert.True(diver.isCrouching);
		Assert.True(diver.mTransform.localPosition.y < -1f);
		Assert.Equal(SmoothCamera.mode.DIVE, G.SmoothCamera.currentMode);
		Assert.Equal(3, Mission(CollectableManager.statType.LANE_CHANGES));
		Assert.Equal(1, Mission(CollectableManager.statType.JUMPS));
		Assert.Equal(1, Mission(CollectableManager.statType.DIVINGS));
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void ASwitchTrackChangesToTheNextMinigame()
	{
		Random.Seed(2);
		Play p = new Play(Play.SaveWith("tutorial b False"));
		// The middle runner steps onto the left one, out of the obstacles' lane.
		p.Run("press UIManager.Play", "wait 2", "swipe left");
		GameManager.minigameType next = G.minigameSequence[1];
		string s = "";
		bool flyOver = false;
		for (int i = 0; i < 700 && G.currentMinigameType == GameManager.minigameType.MINIGAME01; i++) {
			s += p.Run("wait 0.1");
			flyOver |= G.controlBlocked && G.SmoothCamera.camAnimator.GetCurrentAnimatorStateInfo(0).IsName("SWITCH_GO_BARCELONA");
		}
		Assert.True(flyOver);
		Assert.Equal(next, G.currentMinigameType);
		// A plain run takes a plain switch, not one of the tutorial's.
		Assert.Contains(G.levelManager.trackList, t => t.special == Track.trackSpecial.SWITCH && t.GetComponentsInChildren<TutorialTrigger>(true).Length == 0);
		Assert.Same(G.currentMinigameManager, next == GameManager.minigameType.MINIGAME02 ? (MinigameManager)G.minigame02Manager : G.minigame04Manager);
		Assert.False(G.minigame01Manager.gameObject.activeSelf);
		Assert.True(G.currentMinigameManager.players[0].mTransform.position.z > G.partialScoreLimitToChangeMinigame);
		Assert.True(UIManager.instance.inGameSwitchMultiplier.activeSelf);
		Assert.True(G.controlBlocked);
		// The fly-over's EnableInput event gives the controls back; the popup ends.
		s += p.Run("wait 2.5");
		Assert.False(G.controlBlocked);
		Assert.False(UIManager.instance.isMultiplierShowing);
		Assert.True(G.currentMinigameManager.players[0].isAlive);
		Assert.False(G.IsBoostActive);
		Assert.Equal(next, G.levelManager.trackList.Last().minigame);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void TheSwitchAfterATurnGoesOnAlongTheTurnedCourse()
	{
		Random.Seed(3);
		Play p = new Play(Play.SaveWith("tutorial b False", "firstMinigameEver i 1", "currentMinigame i 1"));
		p.Run("press UIManager.Play", "wait 3");
		PlayerController bike = G.minigame02Manager.players[0];
		// The bike turns left at each T, crouches below each banner and jumps each hole ahead, until the switch to swimming.
		string s = "";
		for (int i = 0; i < 900 && G.currentMinigameType == GameManager.minigameType.MINIGAME02; i++) {
			Vector3 at = bike.mTransform.position, ahead = bike.mTransform.forward;
			Obstacle[] obstacles = G.levelManager.trackList.SelectMany(t => t.GetComponentsInChildren<Obstacle>(false)).ToArray();
			bool hole = obstacles.Any(o => o.type != Obstacle.obstacleType.CROUCH_OBSTACLE && Vector3.Dot(o.transform.position - at, ahead) is > 4 and < 12);
			bool banner = obstacles.Any(o => o.type == Obstacle.obstacleType.CROUCH_OBSTACLE && Vector3.Dot(o.transform.position - at, ahead) is > 0 and < 8);
			bool turn = G.minigame02Manager.allowedDirections.Count > 0 && bike.currentTurnDirection == PlayerController.turn.NONE;
			s += p.Run(turn ? "swipe left" : banner && !bike.isCrouching ? "swipe down" : hole && !bike.isJumping ? "swipe up" : "wait 0.1");
		}
		Assert.Equal(GameManager.minigameType.MINIGAME04, G.currentMinigameType);
		Assert.Equal(180f, bike.mTransform.eulerAngles.y, 1);
		// The swimmer goes on along z, as swimming does, on the course that was turned back to it.
		s += p.Run("wait 5");
		Vector3 diver = G.minigame04Manager.players[0].mTransform.position;
		Assert.Contains(G.levelManager.trackList, t => Mathf.Abs(t.transform.position.x - diver.x) < 15 && t.transform.position.z <= diver.z && diver.z < t.transform.position.z + 60);
		Assert.True(G.minigame04Manager.players[0].isAlive);
		Assert.DoesNotContain("error:", s);
	}
}
