using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Coins and diamonds, the magnet, the powerups and the single-use items.</summary>
public class PickupTests
{
	// A player past the tutorial; spawn chances by hand so that only the powerup under test shows.
	static Play Start(params string[] save)
	{
		UnityEngine.Random.Seed(1);
		return new Play(Play.SaveWith(new[] { "tutorial b False", "magnetProc f 0", "boostProc f 0", "tempShieldProc f 0", "coinsx2PowerupProc f 0" }.Concat(save).ToArray()));
	}

	static PowerupStatus Bar(Powerup.powerupType t)
	{
		return UIManager.instance.inGamePowerupStatuses.FirstOrDefault(s => s.isActive && s.type == t && s.gameObject.activeInHierarchy);
	}

	// Runs the game until the condition holds (at most 10 seconds); what it printed.
	static string Until(Play p, System.Func<bool> f)
	{
		string s = "";
		for (int i = 0; i < 50 && !f(); i++) {
			s += p.Run("wait 0.2");
		}
		return s;
	}

	static string Waits(Play p, int n, float s)
	{
		return string.Concat(Enumerable.Range(0, n).Select(i => p.Run("wait " + s, "show")));
	}

	[Fact]
	public void CoinsAndADiamondArePickedAndKeptAtTheEndOfTheRun()
	{
		// A sure magnet, but not bought: none shows.
		Play p = Start("magnetProc f 1");
		GameManager gm = GameManager.SharedInstance();
		string s = p.Run("press UIManager.Play") + Waits(p, 9, 1);
		Assert.DoesNotContain(gm.poolManagerItems.powerups, x => x.currentPowerupType == Powerup.powerupType.MAGNET && x.gameObject.activeSelf);
		Assert.Contains("It's so shiny", s);
		Assert.Equal(1, gm.TotalDiamonds);
		Assert.True(gm.TotalCoins > 5);
		Assert.Contains("inGameTextCoins: " + gm.TotalCoins, p.Run("show"));
		s = p.Run("press PlayerController.Kill WALL", "wait 9", "show");
		Assert.Contains("screen: endLevel", s);
		int coins = gm.TotalCoins;
		Assert.DoesNotContain("error:", s);
		new Play(p.save);
		Assert.Equal(coins, GameManager.SharedInstance().TotalCoins);
		Assert.Equal(1, GameManager.SharedInstance().TotalDiamonds);
	}

	[Fact]
	public void TheMagnetPullsCoinsForItsLevelsTimeAndBlinksAtTheEnd()
	{
		Play p = Start("magnetLevel i 2", "magnetProc f 1");
		GameManager gm = GameManager.SharedInstance();
		p.Run("press UIManager.Play");
		Until(p, () => gm.IsMagnetActive);
		Assert.NotNull(Bar(Powerup.powerupType.MAGNET));
		PlayerController carrier = gm.magnet.carryingPlayer;
		Assert.True(carrier.magnet.GetComponent<MeshRenderer>().enabled);
		// The carrier steps onto the left runner, out of the middle lane's obstacles.
		p.Run("tap middle", "swipe left", "wait 1");
		// Coins are pulled off the spots they were laid on (z 10, 15 ... on their track) to the player.
		Assert.Contains(EngineHost.objects.Where(g => g && !g.asset && g.activeInHierarchy).Select(g => g.GetComponent<Coin>()).Where(c => c), c => c.type == Coin.coinType.COIN && Mathf.Abs(c.transform.localPosition.z % 5) > 0.01f);
		// Level 2: 10 + 2 seconds, blinking from 2 seconds before the end.
		p.Run("wait 9.5");
		Assert.True(gm.IsMagnetActive);
		Assert.True(carrier.magnet.GetComponent<IntermittentEffect>().isIntermittent);
		p.Run("wait 2");
		Assert.False(gm.IsMagnetActive);
		Assert.Null(Bar(Powerup.powerupType.MAGNET));
		string s = p.Run("wait 1", "show");
		Assert.False(carrier.magnet.GetComponent<MeshRenderer>().enabled);
		Assert.DoesNotContain("error:", s);
	}

