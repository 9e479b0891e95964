using UnityEngine;

/// <summary>
/// The warning flare of an obstacle: its renderer and its animation are switched together.
/// Obstacle reaches ToggleFlare by SendMessage, so this sits on the obstacle's object.
/// </summary>
public class FlareMeshSheet : MonoBehaviour {
	public Renderer flareRenderer;
	public Animator flareAnimator;

	public void ToggleFlare(bool on){
		if(flareRenderer){
			flareRenderer.enabled = on;
		}
		if(flareAnimator){
			flareAnimator.enabled = on;
		}
	}
}
