using UnityEngine;

/// <summary>
/// FontManager's twin for the loading screen, which is shown before the game's UI: puts on its
/// texts the font that has the glyphs of the chosen language.
/// </summary>
public class FontManagerLoading : FontManager {
	public static new FontManagerLoading Instance;

	void Awake(){
		Instance = this;
	}
}
