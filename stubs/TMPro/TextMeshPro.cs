// Stand-in for TextMesh Pro (TMPro): TextMeshProUGUI (UI text), TextMeshPro (text in the world) and TMP_FontAsset
// (a font, only a name: the scene makes one with new TMP_FontAsset(name)). Nothing is drawn; they hold the text,
// colour and font the game sets, which the start's `show` prints.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : Behaviour
	{
		public string text;
		public Color color = Color.white;
		public TMP_FontAsset font;
	}

	public class TMP_FontAsset : Object
	{
		internal TMP_FontAsset(){}
		internal TMP_FontAsset(string name){ this.name = name; }
	}

	public class TextMeshPro : Behaviour
	{
		internal string text;
		public void UpdateMeshPadding(){}
	}
}
