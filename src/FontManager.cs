using UnityEngine;
using TMPro;

/// <summary>
/// Puts on the game's texts the font that has the glyphs of the chosen language: Chinese,
/// Japanese, Korean and Russian need their own, every other language uses the default one.
/// </summary>
public class FontManager : MonoBehaviour {
	public static FontManager Instance;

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
