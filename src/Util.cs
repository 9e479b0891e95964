using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Formatting and platform helpers shared by the UI, the missions and the social managers.
/// </summary>
public static class Util {

	// Culture of the current language; SettingsManager sets it whenever the language changes.
	public static CultureInfo currentCulture = new CultureInfo("en-US");

	// Mission IDs are sent to analytics with this many digits ("007").
	public static int PadSizeMission = 3;

	// 24 hours in milliseconds, the unit of the notification plugin's due time.
	public static long delay24h = 24L * 60L * 60L * 1000L;

	// Languages the game has, as UIManager.UpdateFlag names them.
	static string[] languages = {"es-ES", "en-US", "pt-BR", "zh-CN", "de-DE", "fr-FR", "it-IT", "ja-JP", "ko-KR", "ru-RU"};

	/// <summary>
	/// Groups thousands as the current language does: 12500 is "12,500" in English and "12.500" in
	/// Spanish. Up to two decimals are kept when there are any.
	/// </summary>
	public static string FormatLocalizedNumber(float number){
		return number.ToString("#,0.##", currentCulture);
	}

	/// <summary>
	/// Scores are whole metres, 1234.8 shows as "1,234". With units, the metre sign follows: "1,234m".
	/// </summary>
	public static string FormatScore(float score, bool units = false){
		string text = Mathf.FloorToInt(score).ToString("#,0", currentCulture);
		if (units)
			return text + "m";
		return text;
	}

	public static string FormatDiamonds(int diamonds){
		return diamonds.ToString("#,0", currentCulture);
	}

	/// <summary>
	/// Seconds as hours:minutes:seconds, 3725 gives "1:02:05". Hours are not wrapped into days.
	/// </summary>
	public static string FormatTime(float seconds){
		TimeSpan time = TimeSpan.FromSeconds(seconds);
		return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
	}

	public static string PadWithZeros(int number, int size){
		return number.ToString().PadLeft(size, '0');
	}

	/// <summary>
	/// The Facebook and leaderboard servers are always reachable from this build.
	/// </summary>
	public static bool IsInternetAvalaible(){
		return true;
	}

	/// <summary>
	/// Full names are shortened to fit the leaderboard rows: "John Smith" gives "John S.", a single
	/// name stays as it is.
	/// </summary>
	public static string ParseFacebookUserName(string userName){
		string[] parts = userName.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < 2)
			return userName.Trim();
		return parts[0] + " " + parts[parts.Length - 1][0] + ".";
	}

	/// <summary>
	/// Single sign-on only exists with the Facebook app on the device; this build has none, so login
	/// always goes through the web dialog and there is nothing to suppress.
	/// </summary>
	public static void SetSupress_SSO(){
	}

	/// <summary>
	/// The device language mapped to one of the game's languages by its two letters ("fr" gives
	/// "fr-FR"). English is the default.
	/// </summary>
	public static string GetDeviceLang(){
		string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		foreach (string code in languages){
			if (code.StartsWith(lang + "-"))
				return code;
		}
		return "en-US";
	}

	public static void ChangeLayersRecursively(Transform trans, string layerName){
		trans.gameObject.layer = LayerMask.NameToLayer(layerName);
		for (int i = 0; i < trans.childCount; i++)
			ChangeLayersRecursively(trans.GetChild(i), layerName);
	}
}
