/*
 * Makes this object's renderers blink while the game flags it as invincible. BeginIntermittence
 * sets the invincibility flag, makes physics ignore collisions between layers 8 and 11, and raises
 * OnStartIntermittence. Update then toggles every listed renderer every intermittenceSwitchTime
 * seconds until intermittenceDuration has built up. FinishIntermittence then leaves the renderers
 * at endingVisible, restores collisions unless another invincibility source still needs them off,
 * and raises OnEndIntermittence.
 */
using UnityEngine;

public class IntermittentEffect : MonoBehaviour {

	public bool startingVisible = false;
	public bool endingVisible = true;

	public float intermittenceDuration = 3.0f;
	public float intermittenceSwitchTime = 0.5f;

	public bool isIntermittent = false;
	/// <summary>
	/// Tracks the blink state; SetRendererVisibleRecursively flips it on every call.
	/// </summary>
	private bool isVisible = true;

	public SkinnedMeshRenderer[] SMRenderers;
	public MeshRenderer[] MRenderers;

	public SkinnedMeshRenderer[] SMRenderersSmart;
	public MeshRenderer[] MRenderersSmart;

	public SkinnedMeshRenderer[] SMRenderersLegs;
	public MeshRenderer[] MRenderersLegs;

	public SkinnedMeshRenderer[] SMRenderersPink;
	public MeshRenderer[] MRenderersPink;

	/// <summary>
	/// Seconds spent in the current effect and seconds since the last toggle; finishing or
	/// resetting sets both to zero.
	/// </summary>
	private float acumIntermittenceDuration = 0.0f;
	private float acumIntermittenceSwitchtime = 0.0f;

	public delegate void StartIntermittence();
	/// <summary>
	/// Static, so subscribers hear the start and end of every instance.
	/// </summary>
	public static event StartIntermittence OnStartIntermittence;

	public delegate void EndIntermittence();
	public static event EndIntermittence OnEndIntermittence;

	public void BeginIntermittence()
	{
		// Only starts during PLAYING. Under forced invincibility the layer collision setting is
		// left as it is.
		if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING) return;
		if (!GameManager.SharedInstance ().ForcedInvincibility)
        {
            Physics.IgnoreLayerCollision(8, 11, true);
        }

        if (isIntermittent) {
			acumIntermittenceDuration = intermittenceDuration;
		}
		acumIntermittenceDuration = 0.0f;
		// Calling this while the effect is already running sets the timer back to zero, so the
		// full duration runs again.
		isIntermittent = true;
		GameManager.SharedInstance().Invincibility = true;
		OnStartIntermittence();
	}

	/// <summary>
	/// Switches every renderer in all eight arrays together; ResetIntermittence uses it to force
	/// them all visible.
	/// </summary>
	public void SetRenderer(bool enabled)
	{
		for (int i = 0; i < SMRenderers.Length; i++)
			SMRenderers[i].renderer.enabled = enabled;

		for (int i = 0; i < MRenderers.Length; i++)
			MRenderers[i].renderer.enabled = enabled;

		for (int i = 0; i < SMRenderersSmart.Length; i++)
			SMRenderersSmart[i].renderer.enabled = enabled;

		for (int i = 0; i < MRenderersSmart.Length; i++)
			MRenderersSmart[i].renderer.enabled = enabled;

		for (int i = 0; i < SMRenderersLegs.Length; i++)
			SMRenderersLegs[i].renderer.enabled = enabled;

		for (int i = 0; i < MRenderersLegs.Length; i++)
			MRenderersLegs[i].renderer.enabled = enabled;

		for (int i = 0; i < SMRenderersPink.Length; i++)
			SMRenderersPink[i].renderer.enabled = enabled;

		for (int i = 0; i < MRenderersPink.Length; i++)
			MRenderersPink[i].renderer.enabled = enabled;
	}

	/// <summary>
	/// Resets only visuals and timers: it raises no event and leaves invincibility and layer
	/// collisions unchanged.
	/// </summary>
	public void ResetIntermittence()
	{
		SetRenderer(true);
		acumIntermittenceDuration = 0;
		isIntermittent = false;
		acumIntermittenceSwitchtime = 0.0f;
	}

	public void CancelIntermittence(bool finishActive)
	{
		// The new endingVisible value stays for later runs that finish on their own.
		endingVisible = finishActive;
		FinishIntermittence();
	}

	void Update()
	{
	    if (!isIntermittent) return;

        // Blinking happens before the pause check, so it continues while paused, but the duration
        // only grows when not paused, so the effect cannot end during a pause. With 3.0 and 0.5, a
        // toggle fires each time 0.5 s has built up, and any overshoot is dropped by the reset to
        // zero, so there are about six toggles before the finish.
        if (acumIntermittenceDuration < intermittenceDuration) {
			acumIntermittenceSwitchtime += Time.deltaTime;
			if (acumIntermittenceSwitchtime >= intermittenceSwitchTime) {
				SetRendererVisibleRecursively(!isVisible);
				acumIntermittenceSwitchtime = 0.0f;
			}
		}
        if (GameManager.SharedInstance().isPaused)
            return;

        acumIntermittenceDuration += Time.deltaTime;
		if (acumIntermittenceDuration >= intermittenceDuration) {
			FinishIntermittence();
		}
	}

	private void SetRendererVisibleRecursively(bool visible)
	{
		for (int i = 0; i < SMRenderers.Length; i++)
			SMRenderers[i].enabled = visible;

		for (int i = 0; i < MRenderers.Length; i++)
			MRenderers[i].enabled = visible;

		for (int i = 0; i < SMRenderersSmart.Length; i++)
			SMRenderersSmart[i].enabled = visible;
		
		for (int i = 0; i < MRenderersSmart.Length; i++)
			MRenderersSmart[i].enabled = visible;

		for (int i = 0; i < SMRenderersLegs.Length; i++)
			SMRenderersLegs[i].enabled = visible;

		for (int i = 0; i < MRenderersLegs.Length; i++)
			MRenderersLegs[i].enabled = visible;

		for (int i = 0; i < SMRenderersPink.Length; i++)
			SMRenderersPink[i].enabled = visible;

		for (int i = 0; i < MRenderersPink.Length; i++)
			MRenderersPink[i].enabled = visible;


		// Flips rather than storing the argument; FinishIntermittence overwrites it right after
		// its call.
		isVisible = !isVisible;
	}

	private void FinishIntermittence()
	{
		SetRendererVisibleRecursively(endingVisible);
		isIntermittent = false;
		isVisible = endingVisible;
		acumIntermittenceDuration = 0;
		acumIntermittenceSwitchtime = 0;
		OnEndIntermittence();
		GameManager.SharedInstance().Invincibility = false;
        // Collisions between layers 8 and 11 are restored only when neither forced invincibility
        // nor the bomb boost is active.
        if (!GameManager.SharedInstance().ForcedInvincibility && !GameManager.SharedInstance().isBombBoostActive)
        {
            Physics.IgnoreLayerCollision(8, 11, false);
        }

        // When no magnet is active and this object has a PlayerController, SetupMagnet(false,
        // true) is called on it.
        if(!GameManager.SharedInstance().IsMagnetActive && GetComponent<PlayerController>())
        {
			GetComponent<PlayerController>().SetupMagnet(false,true);
		}
		GameManager.SharedInstance().Invincibility = false;
	}
}
