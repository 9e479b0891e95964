using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The revive screen, the end of a run, and powerups on the course.</summary>
public class ReviveAndPowerupTests
{
	static GameManager GM { get { return GameManager.SharedInstance(); } }

	static Play Start(params string[] save)
	{
		Random.Seed(1);
		return new Play(Play.SaveWith(new[] { "tutorial b False" }.Concat(save).ToArray()));
	}

	/// <summary>Runs on until the screen is the one given (at most half a minute); what it printed.</summary>
	static string Until(Play p, UIManager.UIGroup screen)
	{
		string s = "";
		for (int i = 0; i < 300 && UIManager.instance.currentUI != screen; i++) {
			s += p.Run("wait 0.1");
		}
		return s;
	}

	/// <summary>Plays on past the blinking of a revive, hits a wall and waits for what follows.</summary>
	static string Die(Play p)
	{
		return p.Run("wait 4", "press PlayerController.Kill WALL", "wait 2.5");
	}

	static float Bar()
	{
		return UIManager.instance.deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition.x;
	}

	[Fact]
	public void ADeathRunsOneUnskippedBarAndTheEndTakesTheHeartDown()
	{
		Play p = Start("totalDiamonds i 5", "reviveCount i 1");
		string s = p.Run("press UIManager.Play") + Die(p);
		Assert.Equal(UIManager.UIGroup.dead, UIManager.instance.currentUI);
		Assert.Single(Regex.Matches(s, "Analytics: screen dead"));
		// Two taps, a diamond revive, and the next death's bar starts from the whole revive time.
		p.Run("press UIManager.SkipReviveBar", "press UIManager.SkipReviveBar", "press UIManager.Revive", "wait 4", "press PlayerController.Kill WALL");
		Until(p, UIManager.UIGroup.dead);
		p.Run("wait 1");
		Assert.InRange(Bar(), 290f, 340f);
		// The bar runs out with the revive time.
		p.Run("wait 2.8");
		Assert.InRange(Bar(), 0f, 40f);
		s = p.Run("wait 0.5", "show");
		Assert.Contains("screen: endLevel", s);
		Assert.False(UIManager.instance.groupSingleUse.activeSelf);
		Assert.DoesNotContain("inventoryText", s);
	}

	[Fact]
	public void DiamondRevivesStopAtTheirLimitAndAHeartNeedsStock()
	{
		// Past the three diamond revives, a heart in stock keeps the dead screen, without the diamond button.
		Play p = Start("totalDiamonds i 50", "reviveCount i 1");
		p.Run("press UIManager.Play");
		for (int i = 0; i < 3; i++) {
			Die(p);
			p.Run("press UIManager.Revive");
		}
		string s = Die(p) + p.Run("show");
		Assert.Contains("screen: dead", s);
		Assert.False(UIManager.instance.deadButtonReviveDiamond.gameObject.activeSelf);
		Assert.False(UIManager.instance.deadButtonReviveVideo.gameObject.activeSelf);
		Assert.Contains("inventoryText: 1", s);
		Assert.DoesNotContain("deadTextReviveCost", s);
		Assert.Equal(0, GM.currentDiamondRevivesLeft);
		// Without a heart in stock the run ends; a bomb in stock keeps the dead screen, and carries the run on.
		foreach (string bombs in new[] { "0", "1" }) {
			p = Start("totalDiamonds i 50", "bombCount i " + bombs);
			p.Run("press UIManager.Play");
			for (int i = 0; i < 3; i++) {
				Die(p);
				p.Run("press UIManager.Revive");
			}
			s = Die(p) + p.Run("show");
			Assert.Contains(bombs == "0" ? "screen: endLevel" : "screen: dead", s);
		}
		Assert.Contains("inventoryText: 1", s);
		Assert.Equal(Powerup.singleUseType.BOMB, UIManager.instance.inGameSingleUseItems[0].singleUseType);
		Assert.Contains("screen: inGame", p.Run("press SingleUseItem.Use", "wait 1", "show"));
		Assert.Equal(0, ShopManager.instance.BombCount);
	}

	[Fact]
	public void APowerupEndedByDeathLeavesNoStatusBarAfterTheRevive()
	{
		Play p = Start("totalDiamonds i 5", "magnetLevel i 1", "magnetProc f 1", "boostProc f 0", "tempShieldProc f 0", "coinsx2PowerupProc f 0");
		p.Run("press UIManager.Play");
		for (int i = 0; i < 100 && !GM.IsMagnetActive; i++) {
			p.Run("wait 0.1");
		}
		Assert.Contains(UIManager.instance.inGamePowerupStatuses, b => b.gameObject.activeInHierarchy);
		p.Run("press PlayerController.Kill WALL");
		Until(p, UIManager.UIGroup.dead);
		p.Run("press UIManager.Revive");
		Assert.Equal(UIManager.UIGroup.inGame, UIManager.instance.currentUI);
		Assert.DoesNotContain(UIManager.instance.inGamePowerupStatuses, b => b.gameObject.activeInHierarchy);
	}

	static bool OnTheCourse(Powerup.powerupType t)
	{
		return GM.poolManagerItems.powerups.Any(x => x.currentPowerupType == t && x.gameObject.activeInHierarchy && !x.isPicked);
	}

	[Fact]
	public void PowerupsKeepComingAndAPurchasePlacesTheNewLevel()
	{
		// Every chance at 1: after the first ones, powerups still come further down the course.
		Play p = Start("magnetLevel i 1", "magnetProc f 1", "boostProc f 1", "tempShieldProc f 1", "coinsx2PowerupProc f 1");
		GM.ForcedInvincibility = true;
		p.Run("press UIManager.Play");
		bool later = false;
		for (int i = 0; i < 20 && !later; i++) {
			p.Run("wait 1");
			later = GM.poolManagerItems.powerups.Any(x => x.gameObject.activeInHierarchy && !x.isPicked && x.transform.position.z > 300);
		}
		Assert.True(later);
		// Two magnet levels bought in one shop visit: a magnet is on the course after each.
		Random.Seed(10);
		p = new Play(Play.SaveWith("tutorial b False", "totalCoins i 100000", "magnetLevel i 1"));
		p.Run("press UIManager.ShowShop");
		for (int level = 2; level <= 3; level++) {
			p.Run("press ShopPowerup.BuyMagnet");
			Assert.Equal(level, GM.MagnetLevel);
			Assert.True(OnTheCourse(Powerup.powerupType.MAGNET));
		}
	}
}
