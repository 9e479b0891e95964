// The scene's world: the three minigames with their players and animator controllers, the
// camera, the boost coin path, the magnet, the gesture reader and the character prefabs that the
// game loads from its Resources folder.
using System;
using System.Collections.Generic;
using UnityEngine;
using PC = PlayerController;

internal static partial class Scene
{
	// Animation events per state, the clip method called at the state's end (a scene's animation
	// clips hold these): "STATE:length:Method,Method".
	static readonly string[] characterStates = {
		"IDLE:1", "WARMUP:1", "RUN:0.7", "JUMP:0.8:ActivateJumpAndCrouch", "CROUCH:1:ActivateJumpAndCrouch", "BOOST:1", "BOMB:1", "BOMB_END:0.5",
		"DEATH:1.5:CallRevive", "DEATH_AIR:1.5:CallRevive", "DEATH_HOLE:1.5:CallRevive", "DEATH_HAMACA:1.5:CallRevive", "DEATH_ON_CAMERA:1.5:CallRevive",
		"SWIM:1", "DIVE:1", "LOWER_JUMP:1:SetTideActive,DisableJumpIntoWater,EnableInputMG4", "JUMP_INTO_WATER:1:SetTideActive,DisableJumpIntoWater,EnableInputMG4",
		"TURN_LEFT:0.5:ActivateJumpMG2", "TURN_RIGHT:0.5:ActivateJumpMG2" };
	static readonly string[] cameraStates = { "IDLE:1", "INTRO:2:IntroFinish", "SWITCH_GO_BARCELONA:2:EnableInput", "SWITCH_GO_TOKYO:2:EnableInput", "SWITCH_BACK_BARCELONA:1", "SWITCH_BACK_TOKYO:1" };

	/// <summary>A character model as its prefab holds it: animator, controller and accessories.</summary>
	static GameObject Character(string name, Transform parent)
	{
		GameObject go = Make(name, parent);
		States(go, characterStates);
		Add<AnimatorController>(go);
		Parts(Add<CharacterAccessoriesReference>(go), go.transform);
		Add<MeshRenderer>(go);
		return go;
	}

	static PC Player(string name, Transform parent, PC.character ch, PC.lane lane)
	{
		GameObject go = Make(name, parent);
		go.tag = "Player";
		go.layer = PlayerLayer;
		CharacterController cc = Add<CharacterController>(go);
		cc.center = new Vector3(0, 1, 0);
		cc.height = 2;
		cc.radius = 0.5f;
		Add<Rigidbody>(go).isKinematic = true;
		Box(go, new Vector3(0, 1, 0), new Vector3(1, 2, 1), false);
		Add<AudioPlayer>(go);
		Parts(Add<ParticleEffects>(go), go.transform);
		Add<IntermittentEffect>(go);
		PC p = Add<PC>(go);
		p.currentCharacter = ch;
		p.currentLane = lane;
		p.shadow = Make("Shadow", go.transform).transform;
		p.shield = Make("Shield", go.transform, 0, 1, 0);
		Add<MeshRenderer>(p.shield);
		Add<IntermittentEffect>(p.shield);
		p.magnet = Make("MagnetBackpack", go.transform, 0, 1, 0);
		// The backpack blinks as the magnet runs out and is hidden when the blinking ends.
		IntermittentEffect blink = Add<IntermittentEffect>(p.magnet);
		blink.endingVisible = false;
		blink.MRenderers = new[] { Add<MeshRenderer>(p.magnet), Add<MeshRenderer>(Make("MagnetGlow", p.magnet.transform)) };
		GameObject cct = Make("CloseCallTrigger", go.transform, 0, 1, 2);
		Box(cct, Vector3.zero, new Vector3(3, 2, 2), true);
		Add<CloseCallTrigger>(cct);
		p.closeCallTrigger = cct.transform;
		// The jump and crouch stats' detectors, a player wide, on "Ignore Raycast" (2): a runner's
		// landing ray looks for a runner below and would take its own detector for one. Below: deep
		// enough to reach a hole's top (0.1) from the top of a jump (3.1). Above: over a standing
		// rider and over the obstacles (2 high) that a runner runs into.
		JumpCrouchObstacleDetector.triggerType[] kinds = { JumpCrouchObstacleDetector.triggerType.JUMP, JumpCrouchObstacleDetector.triggerType.CROUCH };
		for (int i = 0; i < 2; i++) {
			GameObject d = Make(kinds[i] + "Detector", go.transform, 0, i == 0 ? -1.75f : 2.5f, 0);
			d.layer = 2;
			Box(d, Vector3.zero, new Vector3(1, i == 0 ? 3.5f : 1, 1), true);
			Add<JumpCrouchObstacleDetector>(d).currentTriggerType = kinds[i];
		}
		p.cosmeticParent = Make("Model", go.transform).transform;
		return p;
	}

