// Stand-in for the Unity engine: Application, SystemInfo, Debug, Resources, WWW, WWWForm, the script attributes
// and the (empty) UnityEngine.SceneManagement namespace. Nothing leaves the machine: OpenURL and Quit are reported
// through EngineHost.Report, WWW reads only local files.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string dataPath = Path.Combine(Path.GetTempPath(), "standin-data");
		// The save folder; the start (or a test) chooses it.
		public static string persistentDataPath { get { Directory.CreateDirectory(dataPath); return dataPath; } internal set { dataPath = value; } }
		internal static bool quitRequested;
		public static void OpenURL(string url){ EngineHost.Report("URL opened: " + url); }
		public static void Quit(){ quitRequested = true; EngineHost.Report("Application quit"); }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "StandIn"; } }
	}

	// Silent by default: lines are kept in Debug.lines and echoed to the console only when Debug.echo is on.
	public static class Debug
	{
		internal static readonly List<string> lines = new List<string>();
		internal static bool echo;
		static void Add(string kind, object message){
			string s = kind + (message == null ? "Null" : message.ToString());
			lines.Add(s);
			if (echo) Console.Error.WriteLine(s);
		}
		public static void Log(object message){ Add("", message); }
		public static void LogWarning(object message){ Add("Warning: ", message); }
		public static void LogError(object message){ Add("Error: ", message); }
	}

	// Assets by path; the start adds the ones the scene needs (Resources.Add). An unknown path gives a blank
	// placeholder GameObject asset named after it (Instantiate makes a live copy).
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static void Add(string path, Object asset){
			GameObject g = asset as GameObject;
			if (g != null) EngineHost.MakeAsset(g);
			assets[path] = asset;
		}
		public static Object Load(string path){
			Object o;
			if (assets.TryGetValue(path, out o) && o) return o;
			GameObject g = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			Add(path, g);
			return g;
		}
		public static void UnloadUnusedAssets(){}
	}

	// No network: a file:// URL or a local path loads its bytes; any other URL is done at once with an error and
	// a blank texture.
	public sealed class WWW
	{
		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get { return true; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public WWW(string url){
			this.url = url; bytes = new byte[0];
			string path = url.StartsWith("file://") ? url.Substring(7) : url.Contains("://") ? null : url;
			try {
				if (path == null) error = "Could not resolve host: no network in the stand-in";
				else bytes = File.ReadAllBytes(path);
			}
			catch (Exception e){ error = e.Message; }
		}
		// Width and height from a PNG header; anything else gives an 8 x 8 blank.
		public Texture2D texture {
			get {
				byte[] b = bytes; bool png = b.Length > 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
				int w = png ? b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19] : 8, h = png ? b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23] : 8;
				return new Texture2D(w, h, TextureFormat.RGB24, false);
			}
		}
	}

	public sealed class WWWForm
	{
		// Field name -> string or byte[]; file names of the binary fields. Read by the services that take a form.
		internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		internal readonly Dictionary<string, string> fileNames = new Dictionary<string, string>();
		public void AddField(string fieldName, string value){ fields[fieldName] = value; }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName){ fields[fieldName] = contents; fileNames[fieldName] = fileName; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type[] types;
		public RequireComponent(Type requiredComponent){ types = new[] { requiredComponent }; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2){ types = new[] { requiredComponent, requiredComponent2 }; }
	}
}

namespace UnityEngine.SceneManagement
{
	internal static class SceneNamespace {}
}
