// The scene's tutorial: the tracks of the first run, each with the trigger that asks for its
// step (TutorialTrigger), and the switch tracks between its minigames.
using System.Collections.Generic;
using UnityEngine;
using GM = GameManager.minigameType;
using PC = PlayerController;

internal static partial class Scene
{
	static Track SwitchTrack(string name, GM from, GM to, List<Track> list)
	{
		// The pool finds a switch track by name among its switch tracks.
		Track t = MakeTrack(name, Track.trackSpecial.SWITCH, Track.trackDifficulty.EASY, Track.trackContent.PLAIN, from, list);
		tracksPool.switchTracks.Add(t);
		SwitchTriggers(t, from, to);
		return t;
	}

	/// <summary>The triggers a switch track holds, from one minigame to the next.</summary>
	static void SwitchTriggers(Track t, GM from, GM to)
	{
		t.switchFrom = from;
		t.switchTo = to;
		MinigameSwitch.type[] kinds = { MinigameSwitch.type.BLOCK_CONTROL, MinigameSwitch.type.CAMERA_TRIGGER, MinigameSwitch.type.SOUND_TRIGGER, MinigameSwitch.type.MULTIPLIER_TRIGGER, MinigameSwitch.type.MINIGAME_CHANGER };
		for (int k = 0; k < kinds.Length; k++) {
			GameObject trig = Make(kinds[k].ToString(), t.transform, 0, 1, 10 + k * 10);
			Box(trig, Vector3.zero, new Vector3(30, 6, 1), true);
			Add<MinigameSwitch>(trig).currentType = kinds[k];
			if (kinds[k] == MinigameSwitch.type.MINIGAME_CHANGER) {
				t.minigameSwitchTrigger = trig.transform;
			}
		}
	}

	/// <summary>A tutorial step: the trigger near the start of a tutorial track that asks for its action.</summary>
	static TutorialTrigger Step(Track t, TutorialManager.phase phase, TutorialManager.action action, TutorialManager.UITutorialMethods method, params TutorialManager.character[] involved)
	{
		// No powerup interrupts a step.
		t.canContainPowerups = false;
		GameObject go = Make("TutorialTrigger", t.transform, 0, 1, 40);
		// Tall enough for a player still coming down from a switch.
		Box(go, Vector3.zero, new Vector3(30, 30, 1), true);
		TutorialTrigger trig = Add<TutorialTrigger>(go);
		trig.phase = phase;
		trig.action = action;
		trig.method = method;
		trig.involvedCharacters.AddRange(involved);
		// A step that waits for an action slows the game to a stop until it is done.
		trig.speedReduction = action == TutorialManager.action.NONE || action == TutorialManager.action.MOVE_ACCELEROMETER ? -1 : 30;
		return trig;
	}