	static T Minigame<T>(string name, params Powerup.powerupType[] powerups) where T : MinigameManager
	{
		GameObject go = Make(name, null);
		T m = Add<T>(go);
		m.availablePowerups.AddRange(powerups);
		return m;
	}

	static void BuildPlayers()
	{
		Powerup.powerupType MAG = Powerup.powerupType.MAGNET, SH = Powerup.powerupType.SHIELD, X2 = Powerup.powerupType.COINSX2;
		// Run: three runners, left to right, each in the lane PlayerController.RevivePlayer puts it back in.
		Minigame01Manager mg1 = Minigame<Minigame01Manager>("Minigame01", MAG, SH, X2, Powerup.powerupType.BOOSTMG1);
		MG01AnimController a1 = Add<MG01AnimController>(mg1.gameObject);
		PC.character[] runners = { PC.character.PIERNAS, PC.character.ROSA, PC.character.SMART };
		PC.lane[] lanes = { PC.lane.LEFT, PC.lane.MIDDLE, PC.lane.RIGHT };
		for (int i = 0; i < 3; i++) {
			PC p = Player("Runner" + runners[i], mg1.transform, runners[i], lanes[i]);
			// A runner is PlayerHeight (1.5) tall, so the one on top of a tower stands on the one below.
			CharacterController rc = p.GetComponent<CharacterController>();
			rc.center = new Vector3(0, 0.75f, 0);
			rc.height = 1.5f;
			Box(p.gameObject, rc.center, new Vector3(1, 1.5f, 1), false);
			p.currentCosmeticPrefab = Character("Model" + runners[i], p.cosmeticParent);
			AnimatorController ac = p.currentCosmeticPrefab.GetComponent<AnimatorController>();
			if (i == 0) a1.piernasAnimator = ac; else if (i == 1) a1.rosaAnimator = ac; else a1.smartAnimator = ac;
			mg1.players.Add(p);
		}
		mg1.initialBoost = PowerupPrefab("InitialBoostMG1", Powerup.powerupType.BOOSTMG1, mg1.transform);

		// Bike: one rider with the accelerometer, carrying the three characters.
		Minigame02Manager mg2 = Minigame<Minigame02Manager>("Minigame02", MAG, SH, X2, Powerup.powerupType.BOOSTMG2);
		MG02AnimController a2 = Add<MG02AnimController>(mg2.gameObject);
		PC bike = Player("Bike", mg2.transform, PC.character.BICYCLE, PC.lane.MIDDLE);
		// A crouch halves the riders' collider and the close-call trigger; the bike itself moves low.
		CharacterController bc = bike.GetComponent<CharacterController>();
		bc.center = new Vector3(0, 0.5f, 0);
		bc.height = 1;
		mg2.crouchColliderCenter = bc.center;
		mg2.crouchColliderSize = new Vector3(1, 1, 1);
		mg2.closeCallTriggerYPos = 1;
		mg2.closeCallTriggerYSize = 2;
		mg2.closeCallTriggerYPosCrouch = 0.5f;
		mg2.closeCallTriggerYSizeCrouch = 1;
		Accelerometer acc = Add<Accelerometer>(bike.gameObject);
		acc.holder = bike.cosmeticParent;
		// Sideways units a second at full tilt, per options setting (Accelerometer.Update's comment gives 10).
		acc.sensitivityLow = 6;
		acc.sensitivityMid = 10;
		acc.sensitivityHigh = 14;
		bike.currentCosmeticPrefab = Character("ModelBike", bike.cosmeticParent);
		a2.biciAnimator = bike.currentCosmeticPrefab.GetComponent<AnimatorController>();
		bike.currentPassengerLegs = Character("PassengerPiernas", bike.cosmeticParent);
		bike.currentPassengerSmart = Character("PassengerSmart", bike.cosmeticParent);
		bike.currentPassengerPink = Character("PassengerRosa", bike.cosmeticParent);
		a2.piernasAnimator = bike.currentPassengerLegs.GetComponent<AnimatorController>();
		a2.smartAnimator = bike.currentPassengerSmart.GetComponent<AnimatorController>();
		a2.rosaAnimator = bike.currentPassengerPink.GetComponent<AnimatorController>();
		mg2.players.Add(bike);
		mg2.initialBoost = PowerupPrefab("InitialBoostMG2", Powerup.powerupType.BOOSTMG2, mg2.transform);

		// Swim: the diver, on the tide.
		Minigame04Manager mg4 = Minigame<Minigame04Manager>("Minigame04", MAG, SH, X2, Powerup.powerupType.BOOSTMG4);
		MG04AnimController a4 = Add<MG04AnimController>(mg4.gameObject);
		PC diver = Player("Diver", mg4.transform, PC.character.DIVESUIT, PC.lane.MIDDLE);
		Add<Tide>(diver.gameObject);
		mg4.buzoHolder = diver.cosmeticParent;
		diver.currentCosmeticPrefab = Character("ModelDiver", diver.cosmeticParent);
		a4.buzoAnimator = diver.currentCosmeticPrefab.GetComponent<AnimatorController>();
		mg4.players.Add(diver);
		mg4.initialBoost = PowerupPrefab("InitialBoostMG4", Powerup.powerupType.BOOSTMG4, mg4.transform);
		// The initial boosts stay hidden until a run uses one (GameManager shows it).
		foreach (MinigameManager m in new MinigameManager[] { mg1, mg2, mg4 }) {
			m.initialBoost.gameObject.SetActive(false);
		}

		// The boost coin path, the magnet and the gesture reader.
		GameObject cp = Make("CoinPath", null);
		CoinPath path = Add<CoinPath>(cp);
		path.pivot = Make("Pivot", cp.transform).transform;
		path.ends = new List<Transform> { Make("End", cp.transform).transform };
		GameObject mag = Make("Magnet", null);
		Box(mag, Vector3.zero, new Vector3(12, 4, 20), true);
		Add<Rigidbody>(mag).isKinematic = true;
		Add<Magnet>(mag);
		Add<IntermittentEffect>(mag);
		Add<MeshRenderer>(mag);
		Add<MeshRenderer>(Make("MagnetChild", mag.transform));
		// The comment at Swipe.TapFinish names 50 pixels as the swipe threshold.
		Add<Swipe>(Make("Swipe", null)).swipeThreshold = 50;
	}

