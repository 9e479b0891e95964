/*
 * Drives the shop through Play: each test builds a save folder from save lines, starts the game on
 * it, presses UI handlers by name and reads the screen text that "show" returns, along with the
 * GameManager and UIManager singletons. Shop opens the shop and one section so a test starts
 * there. Coin and diamond totals are checked as worked differences from the starting save, and a
 * new Play on the same folder checks what was written. Store purchases are refused until
 * InAppManager.paidForTests is set, and granted while it is.
 */
using System.IO;
using Xunit;

/// <summary>The shop, tried as a player would: each section, buys with coins, diamonds and the store stand-in.</summary>
public class ShopTests
{
	/// <summary>
	/// Read on each use rather than cached in a field, so each access returns whatever instance
	/// SharedInstance gives at that moment.
	/// </summary>
	static GameManager gm { get { return GameManager.SharedInstance(); } }
	static UIManager ui { get { return UIManager.instance; } }

	/// <summary>
	/// Starts a game on a save made from the given lines, opens the shop, then the section named by
	/// its UIManager handler, such as ShowShopPowerups. The half-second waits give each opening
	/// time to run before the test presses anything.
	/// </summary>
	static Play Shop(string section, params string[] save)
	{
		Play p = new Play(Play.SaveWith(save));
		p.Run("press UIManager.ShowShopWithAnimation true", "wait 0.5", "press UIManager." + section + " true", "wait 0.5");
		return p;
	}

	[Fact]
	public void TheShopOpensEachSectionAndGoesBack()
	{
		// Each save line gives a key, a one-letter type and a value.
		Play p = new Play(Play.SaveWith("tutorial b False", "totalCoins i 1234", "totalDiamonds i 7"));
		string s = p.Run("press UIManager.ShowShopWithAnimation true", "wait 0.5", "show");
		Assert.Contains("screen: shopMain", s);
		// 1234 coins are shown with a thousands separator, as 1,234.
		Assert.Contains("shopTextCoins: 1,234", s);
		Assert.Contains("shopTextDiamonds: 7", s);
		Assert.Contains("inventory: You have: 0", p.Run("press UIManager.ShowShopSingleUse true", "show"));
		Assert.Contains("description: Pulls the coins around you.", p.Run("press UIManager.BackShop", "press UIManager.ShowShopPowerups true", "show"));
		Assert.Contains("screen: shopHats", p.Run("press UIManager.BackShop", "press UIManager.ShowShopHats true", "show"));
		Assert.NotEmpty(ui.shopHatsTextCosmeticTitle.text);
		// Each section is entered from the shop's main screen, so BackShop is pressed first each
		// time.
		Assert.Contains("priceValue: $4.99", p.Run("press UIManager.BackShop", "press UIManager.ShowShopSuperpowers true", "show"));
		s = p.Run("press UIManager.ShowShopCoins true", "show");
		Assert.Contains("screen: shopCoins", s);
		Assert.Contains("shopCoinsCoinsTier1Price: $0.99", s);
		// Back from the coins goes to the section that opened them, then to the shop, then out.
		Assert.Contains("screen: shopSuperpowers", p.Run("press UIManager.BackShop", "show"));
		Assert.Contains("screen: shopMain", p.Run("press UIManager.BackShop", "show"));
		// ExitShop gets a second to run, and the common shop group must be hidden once the main
		// screen shows.
		s = p.Run("press UIManager.ExitShop", "wait 1", "show");
		Assert.Contains("screen: main", s);
		Assert.False(ui.groupShopCommon.activeSelf);
		Assert.DoesNotContain("error:", s);
	}

