/*
 * Drives the diver's animation in minigame 04 through static methods that all reach one component,
 * Instance, which Initialize sets on its first call. Most calls work on buzoAnimator's Animator
 * and parameters and on the Player's shadow, tide and audio, and several also reach
 * minigame04Manager through GameManager. PrepareForSwitch, AfterSwitch, Run and Reset move the
 * diver between the land run, the water swim and the warmup pose. Left, Right, Jump, Dive and the
 * ramp methods react during play. A method that uses Instance throws if Initialize has not run
 * yet.
 */
using UnityEngine;

public class MG04AnimController : MonoBehaviour
{
	public AnimatorController buzoAnimator;
	public static bool stopAnimations;
	internal float currentAnimSpeed = 1f;

	public static MG04AnimController Instance = null;

	public static void PlayAnimation(string animName, int layer, float normalizedTime)
	{
		Instance.buzoAnimator.Animator.Play(animName, layer, normalizedTime);
	}

	/// <summary>
	/// In Tide, SetTideActive(false) puts the local Y back on its captured baseline. Only after
	/// that is the component disabled, which stops Update from adding the tide offset. Disabling it
	/// alone would leave the diver at whatever bobbing height it had reached.
	/// </summary>
	public static void AfterSwitch()
	{
		Instance.buzoAnimator.Player.tide.SetTideActive(false);
		Instance.buzoAnimator.Player.tide.enabled = false;
		Instance.buzoAnimator.Player.shadow.gameObject.SetActive(true);
		PlayAnimation("UPPER_RUN", 0, 0f);
	}

	public static void JumpIntoWater()
	{
		Instance.buzoAnimator.Player.shadow.gameObject.SetActive(false);
		Instance.buzoAnimator.Animator.SetBool("JUMP_INTO_WATER", true);
	}

	public static void Boost()
	{
		Instance.buzoAnimator.Animator.Play("BOOST", 0);
	}