	[Theory]
	[InlineData(0, Powerup.powerupType.BOOSTMG1)]
	[InlineData(1, Powerup.powerupType.BOOSTMG2)]
	[InlineData(3, Powerup.powerupType.BOOSTMG4)]
	public void EachMinigamesBoostCarriesThePlayerAlongItsCoinTrail(int minigame, Powerup.powerupType boost)
	{
		Play p = Start("currentMinigame i " + minigame, "firstMinigameEver i " + minigame, "boostProc f 1");
		GameManager gm = GameManager.SharedInstance();
		p.Run("press UIManager.Play");
		Until(p, () => gm.IsBoostActive);
		p.Run("wait 1");
		Assert.Equal((GameManager.minigameType)minigame, gm.currentMinigameType);
		Assert.True(gm.IsBoostActive);
		Assert.NotNull(Bar(boost));
		Assert.True(gm.currentMinigameManager.players[0].transform.position.y > 5);
		Assert.NotEmpty(gm.coinPath.path);
		int coins = gm.TotalCoins;
		string s = p.Run("wait 3.1", "show");
		Assert.False(gm.IsBoostActive);
		Assert.Null(Bar(boost));
		Assert.True(gm.TotalCoins >= coins + 10);
		Assert.Contains("They're all mine", s);
		// Landed, the middle runner or the bike jumps the obstacle or hole ahead.
		if (minigame < 3)
			p.Run("tap middle", "wait 0.3", "swipe up");
		p.Run("wait 1.5");
		Assert.True(gm.currentMinigameManager.players[0].transform.position.y < 1);
		Assert.Equal(GameManager.gameState.PLAYING, gm.currentGameState);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void TheShieldAbsorbsOneHit()
	{
		Play p = Start("tempShieldProc f 1");
		GameManager gm = GameManager.SharedInstance();
		GameObject shield = gm.minigame01Manager.players[0].shield;
		string s = p.Run("press UIManager.Play") + Until(p, () => gm.IsTemporaryShieldActive);
		Assert.NotNull(Bar(Powerup.powerupType.SHIELD));
		Assert.True(shield.GetComponent<MeshRenderer>().enabled);
		s += p.Run("press PlayerController.Kill WALL", "show");
		Assert.Contains("Lucky you", s);
		Assert.False(gm.IsTemporaryShieldActive);
		Assert.Null(Bar(Powerup.powerupType.SHIELD));
		Assert.False(shield.GetComponent<MeshRenderer>().enabled);
		Assert.DoesNotContain("error:", s);
		Assert.Equal(GameManager.gameState.PLAYING, gm.currentGameState);
		// The next hit, once the blinking is over, kills.
		p.Run("wait 3.5", "press PlayerController.Kill WALL");
		Assert.Equal(GameManager.gameState.DEAD, gm.currentGameState);
	}

	[Fact]
	public void CoinsX2DoublesEveryCoinForItsTime()
	{
		Play p = Start("coinsx2PowerupProc f 1", "coinsx2Level i 1");
		GameManager gm = GameManager.SharedInstance();
		p.Run("press UIManager.Play");
		Until(p, () => gm.IsCoinsx2PowerupActive);
		Assert.NotNull(Bar(Powerup.powerupType.COINSX2));
		int coins = gm.TotalCoins;
		// The middle runner jumps the obstacle ahead and picks the coins after it.
		p.Run("wait 0.6", "tap middle", "swipe up", "wait 1.5");
		Assert.True(gm.TotalCoins > coins);
		Assert.Equal(0, (gm.TotalCoins - coins) % 2);
		// Level 1: 10 seconds, stepped aside from the obstacles onto the left runner.
		p.Run("tap middle", "swipe left", "wait 8");
		Assert.False(gm.IsCoinsx2PowerupActive);
		Assert.Null(Bar(Powerup.powerupType.COINSX2));
		Assert.Equal(GameManager.gameState.PLAYING, gm.currentGameState);
	}

	[Fact]
	public void SingleUseItemsLaunchReviveAndBombFromStock()
	{
		Play p = Start("boostCount i 1", "superBoostCount i 1", "doubleCoinsCount i 1", "reviveCount i 1", "bombCount i 1");
		GameManager gm = GameManager.SharedInstance();
		SingleUseItem[] items = UIManager.instance.inGameSingleUseItems;
		string s = p.Run("press UIManager.Play", "show");
		Assert.Equal(3, s.Split("inventoryText: 1").Length - 1);
		// The head start (first button): 500 m of flight for 150 m of the partial score; the super one leaves.
		p.Run("press SingleUseItem.Use");
		Assert.True(gm.isInitialBoostActive);
		Assert.Equal(-150f, gm.PartialScore);
		Assert.Equal(0, ShopManager.instance.BoostCount);
		Assert.Equal(1, ShopManager.instance.SuperBoostCount);
		items[2].Use();
		Assert.True(gm.IsCoinsx2Active);
		Assert.Equal(0, ShopManager.instance.DoubleCoinsCount);
		// Dead: the heart and the bomb are offered; the heart revives.
		s = p.Run("wait 3", "press PlayerController.Kill WALL", "wait 3", "show");
		Assert.Contains("screen: dead", s);
		Assert.Equal(2, s.Split("inventoryText: 1").Length - 1);
		p.Run("press SingleUseItem.Use");
		Assert.Equal(GameManager.gameState.PLAYING, gm.currentGameState);
		Assert.Equal(0, ShopManager.instance.ReviveCount);
		Assert.True(gm.IsCoinsx2Active);
		// Dead again: only the bomb is left; it clears the way.
		s = p.Run("wait 4", "press PlayerController.Kill WALL", "wait 3", "show");
		Assert.Equal(1, s.Split("inventoryText: 1").Length - 1);
		p.Run("press SingleUseItem.Use");
		Assert.True(gm.isBombBoostActive);
		Assert.Equal(0, ShopManager.instance.BombCount);
		// An item out of stock does nothing.
		s = p.Run("wait 4", "press PlayerController.Kill WALL", "wait 3", "show");
		Assert.DoesNotContain("inventoryText", s);
		items[0].Show(Powerup.singleUseType.BOMB, 0);
		items[0].Use();
		Assert.Equal(GameManager.gameState.DEAD, gm.currentGameState);
		Assert.DoesNotContain("error:", s);
	}
}