	[Fact]
	public void APowerupLevelIsBoughtUpToTheTopAndNotWithoutCoins()
	{
		// Magnet starts at level 4 and its next level costs 32,000, so 32,400 leaves 400; the
		// first shield level then takes 200, leaving the 200 checked below.
		Play p = Shop("ShowShopPowerups", "tutorial b False", "totalCoins i 32400", "magnetLevel i 4");
		ShopPowerup shop = ui.groupShopPowerups.GetComponent<ShopPowerup>();
		Assert.Equal("32,000", shop.magnet.priceValue.text);
		p.Run("press ShopPowerup.BuyMagnet", "press ShopPowerup.BuyShield");
		Assert.Equal(5, gm.MagnetLevel);
		Assert.Equal(1, gm.ShieldLevel);
		Assert.Equal(200, gm.TotalCoins);
		// At level 5 the magnet row swaps its price for a check mark.
		Assert.True(shop.magnet.check.activeSelf);
		Assert.False(shop.magnet.priceGroup.activeSelf);
		Assert.DoesNotContain("priceValue: 32,000", p.Run("show"));
		// The shield's next level is now priced at 2,000.
		Assert.Equal("2,000", shop.shield.priceValue.text);
		// At the top a buy does nothing; without coins the popup shows and nothing changes.
		p.Run("press ShopPowerup.BuyMagnet", "press ShopPowerup.BuyBetterCoins");
		Assert.Equal(5, gm.MagnetLevel);
		Assert.Equal(0, gm.CoinColorLevel);
		Assert.Equal(200, gm.TotalCoins);
		Assert.True(ui.groupNoCoins.activeSelf);
		// quit writes the save, and savegame.txt holds each key, type and value separated by tabs.
		p.Run("quit");
		Assert.Contains("magnetLevel\ti\t5", File.ReadAllText(Path.Combine(p.save, "savegame.txt")));
	}

	[Fact]
	public void AWorldIsBoughtWithCoinsAndSelectedWithDiamonds()
	{
		// With 1,000 metres travelled, Tokyo still needs 14,000 more; the 30,000 coins pay exactly
		// for London, and the 3 diamonds pay for one world selection.
		Play p = Shop("ShowShopPowerups", "tutorial b False", "totalCoins i 30000", "totalDiamonds i 3", "totalDistanceTraveled f 1000");
		ShopPowerup shop = ui.groupShopPowerups.GetComponent<ShopPowerup>();
		Assert.Equal("Metres left to unlock: 14,000", shop.tokyo.inventory.text);
		p.Run("press ShopPowerup.BuyLondon");
		Assert.True(gm.HasLondon);
		// Buying a world also switches to it.
		Assert.Equal(AmbientManager.world.London, AmbientManager.Instance.currentWorld);
		Assert.Equal(0, gm.TotalCoins);
		Assert.True(shop.london.check.activeSelf);
		// Barcelona is offered as Select, and picking it takes the 3 diamonds; London, no longer
		// current, then shows 3 as its price.
		Assert.Equal("Select", shop.barcelona.buyText.text);
		p.Run("press ShopPowerup.BuyBarcelona");
		Assert.Equal(AmbientManager.world.Barcelona, AmbientManager.Instance.currentWorld);
		Assert.Equal(0, gm.TotalDiamonds);
		Assert.Equal("3", shop.london.priceValue.text);
		p.Run("press ShopPowerup.BuyTokyo");
		// With 0 coins and diamonds and Tokyo still locked, the buy is refused and the no-coins
		// popup shows.
		Assert.False(gm.HasTokyo);
		Assert.True(ui.groupNoCoins.activeSelf);
	}

	[Fact]
	public void SingleUseItemsAndMissionsAreBoughtForCoins()
	{
		// The five single-use buys take 13,500 of the 15,500 coins, and unlocking mission 2 takes
		// the last 2,000.
		Play p = Shop("ShowShopSingleUse", "tutorial b False", "totalCoins i 15500");
		ShopSingleUse shop = ui.groupShopSingleUse.GetComponent<ShopSingleUse>();
		p.Run("press ShopSingleUse.BuyBoost", "press ShopSingleUse.BuySuperBoost", "press ShopSingleUse.BuyBomb", "press ShopSingleUse.BuyRevive", "press ShopSingleUse.BuyDoubleCoins");
		foreach (ShopItemInfo item in new[] { shop.boost, shop.superBoost, shop.bomb, shop.revive, shop.doubleCoins }) {
			Assert.Equal("You have: 1", item.inventory.text);
		}
		Assert.Equal(2000, gm.TotalCoins);
		string s = p.Run("press ShopSingleUse.BuyUnlockMission2", "show");
		// Mission 2 is index 1 of activeMissionList, and only it is marked done.
		Assert.True(gm.collectableManager.activeMissionList[1].isDone);
		Assert.False(gm.collectableManager.activeMissionList[0].isDone);
		Assert.True(shop.unlockMission2.check.activeSelf);
		Assert.Equal(0, gm.TotalCoins);
		Assert.DoesNotContain("error:", s);
		// With no coins left, unlocking mission 1 fails and leaves it not done.
		p.Run("press ShopSingleUse.BuyUnlockMission1");
		Assert.False(gm.collectableManager.activeMissionList[0].isDone);
		Assert.True(ui.groupNoCoins.activeSelf);
	}

