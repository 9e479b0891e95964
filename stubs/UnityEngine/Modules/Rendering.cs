// Stand-in for the Unity engine: the rendering types (Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer,
// MeshFilter, Mesh, Material, Sprite, Texture2D, TextureFormat). Nothing is drawn: they hold what the game sets.
// Renderer.material gives this renderer its own copy of its first material on first use (as Unity does);
// materials/sharedMaterials are arrays copied in and out. bounds is the renderer's local box (size, one unit by
// default; the scene may set it) in world space. A Material is a name and its named float and vector
// properties. Texture2D holds RGB pixels; ReadPixels reads the screen, which is never drawn, so black;
// EncodeToPNG writes a real PNG of the pixels. The scene makes assets with new Material(name), new Mesh(), ...
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Material : Object
	{
		internal Renderer owner;
		Dictionary<string, object> props = new Dictionary<string, object>();
		internal Material(){ name = "Material"; }
		internal Material(string name){ this.name = name; }
		internal Material(Material source){ name = source.name + " (Instance)"; props = new Dictionary<string, object>(source.props); }
		public void SetFloat(string name, float value){ props[name] = value; }
		internal float GetFloat(string name){ object v; return props.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetVector(string name, Vector4 value){ props[name] = value; }
		public Vector4 GetVector(string name){ object v; return props.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
		internal Color color { get { object v; return props.TryGetValue("_Color", out v) ? (Color)v : Color.white; } set { props["_Color"] = value; } }
	}

	public class Mesh : Object
	{
		internal Mesh(){ name = "Mesh"; }
	}

	public class Renderer : Component
	{
		bool on = true;
		Material[] mats = new Material[0];
		internal Vector3 size = Vector3.one;

		public bool enabled { get { return on; } set { on = value; } }
		internal Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { mats = new[] { value }; } }
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
		public Material material { get { if (mats.Length == 0) mats = new Material[1]; return Own(0); } set { sharedMaterial = value; } }
		public Material[] materials { get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
		public Bounds bounds { get { Box b = Collider.Of(transform, Vector3.zero, size); return new Bounds(b.Center, b.max - b.min); } }

		// This renderer's own instance of material i (the array is replaced, never written in place: a clone may share it).
		Material Own(int i){
			Material m = mats[i];
			if (m != null && m.owner == this) return m;
			mats = (Material[])mats.Clone();
			m = mats[i] = m == null ? new Material() : new Material(m);
			m.owner = this;
			return m;
		}
	}

	public class MeshRenderer : Renderer {}

	public class TrailRenderer : Renderer {}

	public class SkinnedMeshRenderer : Renderer
	{
		float[] weights = new float[0];
		public float GetBlendShapeWeight(int index){ return index < weights.Length ? weights[index] : 0f; }
		public void SetBlendShapeWeight(int index, float value){
			float[] w = new float[System.Math.Max(weights.Length, index + 1)];
			weights.CopyTo(w, 0);
			w[index] = value;
			weights = w;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public sealed class Sprite : Object
	{
		Rect area;
		internal Texture2D texture;
		internal Sprite(){ name = "Sprite"; }
		public Rect rect { get { return area; } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot){ return new Sprite { area = rect, texture = texture }; }
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture2D : Object
	{
		int w, h;
		byte[] px;
		internal Texture2D(int width, int height){ w = width; h = height; px = new byte[w * h * 3]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) {}
		public int width { get { return w; } }
		public int height { get { return h; } }

		public void ReadPixels(Rect source, int destX, int destY){
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) {
					int dx = destX + x, dy = destY + y;
					if (dx < w && dy < h && dx >= 0 && dy >= 0) System.Array.Clear(px, (dy * w + dx) * 3, 3);
				}
		}
		public void Apply(){}

		public byte[] EncodeToPNG(){
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = h - 1; y >= 0; y--) { z.WriteByte(0); z.Write(px, y * w * 3, w * 3); }
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new List<byte>();
			ihdr.AddRange(BE(w)); ihdr.AddRange(BE(h)); ihdr.AddRange(new byte[] { 8, 2, 0, 0, 0 });
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte[] BE(int v){ return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
		static void Chunk(Stream s, string type, byte[] data){
			byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(BE(data.Length), 0, 4); s.Write(t, 0, 4); s.Write(data, 0, data.Length);
			uint c = 0xFFFFFFFF;
			foreach (byte[] part in new[] { t, data })
				foreach (byte b in part) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
			s.Write(BE((int)~c), 0, 4);
		}
	}
}
