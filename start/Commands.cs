// A player's commands, one a line, run on the scene between frames of the player loop.
//   press Component.Method [arg]   what a Button wired in the scene would call
//   click NAME                     a finger on the active UI object NAME: a Button or Toggle there clicks
//   swipe left|right|up|down       a finger drawn across the screen (from the last tap's place)
//   tap left|middle|right          a finger put down and lifted on that third of the screen
//   tilt X                         the device tilted sideways (acceleration x)
//   key NAME                       a key pressed for one frame (Escape is the back button)
//   wait SECONDS                   the game runs on
//   focus on|off                   the app gains or loses focus
//   show                           prints the screen (the group, the texts' fonts, every active text)
//   quit                           the app is closed
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

internal class Commands
{
	// Frames run after each command, so that what it started shows.
	const int SettleFrames = 3;
	readonly TextWriter output;
	int errorsShown;

	public Commands(TextWriter output)
	{
		this.output = output;
		tapX = -1;
	}

	/// <summary>Runs one command line; false once the app is closed.</summary>
	public bool Run(string line)
	{
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) {
			return true;
		}
		string arg = w.Length > 1 ? w[1] : null;
		try {
			switch (w[0].ToLowerInvariant()) {
				case "press": Press(arg, w.Length > 2 ? string.Join(" ", w.Skip(2)) : null); break;
				case "click": Click(arg); break;
				case "swipe": Swipe(arg); break;
				case "tap": Tap(arg); break;
				case "tilt": Input.acceleration = new Vector3(Num(arg), Input.acceleration.y, Input.acceleration.z); Frames(SettleFrames); break;
				case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Frames(SettleFrames); break;
				case "wait": EngineHost.Run(Num(arg)); break;
				case "focus": EngineHost.Focus(arg == "on"); Frames(SettleFrames); break;
				case "show": output.Write(Screen()); break;
				case "quit": EngineHost.Quit(); return false;
				default: output.WriteLine("unknown command: " + line); break;
			}
		}
		catch (Exception e) {
			output.WriteLine("cannot " + line.Trim() + ": " + (e.InnerException ?? e).Message);
		}
		ShowErrors();
		return !Application.quitRequested;
	}

	static float Num(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) {
			EngineHost.Frame();
		}
	}

	/// <summary>Errors the game's code threw since the last command, first line each.</summary>
	void ShowErrors()
	{
		for (; errorsShown < EngineHost.Errors.Count; errorsShown++) {
			string[] e = EngineHost.Errors[errorsShown].Split('\n');
			output.WriteLine("error: " + e[0] + (e.Length > 1 ? " (" + e[1].Trim() + ")" : ""));
		}
	}

	/// <summary>Calls Component.Method on the scene's first active such component (else any), as a button would.</summary>
	void Press(string target, string arg)
	{
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
			.FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
		if (type == null) {
			throw new ArgumentException("no component " + typeName);
		}
		int n = arg == null ? 0 : 1;
		MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.Where(x => x.Name == methodName && x.GetParameters().Length >= n && x.GetParameters().Skip(n).All(p => p.IsOptional))
			.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
		if (m == null) {
			throw new ArgumentException("no method " + target + (n == 1 ? "(arg)" : "()"));
		}
		Component c = null;
		if (!m.IsStatic) {
			Component[] all = EngineHost.objects.Where(g => g && !g.asset).SelectMany(g => g.components).Where(x => type.IsInstanceOfType(x) && x).ToArray();
			c = all.FirstOrDefault(x => x.gameObject.activeInHierarchy && (!(x is Behaviour) || ((Behaviour)x).enabled)) ?? all.FirstOrDefault();
			if (c == null) {
				throw new ArgumentException("no " + typeName + " in the scene");
			}
		}
		ParameterInfo[] ps = m.GetParameters();
		object[] args = ps.Select((p, i) => i < n ? Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
		m.Invoke(c, args);
		Frames(SettleFrames);
	}

	static void Click(string name)
	{
		GameObject go = EngineHost.objects.FirstOrDefault(g => g && !g.asset && g.name == name && g.activeInHierarchy);
		if (go == null) {
			throw new ArgumentException("no active " + name + " in the scene");
		}
		ExecuteEvents.Execute(go, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
		Frames(SettleFrames);
	}

	static object Convert(string s, Type t)
	{
		if (t.IsEnum) {
			return Enum.Parse(t, s, true);
		}
		if (t == typeof(string)) {
			return s;
		}
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	// Touches, in pixels of the screen (portrait).
	static Vector2 Center { get { return new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f); } }

	// Where the last tap was: a swipe starts there, on the runner it picked.
	static float tapX = -1;

	static void Swipe(string dir)
	{
		Vector2 d;
		switch (dir) {
			case "left": d = new Vector2(-1, 0); break;
			case "right": d = new Vector2(1, 0); break;
			case "up": d = new Vector2(0, 1); break;
			case "down": d = new Vector2(0, -1); break;
			default: throw new ArgumentException("swipe left, right, up or down");
		}
		Vector2 from = tapX < 0 ? Center : new Vector2(tapX, Center.y);
		Input.FeedTouch(from, TouchPhase.Began);
		EngineHost.Frame();
		for (int i = 1; i <= 3; i++) {
			Input.FeedTouch(from + d * (UnityEngine.Screen.width / 10f) * i, TouchPhase.Moved);
			EngineHost.Frame();
		}
		Input.FeedTouch(from + d * (UnityEngine.Screen.width / 10f) * 3, TouchPhase.Ended);
		Frames(SettleFrames);
	}

	static void Tap(string where)
	{
		float x;
		switch (where) {
			case "left": x = UnityEngine.Screen.width / 6f; break;
			case "middle": x = UnityEngine.Screen.width / 2f; break;
			case "right": x = UnityEngine.Screen.width * 5f / 6f; break;
			default: throw new ArgumentException("tap left, middle or right");
		}
		Vector2 at = new Vector2(tapX = x, UnityEngine.Screen.height / 2f);
		Input.FeedTouch(at, TouchPhase.Began);
		EngineHost.Frame();
		Input.FeedTouch(at, TouchPhase.Ended);
		Frames(SettleFrames);
	}

	/// <summary>The screen: the current UI group, the fonts its texts carry and every active text in the UI, with its object's name.</summary>
	public static string Screen()
	{
		StringWriter s = new StringWriter();
		UIManager ui = UIManager.instance;
		s.WriteLine("screen: " + (ui ? ui.currentUI.ToString() : "(no UI)"));
		if (ui) {
			s.WriteLine("font: " + string.Join(", ", ui.canvasUI.GetComponentsInChildren<TextMeshProUGUI>(false).Where(t => t.enabled && t.font).Select(t => t.font.name).Distinct()));
			foreach (TextMeshProUGUI t in ui.canvasUI.GetComponentsInChildren<TextMeshProUGUI>(false)) {
				if (t.enabled) {
					s.WriteLine("  " + t.name + ": " + (t.text ?? string.Empty).Replace("\n", " / "));
				}
			}
		}
		return s.ToString();
	}
}
