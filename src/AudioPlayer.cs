/*
 * Holds one character's clips and plays or stops them through the AudioManager singleton. Every
 * method does nothing when its clip is unassigned. The run/swim clip is guarded by a flag, so
 * repeated RunSwim calls start it only once and CancelRun only stops it after a start.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour 
{
	// General sounds
	public AudioClip run_swim;
	public AudioClip jump;
	public AudioClip crouch_dive;
	public AudioClip changeLane;

	// MG1 sounds
	public AudioClip drift;

	// MG4 sounds
	public AudioClip intoWater;
	public AudioClip outtaWater;
	
	/// <summary>
	/// This flips only when run_swim is assigned, so with no clip it stays false.
	/// </summary>
	bool isRunPlaying = false;

	public void RunSwim()
	{
		if (!isRunPlaying) {
			if (run_swim) {
				AudioManager.Instance.PlayClip (run_swim, true, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);
				isRunPlaying = true;
			}
		}
	}

	public void CancelRun(){
		if (isRunPlaying) {
			if (run_swim) {
				AudioManager.Instance.StopClip (run_swim, AudioManager.soundType.SFX);
				isRunPlaying = false;
			}
		}
	}

	
	public void ChangeLane()
	{
		if (changeLane) {
			AudioManager.Instance.PlayClip (changeLane, false, AudioManager.soundType.SFX, false, null, 1f, AudioManager.fading.NONE, 0f);
		}
	}

	public void Jump()
	{
		if (jump) {
			AudioManager.Instance.PlayClip (jump, false, AudioManager.soundType.SFX, false, null, 1f, AudioManager.fading.NONE, 0f);
		}
	}

	public void CancelJump()
	{
		if (jump) {
			AudioManager.Instance.StopClip (jump, AudioManager.soundType.SFX);
		}
	}

	public void Drift()
	{
		if (drift) {
			AudioManager.Instance.PlayClip (drift, false, AudioManager.soundType.SFX, false, null, 1f, AudioManager.fading.NONE, 0f);
		}
	}

	public void CrouchDive()
	{
		if (crouch_dive) {
			// Like run_swim this passes true as the second argument, but no flag guards it, so
			// repeated calls are not filtered.
			AudioManager.Instance.PlayClip (crouch_dive, true, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);
		}
	}

	public void CancelCrouchDive(){
		if (crouch_dive) {
			AudioManager.Instance.StopClip (crouch_dive, AudioManager.soundType.SFX);
		}
	}

	public void OuttaWater()
	{
		// Leaving the water stops the crouch/dive clip before the exit clip plays.
		if (crouch_dive) {
			AudioManager.Instance.StopClip (crouch_dive, AudioManager.soundType.SFX);
		}

		if (outtaWater) {
			AudioManager.Instance.PlayClip (outtaWater, false, AudioManager.soundType.SFX, false, null, 1f, AudioManager.fading.NONE, 0f);
		}
	}

	public void IntoWater()
	{
		if (intoWater) {
			AudioManager.Instance.PlayClip (intoWater, false, AudioManager.soundType.SFX, false, null, 1f, AudioManager.fading.NONE, 0f);
		}
	}
}
