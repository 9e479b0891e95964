// Stands in for the ad service as the game calls it (AdManager, a MonoBehaviour singleton the scene
// holds): rewarded videos are always available and a requested one counts as watched, calling back
// UIManager.ReviveAdComplete or DiamondAdComplete a frame later; interstitial and menu ads show nothing
// and are reported.
using System;
using System.Collections;
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public enum VideoRewardSource { revive, freeDiamond }

	public static AdManager Instance;

	/// <summary>Kept for the game, which saves and loads them (ticks of the local time, -1 for never).</summary>
	public long lastPurchaseDate = -1;
	public long lastVideoDate = -1;

	bool menuOpened;

	void Awake()
	{
		Instance = this;
	}

	public bool IsVideoAvalaible(VideoRewardSource source)
	{
		return true;
	}

	public void ShowRewardVideo(VideoRewardSource source)
	{
		EngineHost.Report("Ads: rewarded video for " + source + " played (no ad here) and counted as watched");
		lastVideoDate = DateTime.Now.Ticks;
		StartCoroutine(VideoWatched(source));
	}

	IEnumerator VideoWatched(VideoRewardSource source)
	{
		yield return null;
		if (source == VideoRewardSource.revive)
			UIManager.instance.ReviveAdComplete();
		else
			UIManager.instance.DiamondAdComplete();
	}

	public void ShowInterstitial()
	{
		EngineHost.Report("Ads: interstitial asked for; none shown (no ad here)");
	}

	/// <summary>True on the first menu opening of this run, when the game shows no menu ad.</summary>
	public bool FirstOpeningAd()
	{
		bool first = !menuOpened;
		menuOpened = true;
		return first;
	}

	public void ShowMenuAd()
	{
		EngineHost.Report("Ads: menu ad asked for; none shown (no ad here)");
	}
}
