using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// The save game: every key lives in a Hashtable and SaveData writes the whole table to one file
/// under Application.persistentDataPath. The file is read at the first use, so the path must be
/// set before anything reads or writes a key. Plain files hold one key a line: name, type letter
/// and value separated by tabs, with backslash, tab and line breaks escaped. Encrypted files start
/// with the line "#encrypted" and hold the same text scrambled and in Base64. Either kind is read
/// back whatever the current encryption setting is.
/// </summary>
public static class CustomPlayerPrefs {

	const string fileName = "savegame.txt";
	const string encryptedHeader = "#encrypted";
	const string secret = "triathlon-save";

	static Hashtable hashtable;
	static bool useEncryption = false;

	public static Hashtable PlayerPrefsHashtable {
		get { Load(); return hashtable; }
	}

	static string FilePath {
		get { return Path.Combine(Application.persistentDataPath, fileName); }
	}

	public static void EnableEncryption(bool enabled){
		useEncryption = enabled;
	}

	public static void SetInt(string key, int value){ Set(key, value); }
	public static void SetFloat(string key, float value){ Set(key, value); }
	public static void SetBool(string key, bool value){ Set(key, value); }
	public static void SetString(string key, string value){ Set(key, value); }
	public static void SetLong(string key, long value){ Set(key, value); }

	// Whole numbers are read back whether they were stored as int or long.
	public static int GetInt(string key, int defaultValue = 0){
		object value = Get(key);
		if (value is int) return (int)value;
		if (value is long) return (int)(long)value;
		return defaultValue;
	}

	public static long GetLong(string key, long defaultValue = 0){
		object value = Get(key);
		if (value is long) return (long)value;
		if (value is int) return (int)value;
		return defaultValue;
	}

	public static float GetFloat(string key, float defaultValue = 0){
		object value = Get(key);
		return value is float ? (float)value : defaultValue;
	}

	public static bool GetBool(string key, bool defaultValue = false){
		object value = Get(key);
		return value is bool ? (bool)value : defaultValue;
	}

	public static string GetString(string key, string defaultValue = ""){
		object value = Get(key);
		return value is string ? (string)value : defaultValue;
	}

	public static void DeleteKey(string key){
		Load();
		hashtable.Remove(key);
	}

	/// <summary>
	/// Writes every key to disk. The reason names who asked for the save, for the log.
	/// </summary>
	public static void SaveData(string reason){
		Load();
		StringBuilder text = new StringBuilder();
		foreach (DictionaryEntry item in hashtable){
			text.Append(Escape(item.Key.ToString())).Append('\t').Append(TypeOf(item.Value)).Append('\t');
			text.Append(Escape(Convert.ToString(item.Value, CultureInfo.InvariantCulture))).Append('\n');
		}

		string content = text.ToString();
		if (useEncryption)
			content = encryptedHeader + "\n" + Convert.ToBase64String(Scramble(Encoding.UTF8.GetBytes(content)));

		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath + ".tmp", content);
		File.Move(FilePath + ".tmp", FilePath, true);
		Debug.Log("Saved data (" + reason + ")");
	}

	/// <summary>
	/// Forgets the keys in memory, so the next use reads the file again.
	/// </summary>
	internal static void Reset(){
		hashtable = null;
	}

	static void Set(string key, object value){
		Load();
		hashtable[key] = value;
	}

	static object Get(string key){
		Load();
		return hashtable[key];
	}

	static void Load(){
		if (hashtable != null)
			return;

		hashtable = new Hashtable();
		if (!File.Exists(FilePath))
			return;

		string content = File.ReadAllText(FilePath);
		if (content.StartsWith(encryptedHeader + "\n"))
			content = Encoding.UTF8.GetString(Scramble(Convert.FromBase64String(content.Substring(encryptedHeader.Length + 1).Trim())));

		foreach (string line in content.Split('\n')){
			string[] parts = line.Split('\t');
			if (parts.Length != 3)
				continue;
			string value = Unescape(parts[2]);
			switch (parts[1]){
			case "i": hashtable[Unescape(parts[0])] = int.Parse(value, CultureInfo.InvariantCulture); break;
			case "l": hashtable[Unescape(parts[0])] = long.Parse(value, CultureInfo.InvariantCulture); break;
			case "f": hashtable[Unescape(parts[0])] = float.Parse(value, CultureInfo.InvariantCulture); break;
			case "b": hashtable[Unescape(parts[0])] = bool.Parse(value); break;
			default: hashtable[Unescape(parts[0])] = value; break;
			}
		}
	}

	static string TypeOf(object value){
		if (value is int) return "i";
		if (value is long) return "l";
		if (value is float) return "f";
		if (value is bool) return "b";
		return "s";
	}

	static string Escape(string text){
		return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	static string Unescape(string text){
		StringBuilder result = new StringBuilder();
		for (int i = 0; i < text.Length; i++){
			if (text[i] == '\\' && i + 1 < text.Length){
				i++;
				result.Append(text[i] == 't' ? '\t' : text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i]);
			}
			else
				result.Append(text[i]);
		}
		return result.ToString();
	}

	// XOR with the secret: applied twice it gives the bytes back.
	static byte[] Scramble(byte[] bytes){
		byte[] key = Encoding.UTF8.GetBytes(secret);
		for (int i = 0; i < bytes.Length; i++)
			bytes[i] ^= key[i % key.Length];
		return bytes;
	}
}