	[Fact]
	public void TheClawTicketOpensTheClawMachine()
	{
		// The claw ticket takes 2,500 of the 3,000 coins, leaves the shop and puts the game in the
		// HOOK state with one hook coin.
		Play p = Shop("ShowShopSingleUse", "tutorial b False", "totalCoins i 3000");
		string s = p.Run("press ShopSingleUse.BuyHookCoin", "wait 0.5", "show");
		Assert.Contains("screen: hook", s);
		Assert.DoesNotContain("error:", s);
		Assert.Equal(500, gm.TotalCoins);
		Assert.Equal(1, gm.TotalHookCoins);
		Assert.Equal(GameManager.gameState.HOOK, gm.currentGameState);
		Assert.False(ui.groupShopCommon.activeSelf);
	}

	[Fact]
	public void AnOutfitIsBoughtWornInTheNextRunAndSaved()
	{
		Play p = Shop("ShowShopHats", "tutorial b False", "totalCoins i 6000");
		// Smart's third outfit costs 5,600 coins, the second 7 diamonds.
		p.Run("press UIManager.LoadCosmetics 1", "press UIManager.LoadCosmeticInfo 1", "press UIManager.BuyCosmetic");
		Assert.True(ui.groupNoDiamonds.activeSelf);
		// A failed buy leaves Smart in the DEFAULT outfit.
		Assert.Equal(ShopManager.cosmetic.DEFAULT, ShopManager.instance.currentCosmeticSmart);
		p.Run("press UIManager.HideNoDiamonds", "press UIManager.LoadCosmeticInfo 2", "press UIManager.BuyCosmetic");
		Assert.Equal(400, gm.TotalCoins);
		Assert.True(ui.shopHatsImageCheck.activeSelf);
		// Owned outfits are selected for nothing.
		p.Run("press UIManager.LoadCosmeticInfo 0", "press UIManager.BuyCosmetic", "press UIManager.LoadCosmeticInfo 2", "press UIManager.BuyCosmetic");
		// Selecting the owned default outfit and then outfit 2 costs nothing; coins stay at 400
		// and ROCKER becomes current.
		Assert.Equal(400, gm.TotalCoins);
		Assert.Equal(ShopManager.cosmetic.ROCKER, ShopManager.instance.currentCosmeticSmart);
		// After leaving the shop a run starts, and Smart's runner must wear ROCKER.
		string s = p.Run("press UIManager.BackShop", "wait 1", "press UIManager.Play", "wait 2", "show");
		Assert.Contains("screen: inGame", s);
		Assert.Contains(gm.minigame01Manager.players, pc => pc.currentCharacter == PlayerController.character.SMART && pc.currentCosmetic == ShopManager.cosmetic.ROCKER);
		// A new Play on the same save folder loads again, checking that ownership and the chosen
		// outfit were saved.
		new Play(p.save);
		Assert.True(ShopManager.instance.tableCosmetics["SMART_ROCKER"].owned);
		Assert.Contains(gm.minigame01Manager.players, pc => pc.currentCharacter == PlayerController.character.SMART && pc.currentCosmetic == ShopManager.cosmetic.ROCKER);
	}

