using UnityEngine;

/// <summary>
/// The banner towed by the plane: each Refresh puts the next banner material on it.
/// </summary>
public class MaterialBannerChanger : MonoBehaviour {
	public Renderer bannerRenderer;
	public Material[] banners;

	int current = -1;

	public void Refresh(){
		if(banners == null || banners.Length == 0){
			return;
		}
		current = (current + 1) % banners.Length;
		bannerRenderer.materials = new Material[]{ banners[current] };
	}
}
