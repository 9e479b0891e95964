/*
 * Static entry points drive one animated character through a single shared Instance, which Start
 * or OnEnable must set before any static method is called. Calls pass through the buzoAnimator
 * wrapper to set bool poses, fire triggers, play states or change the underlying Animator speed.
 * Pausing and resuming share the saved speed field.
 */
using UnityEngine;

public class MG03AnimController : MonoBehaviour
{
    public AnimatorController buzoAnimator;

    public static MG03AnimController Instance = null;

    public static bool stopAnimations = false;
    /// <summary>
    /// Speed saved on pause so resuming restores it; starts at 1.
    /// </summary>
    private float currentAnimSpeed = 1;

    public static void PlayAnimation(Animator anim, string animName, int layer, float normalizedTime){
        anim.Play(animName, layer, normalizedTime);
    }

    /// <summary>
    /// Clears HIT_FALL and sets speed to 1; when playOnAwake is false, RUN is cleared and WARMUP
    /// plays on layer 0.
    /// </summary>
    public static void Reset(bool playOnAwake) {
        SetPose ("HIT_FALL", false);
		Instance.buzoAnimator.Animator.speed = 1;
        if (playOnAwake) {
            SetPose ("RUN", true);
        } else {
            SetPose ("RUN", false);
            Instance.buzoAnimator.Animator.Play( "WARMUP", 0);
        }
    }

    public static void SetPose(string poseName, bool active) {
        Instance.buzoAnimator.SetParameter(poseName, active);
    }

    public static void SetPose(string poseName) {
        Instance.buzoAnimator.SetTrigger(poseName);
    }

    public static void CancelInvokeMethod(string method) {
        Instance.CancelInvoke( method );
    }

    public static void PauseAnimations(bool pause) {
        stopAnimations = pause;

        // Saves the current speed before zeroing it; resuming writes that saved value back.
        if (stopAnimations) {
            Instance.currentAnimSpeed = Instance.buzoAnimator.Animator.speed;
            Instance.buzoAnimator.Animator.speed = 0;
        } else {
            Instance.buzoAnimator.Animator.speed = Instance.currentAnimSpeed;
        }
    }

    public static void SetAnimSpeed(float speed) {
        Instance.buzoAnimator.Animator.speed = speed;
    }

    void Start() {
        Instance = this;
    }

    /// <summary>
    /// Sets Instance only when none exists, while Start later assigns it unconditionally.
    /// </summary>
    public void OnEnable() {
        if (Instance == null) {
            Instance = this;
        }
    }
}