	/// <summary>The tutorial, in the order SortTutorialTracks plays it: each minigame's steps, then its switch.</summary>
	static void BuildTutorialTracks()
	{
		PoolManager p = tracksPool;
		Track.trackSpecial S = Track.trackSpecial.STRAIGHT;
		Track.trackDifficulty TU = Track.trackDifficulty.TUTORIAL;
		TutorialManager.UITutorialMethods ARROW = TutorialManager.UITutorialMethods.ShowTutorialArrow, FREE = TutorialManager.UITutorialMethods.FreeRide;
		TutorialManager.character RUNNER = TutorialManager.character.MG1_ROSA, BIKE = TutorialManager.character.MG2_BICI, DIVER = TutorialManager.character.MG4_BUZO;
		// Run: the middle runner moves left, then free ride.
		TutorialTrigger lane = Step(MakeTrack("Tutorial01_Lane", S, TU, Track.trackContent.OBSTACLE, GM.MINIGAME01, p.tutorialTracksM01), TutorialManager.phase.MG1_CHANGE_LANE, TutorialManager.action.CHANGE_LANE_LEFT, ARROW, RUNNER);
		lane.lane = PC.lane.MIDDLE;
		lane.left = true;
		Step(MakeTrack("Tutorial01_Free", S, TU, Track.trackContent.OBSTACLE, GM.MINIGAME01, p.tutorialTracksM01), TutorialManager.phase.MG1_FREE_RIDE, TutorialManager.action.NONE, FREE);
		Step(SwitchTrack("Tutorial01_Switch", GM.MINIGAME01, GM.MINIGAME02, p.tutorialTracksM01), TutorialManager.phase.SWITCH12, TutorialManager.action.NONE, TutorialManager.UITutorialMethods.None);
		// Bike: tilt, turn, jump, crouch, free ride.
		Step(MakeTrack("Tutorial02_Tilt", S, TU, Track.trackContent.HOLE, GM.MINIGAME02, p.tutorialTracksM02), TutorialManager.phase.MG2_ACCELEROMETER, TutorialManager.action.MOVE_ACCELEROMETER, TutorialManager.UITutorialMethods.ShowTutorialAccelerometerBig);
		// The turn: an L to the left, its trigger 60 before the crossing, inside the turn window.
		Track turn = MakeTrack("Tutorial02_T", Track.trackSpecial.T, TU, Track.trackContent.HOLE, GM.MINIGAME02, p.tutorialTracksM02);
		turn.isL = true;
		turn.LDir = Track.Ldirection.LEFT;
		Step(turn, TutorialManager.phase.MG2_T_TRACKS, TutorialManager.action.TURN_AT_A_T, TutorialManager.UITutorialMethods.ShowTutorialTurnLeft, BIKE).transform.localPosition = new Vector3(0, 1, -60);
		Step(MakeTrack("Tutorial02_Jump", S, TU, Track.trackContent.HOLE, GM.MINIGAME02, p.tutorialTracksM02), TutorialManager.phase.MG2_JUMPING, TutorialManager.action.JUMP, TutorialManager.UITutorialMethods.ShowTutorialJump, BIKE);
		Step(MakeTrack("Tutorial02_Crouch", S, TU, Track.trackContent.HOLE, GM.MINIGAME02, p.tutorialTracksM02), TutorialManager.phase.MG2_CROUCHING, TutorialManager.action.CROUCH, TutorialManager.UITutorialMethods.ShowTutorialCrouch, BIKE);
		Step(MakeTrack("Tutorial02_Free", S, TU, Track.trackContent.HOLE, GM.MINIGAME02, p.tutorialTracksM02), TutorialManager.phase.MG2_FREE_RIDE, TutorialManager.action.NONE, FREE);
		Step(SwitchTrack("Tutorial02_Switch", GM.MINIGAME02, GM.MINIGAME04, p.tutorialTracksM02), TutorialManager.phase.SWITCH24, TutorialManager.action.NONE, TutorialManager.UITutorialMethods.None);
		// Swim: lane, jump, dive, free ride; its switch back to the run ends the tutorial.
		lane = Step(MakeTrack("Tutorial04_Lane", S, TU, Track.trackContent.WATER, GM.MINIGAME04, p.tutorialTracksM04), TutorialManager.phase.MG4_CHANGE_LANE, TutorialManager.action.CHANGE_LANE_LEFT, ARROW, DIVER);
		lane.lane = PC.lane.MIDDLE;
		lane.left = true;
		Step(MakeTrack("Tutorial04_Jump", S, TU, Track.trackContent.WATER, GM.MINIGAME04, p.tutorialTracksM04), TutorialManager.phase.MG4_JUMPING, TutorialManager.action.JUMP, TutorialManager.UITutorialMethods.ShowTutorialJump, DIVER);
		Step(MakeTrack("Tutorial04_Dive", S, TU, Track.trackContent.WATER, GM.MINIGAME04, p.tutorialTracksM04), TutorialManager.phase.MG4_DIVING, TutorialManager.action.DIVE, TutorialManager.UITutorialMethods.ShowTutorialCrouch, DIVER);
		Step(MakeTrack("Tutorial04_Free", S, TU, Track.trackContent.WATER, GM.MINIGAME04, p.tutorialTracksM04), TutorialManager.phase.MG4_FREE_RIDE, TutorialManager.action.NONE, FREE);
		Step(SwitchTrack("Tutorial04_Switch", GM.MINIGAME04, GM.MINIGAME01, p.tutorialTracksM04), TutorialManager.phase.SWITCH41, TutorialManager.action.NONE, TutorialManager.UITutorialMethods.None);
	}
}
