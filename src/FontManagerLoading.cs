using UnityEngine;
using TMPro;

/// <summary>
/// FontManager's twin for the loading screen, which is shown before the game's UI: puts on its
/// texts the font that has the glyphs of the chosen language.
/// </summary>
public class FontManagerLoading : MonoBehaviour {
	public static FontManagerLoading Instance;

	public TextMeshProUGUI[] texts;
	public TMP_FontAsset defaultFont;
	public TMP_FontAsset chineseFont;
	public TMP_FontAsset japaneseFont;
	public TMP_FontAsset koreanFont;
	public TMP_FontAsset cyrillicFont;

	void Awake(){
		Instance = this;
	}

	public void ChangeFont(string lang){
		TMP_FontAsset font = defaultFont;
		switch(lang){
			case "zh-CN":
				font = chineseFont;
				break;
			case "ja-JP":
				font = japaneseFont;
				break;
			case "ko-KR":
				font = koreanFont;
				break;
			case "ru-RU":
				font = cyrillicFont;
				break;
		}
		for(int i = 0; i < texts.Length; i++){
			if(texts[i]){
				texts[i].font = font;
			}
		}
	}
}