	[Fact]
	public void StorePurchasesAreRefusedUnpaidAndGrantedWhenPaid()
	{
		// With only 100 coins and no diamonds, any change in the totals below comes from a granted
		// store purchase.
		Play p = Shop("ShowShopSuperpowers", "tutorial b False", "totalCoins i 100");
		ShopOffer offer = ui.endLevelGroupOffer.GetComponent<ShopOffer>();
		offer.FillDataSuperPower(ShopManager.superPower.MEDALLION, true);
		// The end-of-run offer card, as ShowEndLevel fills it.
		offer.Buy();
		// Unpaid, each of these store buys is refused: the error popup shows, the buying popup is
		// gone, restore reports nothing, and the totals stay at 100 coins and 0 diamonds.
		string s = p.Run("press ShopSuperpowers.BuyMidas", "press ShopSuperpowers.BuyUnlockWorlds", "press UIManager.BuyCoins 1", "press UIManager.BuyDiamonds 1", "press UIManager.RestorePurchases");
		Assert.Contains("* Store: purchase of superpower_doublecoins ($4.99) refused", s);
		Assert.Contains("* Store: purchase of coins_tier1 ($0.99) refused", s);
		Assert.Contains("nothing restored", s);
		Assert.True(ui.groupPopupBuyingError.activeSelf);
		Assert.False(ui.groupPopupBuying.activeSelf);
		Assert.False(gm.HasMidas || gm.HasMedallion || gm.HasUnlockWorlds);
		Assert.Equal(100, gm.TotalCoins);
		Assert.Equal(0, gm.TotalDiamonds);
		// paidForTests is static, so it is reset in finally even if a press throws; if it were
		// left set, later tests would have purchases granted.
		InAppManager.paidForTests = true;
		try {
			offer.Buy();
			p.Run("press ShopSuperpowers.BuyMidas", "press ShopSuperpowers.BuyUnlockWorlds", "press UIManager.BuyCoins 1", "press UIManager.BuyDiamonds 1");
		}
		finally {
			InAppManager.paidForTests = false;
		}
		ShopSuperpowers shop = ui.groupShopSuperpowers.GetComponent<ShopSuperpowers>();
		Assert.True(gm.HasMidas && gm.HasMedallion && gm.HasUnlockWorlds);
		Assert.True(shop.midas.check.activeSelf);
		// Once the offer card is paid for, the end-level share group shows.
		Assert.True(ui.endLevelGroupShare.activeSelf);
		// Paid, the coin and diamond tiers raise the totals from 100 to 9,100 coins and from 0 to
		// 10 diamonds.
		Assert.Equal(9100, gm.TotalCoins);
		Assert.Equal(10, gm.TotalDiamonds);
		// Reloading the save keeps the superpowers and the coins.
		new Play(p.save);
		Assert.True(gm.HasMidas && gm.HasMedallion && gm.HasUnlockWorlds);
		Assert.Equal(9100, gm.TotalCoins);
	}

	[Fact]
	public void FreeCurrencyComesFromTheVideoAndTheFollowsOnce()
	{
		// The save has no coins or diamonds, so the video and the two follows together account for
		// the 2 diamonds and 600 coins.
		Play p = Shop("ShowShopCoins", "tutorial b False");
		string s = p.Run("press UIManager.GetCoinsShowVideo", "press UIManager.GetCoinsFollowFB", "press UIManager.GetCoinsFollowTW", "show");
		Assert.Contains("* Ads: rewarded video for freeDiamond", s);
		Assert.Contains("* URL opened: https://www.facebook.com/", s);
		Assert.Contains("* URL opened: https://twitter.com/", s);
		Assert.Equal(2, gm.TotalDiamonds);
		Assert.Equal(600, gm.TotalCoins);
		// The follow offers are gone once given.
		Assert.False(ui.shopCoinsWrapperFB.activeSelf);
		Assert.False(ui.shopCoinsWrapperTW.activeSelf);
		// The FB coin amount no longer appears in the shown screen text.
		Assert.DoesNotContain("shopCoinsCoinsFBAmount", s);
		Assert.True(ui.shopCoinsWrapperVideo.activeSelf);
	}
}
