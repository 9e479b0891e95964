// Stands in for the Google Play Game Services plug-in (PlayGameServices, GPGManager events): sign-in
// of the local player succeeds and raises GPGManager.authenticationSucceededEvent; achievements are
// kept in playgames_achievements.txt in the save folder (one id a line) and reported.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
#pragma warning disable CS0067 // never raised: sign-in here does not fail
	public static event Action<string> authenticationFailedEvent;
#pragma warning restore CS0067

	internal static void SignedIn(string playerId)
	{
		if (authenticationSucceededEvent != null)
			authenticationSucceededEvent(playerId);
	}
}

public static class PlayGameServices
{
	/// <summary>The local player's name; the start or a test may set it.</summary>
	internal static string playerName = Environment.UserName;
	/// <summary>The save folder signed in from (the device's account stays signed in for that player).</summary>
	static string signedIn;

	static string AchievementsFile { get { return Path.Combine(Application.persistentDataPath, "playgames_achievements.txt"); } }

	static List<string> Achievements()
	{
		return File.Exists(AchievementsFile) ? new List<string>(File.ReadAllLines(AchievementsFile)) : new List<string>();
	}

	public static bool isSignedIn()
	{
		return signedIn == Application.persistentDataPath;
	}

	public static void authenticate()
	{
		signedIn = Application.persistentDataPath;
		EngineHost.Report("Google Play Games: signed in as " + playerName);
		GPGManager.SignedIn(playerName);
	}

	public static void attemptSilentAuthentication()
	{
		signedIn = Application.persistentDataPath;
		EngineHost.Report("Google Play Games: signed in again as " + playerName + " (silent)");
		GPGManager.SignedIn(playerName);
	}

	public static void signOut()
	{
		signedIn = null;
		EngineHost.Report("Google Play Games: signed out");
	}

	public static void showAchievements()
	{
		List<string> done = Achievements();
		EngineHost.Report("Google Play Games: achievements unlocked (" + done.Count + "): " + string.Join(", ", done));
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		List<string> done = Achievements();
		if (done.Contains(achievementId))
			return;
		File.AppendAllLines(AchievementsFile, new[] { achievementId });
		EngineHost.Report("Google Play Games: achievement unlocked " + achievementId);
	}
}