	/// <summary>
	/// Returns player 0 to a neutral land state for the intro: its coroutines stop, the crouch and
	/// jump flags and movement are cleared, the holder rotation goes to zero, and Y is set to
	/// minigameReferenceHeight.
	/// </summary>
	public static void PrepareForSwitch()
	{
		Instance.buzoAnimator.Animator.SetBool("JUMP_INTO_WATER", false);
		GameManager.SharedInstance().minigame04Manager.isIntroPlaying = true;
		GameManager.SharedInstance().minigame04Manager.players[0].StopAllCoroutines();
		GameManager.SharedInstance().minigame04Manager.players[0].isCrouching = false;
		GameManager.SharedInstance().minigame04Manager.players[0].isJumping = false;
		GameManager.SharedInstance().minigame04Manager.players[0].moveDirection = Vector3.zero;
		GameManager.SharedInstance().minigame04Manager.buzoHolder.localEulerAngles = Vector3.zero;
		GameManager.SharedInstance().minigame04Manager.players[0].mTransform.position = new Vector3(GameManager.SharedInstance().minigame04Manager.players[0].mTransform.position.x, GameManager.SharedInstance().minigame04Manager.minigameReferenceHeight, GameManager.SharedInstance().minigame04Manager.players[0].mTransform.position.z);
		// The lane slide moves X from its current value to 0 over 0.5 seconds. It runs on this
		// controller rather than on the player, so a StopAllCoroutines on the player does not
		// cancel it.
		if (GameManager.SharedInstance().minigame04Manager.players[0].currentLane != PlayerController.lane.MIDDLE)
		{
			Instance.StartCoroutine(GameManager.SharedInstance().minigame04Manager.players[0].SimpleMoveXAxis(GameManager.SharedInstance().minigame04Manager.players[0].mTransform.position.x, 0f, 0.5f, null, null, false));
		}
		PlayAnimation("LOWER_JUMP", 0, 0f);
		GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.MINIGAME04_INTRO);
		Instance.buzoAnimator.Player.shadow.gameObject.SetActive(true);
		Instance.buzoAnimator.Player.tide.SetTideActive(false);
		Instance.buzoAnimator.Player.tide.enabled = false;
		Instance.buzoAnimator.Player.audioPlayer.CancelRun();
		Instance.buzoAnimator.Player.audioPlayer.CancelCrouchDive();
		Instance.buzoAnimator.Player.audioPlayer.OuttaWater();
	}

	/// <summary>
	/// Clears DIVE and JUMP_INTO_WATER first. With startInWater it then plays SWIM with the shadow
	/// hidden; otherwise it plays UPPER_RUN with the shadow shown.
	/// </summary>
	public static void Run(bool startInWater = false)
	{
		Instance.buzoAnimator.SetParameter("DIVE", false);
		Instance.buzoAnimator.Animator.SetBool("JUMP_INTO_WATER", false);
		if (startInWater)
		{
			Instance.buzoAnimator.Player.shadow.gameObject.SetActive(false);
			Instance.buzoAnimator.SetParameter("SWIM", true);
			PlayAnimation("SWIM", 0, 0f);
		}
		else
		{
			Instance.buzoAnimator.Player.shadow.gameObject.SetActive(true);
			PlayAnimation("UPPER_RUN", 0, 0f);
		}
		// SendMessage calls any SetGlasses method on buzoAnimator's GameObject.
		// DontRequireReceiver lets the call pass when no such method exists.
		Instance.buzoAnimator.SendMessage("SetGlasses", true, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Returns at once if buzoAnimator is missing or destroyed. Otherwise it sets both the Animator
	/// speed and the saved pause speed to 1, so a later unpause also runs at normal speed. With
	/// playOnAwake it starts the run or the swim; otherwise it plays WARMUP with the glasses
	/// hidden.
	/// </summary>
	public static void Reset(bool playOnAwake, bool startInWater = false)
	{
		if (!Instance.buzoAnimator)
		{
			return;
		}
		Instance.currentAnimSpeed = 1f;
		Instance.buzoAnimator.Animator.speed = 1f;
		Instance.buzoAnimator.Animator.SetBool("JUMP_INTO_WATER", false);
		if (playOnAwake)
		{
			Run(startInWater);
			if (startInWater)
			{
				Instance.buzoAnimator.Player.audioPlayer.RunSwim();
				Instance.buzoAnimator.SendMessage("SetGlasses", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			Instance.buzoAnimator.SetParameter("SWIM", false);
			Instance.buzoAnimator.SetParameter("DIVE", false);
			Instance.buzoAnimator.Animator.Play("WARMUP", 0, 0f);
			Instance.buzoAnimator.Player.shadow.gameObject.SetActive(true);
			Instance.buzoAnimator.SendMessage("SetGlasses", false, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Pausing stores the Animator's speed and then sets the speed to 0; unpausing writes the
	/// stored speed back. For example, 1.5 becomes 0 and then 1.5 again. SetAnimSpeed leaves the
	/// stored value alone, so an unpause restores the speed saved at pause time.
	/// </summary>
	public static void PauseAnimations(bool pause)
	{
		stopAnimations = pause;
		if (stopAnimations)
		{
			Instance.currentAnimSpeed = Instance.buzoAnimator.Animator.speed;
			Instance.buzoAnimator.Animator.speed = 0f;
		}
		else
		{
			Instance.buzoAnimator.Animator.speed = Instance.currentAnimSpeed;
		}
	}

	public static void SetAnimSpeed(float speed)
	{
		Instance.buzoAnimator.Animator.speed = speed;
	}

	/// <summary>
	/// The first component to call this becomes Instance. Later callers are ignored while that one
	/// still exists, because the check uses Unity's null test.
	/// </summary>
	public void Initialize()
	{
		if (!Instance)
		{
			Instance = this;
		}
	}

	/// <summary>
	/// From IDLE on layer 0, the JUMP trigger lets the controller take its own transition. From any
	/// other state, JUMP plays at once from its start.
	/// </summary>
	public static void Jump()
	{
		Instance.buzoAnimator.SetParameter("SWIM", false);
		Instance.buzoAnimator.SetParameter("DIVE", false);
		if (!Instance.buzoAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("IDLE"))
		{
			PlayAnimation("JUMP", 0, 0f);
		}
		else
		{
			Instance.buzoAnimator.SetTrigger("JUMP");
		}
	}

	public static void Dive()
	{
		Instance.buzoAnimator.SetParameter("SWIM", false);
		Instance.buzoAnimator.SetParameter("DIVE", true);
	}

	/// <summary>
	/// Outside a boost, TURN_LEFT restarts at once. In a boost, the diver gets the LEFT trigger
	/// only while already in BOOST; otherwise BOOST_LEFT restarts. The boost's roflCopter follows
	/// the same pattern but checks its own IDLE state. Right mirrors all of this with the RIGHT
	/// states.
	/// </summary>
	public static void Left(bool inBoost)
	{
		if (!inBoost)
		{
			PlayAnimation("TURN_LEFT", 0, 0f);
		}
		else
		{
			if (Instance.buzoAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("BOOST"))
			{
				Instance.buzoAnimator.Animator.SetTrigger("LEFT");
			}
			else
			{
				Instance.buzoAnimator.Animator.Play("BOOST_LEFT", 0, 0f);
			}
			if (GameManager.SharedInstance().minigame04Manager.boost.roflCopter.GetCurrentAnimatorStateInfo(0).IsName("IDLE"))
			{
				GameManager.SharedInstance().minigame04Manager.boost.roflCopter.SetTrigger("LEFT");
			}
			else
			{
				GameManager.SharedInstance().minigame04Manager.boost.roflCopter.Play("BOOST_LEFT", 0, 0f);
			}
		}
	}

	public static void Right(bool inBoost)
	{
		if (!inBoost)
		{
			PlayAnimation("TURN_RIGHT", 0, 0f);
		}
		else
		{
			if (Instance.buzoAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("BOOST"))
			{
				Instance.buzoAnimator.Animator.SetTrigger("RIGHT");
			}
			else
			{
				Instance.buzoAnimator.Animator.Play("BOOST_RIGHT", 0, 0f);
			}
			if (GameManager.SharedInstance().minigame04Manager.boost.roflCopter.GetCurrentAnimatorStateInfo(0).IsName("IDLE"))
			{
				GameManager.SharedInstance().minigame04Manager.boost.roflCopter.SetTrigger("RIGHT");
			}
			else
			{
				GameManager.SharedInstance().minigame04Manager.boost.roflCopter.Play("BOOST_RIGHT", 0, 0f);
			}
		}
	}

	/// <summary>
	/// Does nothing unless the current minigame is MINIGAME04. The type string is used directly as
	/// the state name on layer 0.
	/// </summary>
	public static void Death(string type)
	{
		if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME04)
		{
			return;
		}
		Instance.buzoAnimator.Animator.Play(type, 0);
	}

	public static void Center(Transform trf)
	{
		Instance.StartCoroutine(Instance.SimpleMoveXAxis(trf, trf.localPosition.x, 0f, 0.2f));
	}

	/// <summary>
	/// The duration is 14.76 divided by the game speed, so at speed 14.76 the drop takes 1 second
	/// and at 29.52 it takes 0.5. Gravity is switched off, and the player goes down 6.5 units from
	/// its current Y over that time.
	/// </summary>
	public static void RampDown()
	{
		float time = 14.76f / GameManager.SharedInstance().CurGameSpeed;
		GameManager.SharedInstance().IsGravityActive = false;
		Instance.StartCoroutine(Instance.buzoAnimator.Player.Raise(Instance.buzoAnimator.Player.mTransform.position.y, Instance.buzoAnimator.Player.mTransform.position.y - 6.5f, time, false, false, false, false));
	}

	/// <summary>
	/// Uses RampDown's duration to raise the player to Y = -4.5, and runs ActivateShadow once that
	/// time has passed. Invoke finds ActivateShadow by its name, so renaming the method breaks this
	/// call.
	/// </summary>
	public static void RampUp()
	{
		float time = 14.76f / GameManager.SharedInstance().CurGameSpeed;
		Instance.StartCoroutine(Instance.buzoAnimator.Player.Raise(Instance.buzoAnimator.Player.mTransform.position.y, -4.5f, time, false, true, false, false));
		Instance.Invoke("ActivateShadow", time);
	}

	private void ActivateShadow()
	{
		// Pins the diver to Y = -4.5, the height RampUp ends at.
		GameManager.SharedInstance().minigame04Manager.players[0].mTransform.position = new Vector3(GameManager.SharedInstance().minigame04Manager.players[0].mTransform.position.x, -4.5f, GameManager.SharedInstance().minigame04Manager.players[0].mTransform.position.z);
		if (GameManager.SharedInstance().minigame04Manager.players[0].shadow)
		{
			GameManager.SharedInstance().minigame04Manager.players[0].shadow.gameObject.SetActive(true);
		}
	}

	public static void Bomb()
	{
		Instance.buzoAnimator.Animator.Play("BOMB", 0, 0f);
	}

	public static void BombDeath()
	{
		Instance.buzoAnimator.Animator.Play("BOMB_END", 0, 0f);
	}

	private void Start()
	{
		if (!Instance.buzoAnimator)
		{
			return;
		}
		Instance.buzoAnimator.SendMessage("SetGlasses", false, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// x is the progress from 0 to 1 and grows by deltaTime / time each frame. With time 0.2 at 60
	/// fps, it gains about 0.083 per frame and ends after about 12 frames. Y and Z are read fresh
	/// each frame, so only local X is driven.
	/// </summary>
	private System.Collections.IEnumerator SimpleMoveXAxis(Transform mTransform, float startPos, float endPos, float time)
	{
		float x = 0f;
		float rateX = 1f / time;
		while (x < 1f)
		{
			x += Time.deltaTime * rateX;
			mTransform.localPosition = new Vector3(Mathf.Lerp(startPos, endPos, x), mTransform.localPosition.y, mTransform.localPosition.z);
			yield return new WaitForEndOfFrame();
		}
		mTransform.localPosition = new Vector3(endPos, mTransform.localPosition.y, mTransform.localPosition.z);
	}
}