	static void BuildCamera()
	{
		GameObject go = Make("Main Camera", null, 0, 5, -10);
		go.tag = "MainCamera";
		Add<Camera>(go);
		SmoothCamera sc = Add<SmoothCamera>(go);
		sc.camAnimator = States(go, cameraStates);
		sc.lookAtTarget = Make("LookAtTarget", null).transform;
		ParticleReference pr = Add<ParticleReference>(go);
		pr.confeti = Add<ParticleSystem>(Make("Confeti", go.transform, 0, 0, 5));
		GameObject court = Make("Courtain", go.transform);
		pr.courtain = States(court, "Open:1", "Close:1:CourtainClosed");
		Add<AnimatorController>(court);
		sc.particleRef = pr;
		sc.camValues = new List<CameraValues>();
		PC run = Find("RunnerROSA").GetComponent<PC>(), bike = Find("Bike").GetComponent<PC>(), diver = Find("Diver").GetComponent<PC>();
		foreach (SmoothCamera.mode m in Enum.GetValues(typeof(SmoothCamera.mode))) {
			string n = m.ToString();
			PC target = n.Contains("MG02") || n == "MINIGAME02" ? bike : n.Contains("04") || n.Contains("MG4") || n == "DIVE" ? diver : run;
			sc.camValues.Add(new CameraValues { mode = m, target = target, distance = 10, height = 5, FOV = 60 });
		}
	}
}
