// Stands in for the Google Analytics plug-in (GoogleAnalytics.Client, GoogleAnalytics.shouldGoBackground):
// no network; each hit the game sends is reported instead.
using UnityEngine;

public class GoogleAnalytics
{
	public static readonly GoogleAnalytics Client = new GoogleAnalytics();
	/// <summary>Written by the game around sign-in dialogs; nothing here reads it.</summary>
	public static bool shouldGoBackground = true;

	GoogleAnalytics()
	{
	}

	public void SendEventHit(string category, string action, string label)
	{
		SendEventHit(category, action, label, -1);
	}

	/// <summary>A value below 0 means the event carries no value.</summary>
	public void SendEventHit(string category, string action, string label, int value)
	{
		EngineHost.Report("Analytics: event " + category + " / " + action + (string.IsNullOrEmpty(label) ? string.Empty : " / " + label) + (value < 0 ? string.Empty : " = " + value));
	}

	public void SendExceptionHit(string description, bool isFatal)
	{
		EngineHost.Report("Analytics: " + (isFatal ? "fatal " : string.Empty) + "exception " + description);
	}

	public void SendScreenHit(string screenName)
	{
		EngineHost.Report("Analytics: screen " + screenName);
	}
}
