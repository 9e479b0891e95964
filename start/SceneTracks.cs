// The scene's pools: coin, diamond and powerup prefabs in the items pool, and blank placeholder
// tracks for every list the tracks pool and the level manager draw from.
using System.Collections.Generic;
using UnityEngine;
using GM = GameManager.minigameType;

internal static partial class Scene
{
	// Placeholder track length; a track's own length comes from its end (Track.Awake).
	const float TrackLength = 60f;
	static PoolManager tracksPool, itemsPool;
	static readonly GM[] minigames = { GM.MINIGAME01, GM.MINIGAME02, GM.MINIGAME04 };

	static Coin CoinPrefab(string name, Coin.coinType type)
	{
		GameObject go = Prefab(name);
		go.tag = "Coin";
		Box(go, new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1), true);
		Coin c = Add<Coin>(go);
		c.type = type;
		c.coinMesh = Add<MeshFilter>(go);
		c.coinRenderer = Add<MeshRenderer>(go);
		c.glow = Make(name + "Glow", go.transform).transform;
		return c;
	}

	static Powerup PowerupPrefab(string name, Powerup.powerupType type, Transform parent)
	{
		GameObject go = parent ? Make(name, parent, 0, 1, 0) : Prefab(name);
		// A minigame's head start vehicle waits hidden until LaunchInitialBoost shows it.
		go.SetActive(!parent);
		Box(go, Vector3.zero, new Vector3(1.5f, 2, 1.5f), true);
		Powerup p = Add<Powerup>(go);
		p.currentPowerupType = type;
		p.itemGlow = Add<ParticleSystem>(Make("ItemGlow", go.transform));
		p.smokeParticles = Add<ParticleSystem>(Make("Smoke", go.transform));
		p.changeMinigameParticles = Add<ParticleSystem>(Make("ChangeMinigame", go.transform));
		if (type == Powerup.powerupType.BOOSTMG2) {
			p.alaDeltaHolder = States(Make("AlaDeltaHolder", go.transform), "IDLE:1");
			GameObject wing = Make("AlaDelta", p.alaDeltaHolder.transform);
			p.alaDelta = Add<SkinnedMeshRenderer>(wing);
			States(wing, "IDLE:1");
		}
		if (type == Powerup.powerupType.BOOSTMG4) {
			GameObject holder = Make("RoflCopterHolder", go.transform);
			States(holder, "IDLE:1");
			p.roflCopter = States(Make("RoflCopter", holder.transform), "IDLE:1", "BOOST_LEFT:0.5", "BOOST_RIGHT:0.5");
		}
		return p;
	}

	static void BuildItems()
	{
		GameObject go = Make("PoolManagerItems", null);
		itemsPool = Add<PoolManager>(go);
		itemsPool.coinPrefab = CoinPrefab("Coin", Coin.coinType.COIN);
		itemsPool.diamondPrefab = CoinPrefab("Diamond", Coin.coinType.DIAMOND);
		itemsPool.magnetPrefab = PowerupPrefab("PowerupMagnet", Powerup.powerupType.MAGNET, null);
		itemsPool.boostMG1Prefab = PowerupPrefab("PowerupBoostMG1", Powerup.powerupType.BOOSTMG1, null);
		itemsPool.boostMG2Prefab = PowerupPrefab("PowerupBoostMG2", Powerup.powerupType.BOOSTMG2, null);
		itemsPool.boostMG4Prefab = PowerupPrefab("PowerupBoostMG4", Powerup.powerupType.BOOSTMG4, null);
		itemsPool.tempShieldPrefab = PowerupPrefab("PowerupShield", Powerup.powerupType.SHIELD, null);
		itemsPool.coinsx2Prefab = PowerupPrefab("PowerupCoinsx2", Powerup.powerupType.COINSX2, null);
		// GetPowerup spawns powerupInstances of each type when none is free, so it needs at least one.
		itemsPool.powerupInstances = 2;
		itemsPool.diamondInstances = 5;
	}

	/// <summary>A blank track: ground, end, coins, powerup and diamond spots.</summary>
	static Track MakeTrack(string name, Track.trackSpecial special, Track.trackDifficulty diff, Track.trackContent content, GM minigame, List<Track> list)
	{
		GameObject go = Make(name, tracksPool.transform);
		go.tag = "Track";
		go.layer = TrackLayer;
		Box(go, new Vector3(0, -0.5f, TrackLength / 2), new Vector3(30, 1, TrackLength), false);
		Track t = Add<Track>(go);
		t.special = special;
		t.difficulty = diff;
		t.content = content;
		t.minigame = minigame;
		t.trackLoops = Track.loops.L3;
		t.movingObstacles = new List<MovingObstacle>();
		if (special == Track.trackSpecial.T) {
			t.trackLoops = Track.loops.T;
			// A T's road comes in from 107 behind its pivot (LevelManager places it so) to the crossing.
			Box(go, new Vector3(0, -0.5f, -43.5f), new Vector3(30, 1, 127), false);
			// The branches leave from the crossing's line, where the turn pulls the bike to the pivot.
			t.ends.Add(Make("EndLeft", go.transform, -10, 0, 0).transform);
			t.ends.Add(Make("EndRight", go.transform, 10, 0, 0).transform);
			t.ends[0].localEulerAngles = new Vector3(0, -90, 0);
			t.ends[1].localEulerAngles = new Vector3(0, 90, 0);
			t.leftEnd = t.ends[0];
			t.rightEnd = t.ends[1];
			t.rotatingPivot = Make("RotatingPivot", go.transform).transform;
		}
		else {
			t.ends.Add(Make("End", go.transform, 0, 0, TrackLength).transform);
		}
		if (content != Track.trackContent.CANNON && special != Track.trackSpecial.SWITCH) {
			Transform coins = Make("Coins", go.transform).transform;
			for (int i = 0; i < 5; i++) {
				Coin c = (Coin)Object.Instantiate(itemsPool.coinPrefab);
				c.name = "Coin";
				c.transform.parent = coins;
				c.transform.localPosition = new Vector3(0, 1, 10 + i * 5);
			}
			t.hasPowerups = true;
			Make("Spot", Make("PowerupSpots", go.transform).transform, 0, 0, TrackLength / 2);
			t.hasDiamonds = true;
			Make("Spot", Make("DiamondSpots", go.transform).transform, 0, 1, TrackLength * 0.75f);
		}
		// On the straight run and bike tracks: an obstacle in the middle lane, close enough to the side
		// lanes for a close call, or a hole across the track.
		if ((content == Track.trackContent.OBSTACLE || content == Track.trackContent.HOLE) && special == Track.trackSpecial.STRAIGHT && diff != Track.trackDifficulty.TUTORIAL) {
			bool hole = content == Track.trackContent.HOLE;
			Transform obstacles = Make("Obstacles", go.transform).transform;
			ObstacleBox(obstacles, hole ? "Hole" : "Obstacle", TrackLength * 0.9f, new Vector3(0, hole ? -0.5f : 1, 0), hole ? new Vector3(30, 1.2f, 4) : new Vector3(3.5f, 2, 1), hole,
				hole ? Obstacle.obstacleType.HOLE : Obstacle.obstacleType.REGULAR_OBSTACLE, hole ? Obstacle.obstacleName.HOLE : Obstacle.obstacleName.PIEDRA);
			// On the bike's hard tracks, halfway: a banner across the road, from 1.4 up, over the
			// crouching rider (1 high, Minigame02Manager's crouch collider) and into the standing one (2).
			if (hole && diff == Track.trackDifficulty.HARD) {
				ObstacleBox(obstacles, "Banner", TrackLength / 2, new Vector3(0, 2.2f, 0), new Vector3(30, 1.6f, 1), false, Obstacle.obstacleType.CROUCH_OBSTACLE, Obstacle.obstacleName.PANCARTA);
			}
		}
		go.SetActive(false);
		if (list != null) {
			list.Add(t);
		}
		return t;
	}

	static void ObstacleBox(Transform parent, string name, float z, Vector3 center, Vector3 size, bool trigger, Obstacle.obstacleType type, Obstacle.obstacleName obsName)
	{
		GameObject ob = Make(name, parent, 0, 0, z);
		ob.tag = "Obstacle";
		ob.layer = ObstacleLayer;
		Box(ob, center, size, trigger);
		Obstacle o = Add<Obstacle>(ob);
		o.type = type;
		o.obsName = obsName;
	}

	/// <summary>
	/// A flying prop on a track: a trigger across it, the Plane as the trigger's first child and its
	/// waypoints beside it (Plane moves between their local positions); it flies its path once from a
	/// random start when a runner passes, and comes back after a while.
	/// </summary>
	static void PlaneProp(Track t)
	{
		GameObject trig = Make("PlaneTrigger", t.transform, 0, 1, 20);
		Box(trig, Vector3.zero, new Vector3(30, 6, 1), true);
		Plane plane = t.plane = Add<Plane>(Make("Plane", trig.transform, 0, 10, 0));
		plane.currentStart = Plane.start.RANDOM;
		plane.currentRepeatType = Plane.repeatType.ONCE;
		plane.currentSpawnMethod = Plane.spawnMethod.TIME;
		plane.restart = true;
		plane.restartTimeRange = new Vector2(5, 10);
		plane.waypoints = new PlaneWaypoint[3];
		for (int i = 0; i < 3; i++) {
			plane.waypoints[i] = Add<PlaneWaypoint>(Make("Waypoint" + i, trig.transform, -8 + i * 8, 10, 0));
		}
		plane.materialBannerChanger = Add<MaterialBannerChanger>(Make("Banner", plane.transform));
		plane.materialBannerChanger.bannerRenderer = Add<MeshRenderer>(plane.materialBannerChanger.gameObject);
		Add<PlaneTrigger>(trig);
	}

	static GameObject Deco(string name, List<GameObject> list)
	{
		GameObject go = Make(name, tracksPool.transform);
		Add<Decoration>(go);
		go.SetActive(false);
		list.Add(go);
		return go;
	}

	static void BuildTracks()
	{
		GameObject go = Make("PoolManager", null);
		// Tagged so that its Spawn leaves coins and powerups to the items pool.
		go.tag = "PoolManager";
		tracksPool = Add<PoolManager>(go);
		tracksPool.trackHolder = go.transform;
		PoolManager p = tracksPool;
		Track.trackSpecial S = Track.trackSpecial.STRAIGHT;
		Track.trackDifficulty E = Track.trackDifficulty.EASY, H = Track.trackDifficulty.HARD, TU = Track.trackDifficulty.TUTORIAL;
		// Enough of each for the level's five tracks and a T junction's second branch, so the pool
		// never hands out a track still in use.
		for (int i = 0; i < 7; i++) {
			MakeTrack("ObstacleEasy" + i, S, E, Track.trackContent.OBSTACLE, GM.MINIGAME01, p.easyObstacleTracks);
			MakeTrack("ObstacleHard" + i, S, H, Track.trackContent.OBSTACLE, GM.MINIGAME01, p.hardObstacleTracks);
			MakeTrack("HoleEasy" + i, S, E, Track.trackContent.HOLE, GM.MINIGAME02, p.easyHoleTracks);
			MakeTrack("HoleHard" + i, S, H, Track.trackContent.HOLE, GM.MINIGAME02, p.hardHoleTracks);
			MakeTrack("WaterEasy" + i, S, E, Track.trackContent.WATER, GM.MINIGAME04, p.easyWaterTracks);
			MakeTrack("WaterHard" + i, S, H, Track.trackContent.WATER, GM.MINIGAME04, p.hardWaterTracks);
		}
		for (int i = 0; i < 3; i++) {
			PlaneProp(MakeTrack("Respawn01_" + i, Track.trackSpecial.RESPAWN, E, Track.trackContent.PLAIN, GM.MINIGAME01, p.respawnTracks01));
			MakeTrack("Respawn02_" + i, Track.trackSpecial.RESPAWN, E, Track.trackContent.PLAIN, GM.MINIGAME02, p.respawnTracks02);
			MakeTrack("Respawn04_" + i, Track.trackSpecial.RESPAWN, E, Track.trackContent.PLAIN, GM.MINIGAME04, p.respawnTracks04);
			MakeTrack("Empty04_" + i, Track.trackSpecial.RESPAWN, E, Track.trackContent.PLAIN, GM.MINIGAME04, p.emptyTracks04);
		}
		for (int i = 0; i < 2; i++) {
			MakeTrack("T" + i, Track.trackSpecial.T, E, Track.trackContent.HOLE, GM.MINIGAME02, p.TTracks);
			MakeTrack("TrampolineDock" + i, S, E, Track.trackContent.PLAIN, GM.MINIGAME04, p.trampolineDockTracks);
			MakeTrack("TrampolineBoat" + i, S, E, Track.trackContent.PLAIN, GM.MINIGAME04, p.trampolineBoatTracks);
		}
		p.tutorialRespawnM01 = MakeTrack("TutorialRespawn01", Track.trackSpecial.RESPAWN, TU, Track.trackContent.PLAIN, GM.MINIGAME01, null);
		p.tutorialRespawnM02 = MakeTrack("TutorialRespawn02", Track.trackSpecial.RESPAWN, TU, Track.trackContent.PLAIN, GM.MINIGAME02, null);
		p.tutorialRespawnM04 = MakeTrack("TutorialRespawn04", Track.trackSpecial.RESPAWN, TU, Track.trackContent.PLAIN, GM.MINIGAME04, null);
		p.cannonTrackM01 = MakeTrack("Cannon01", S, E, Track.trackContent.CANNON, GM.MINIGAME01, null);
		p.cannonTrackM02 = MakeTrack("Cannon02", S, E, Track.trackContent.CANNON, GM.MINIGAME02, null);
		p.cannonTrackM04 = MakeTrack("Cannon04", S, E, Track.trackContent.CANNON, GM.MINIGAME04, null);
		// A switch track for every ordered pair of minigames, with the triggers a switch holds.
		foreach (GM from in minigames) {
			foreach (GM to in minigames) {
				if (from == to) {
					continue;
				}
				for (int i = 0; i < 2; i++) {
					SwitchTriggers(MakeTrack("Switch" + (int)from + (int)to + "_" + i, Track.trackSpecial.SWITCH, E, Track.trackContent.PLAIN, from, p.switchTracks), from, to);
				}
			}
		}
		// After the plain switches: a run takes the first free switch of its pair, so a plain one;
		// the tutorial takes its own by name.
		BuildTutorialTracks();
		// Scenery: a few blank pieces for each minigame's track loop lengths and warmups.
		for (int i = 0; i < 6; i++) {
			Deco("DecoMG1_" + i, p.decorationMG1_3);
			Deco("DecoMG2_" + i, p.decorationMG2_3);
			Deco("DecoMG4_" + i, p.decorationMG4_3);
		}
		for (int i = 0; i < 2; i++) {
			Deco("DecoMG2_T" + i, p.decorationMG2_T);
		}
		Deco("WarmupMG1", p.warmupDecorationMG1);
		Deco("WarmupMG2", p.warmupDecorationMG2);
		Deco("WarmupMG4", p.warmupDecorationMG4);
		// The track a developer tries with LevelManager.testing, and the pool's copies of it: one for
		// each place on the course, as every track laid is one.
		for (int i = 0; i < Find("LevelManager").GetComponent<LevelManager>().maxNumTracks; i++) {
			Add<TestTrack>(Find("LevelManager")).track = MakeTrack("TestTrack", S, E, Track.trackContent.OBSTACLE, GM.MINIGAME01, p.easyObstacleTracks);
		}
	}
}
