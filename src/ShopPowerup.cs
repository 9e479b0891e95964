/*
 * Draws and drives the upgrade shop panel: five levelled powerups and four worlds, each shown
 * through a ShopItemInfo row. FillData draws every row from GameManager levels, world ownership
 * and the current world, with prices from ShopManager. Each Buy method calls the matching
 * ShopManager purchase and then redraws the rows it affects, so the display follows whatever state
 * the purchase left behind.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class ShopPowerup : MonoBehaviour
{
  public ShopItemInfo magnet;
  public ShopItemInfo shield;
  public ShopItemInfo boost;
  public ShopItemInfo doubleCoins;
  public ShopItemInfo betterCoins;
  public ShopItemInfo barcelona;
  public ShopItemInfo london;
  public ShopItemInfo tokyo;
  public ShopItemInfo moscow;

  /// <summary>
  /// Draws each row in turn. The per-row methods are public, so a single row can be redrawn after a
  /// purchase.
  /// </summary>
  public void FillData()
  {
    FillDataMagnet();
    FillDataShield();
    FillDataBoost();
    FillDataDoubleCoins();
    FillDataBetterCoins();
    FillDataAmbients();
  }

  public void FillDataMagnet()
  {
    // Switches on the first MagnetLevel toggles, so the level array must hold at least as many
    // toggles as the level. Toggles above the level are not touched and keep their earlier state.
    for (int i = 0; i < GameManager.SharedInstance().MagnetLevel; i++)
    {
      magnet.level[i].isOn = true;
    }
    magnet.description.text = ShopManager.instance.GetDescriptionPowerup(Powerup.powerupType.MAGNET);
    // At or above maxPowerupLevel the row shows only the check mark; below it, the row shows the
    // next price from ShopManager.
    if (GameManager.SharedInstance().MagnetLevel >= GameManager.SharedInstance().maxPowerupLevel)
    {
      magnet.check.SetActive(true);
      magnet.priceGroup.SetActive(false);
      magnet.buyButton.SetActive(false);
    }
    else
    {
      magnet.SetPrice(ShopManager.instance.GetPricePowerup(Powerup.powerupType.MAGNET));
    }
  }
  public void FillDataShield()
  {
    // Follows the magnet pattern: level toggles, then the description, then either the maxed check
    // or the next price.
    for (int i = 0; i < GameManager.SharedInstance().ShieldLevel; i++)
    {
      shield.level[i].isOn = true;
    }
    shield.description.text = ShopManager.instance.GetDescriptionPowerup(Powerup.powerupType.SHIELD);

    if (GameManager.SharedInstance().ShieldLevel >= GameManager.SharedInstance().maxPowerupLevel)
    {
      shield.check.SetActive(true);
      shield.priceGroup.SetActive(false);
      shield.buyButton.SetActive(false);
    }
    else
    {
      shield.SetPrice(ShopManager.instance.GetPricePowerup(Powerup.powerupType.SHIELD));
    }
  }
  public void FillDataBoost()
  {
    for (int i = 0; i < GameManager.SharedInstance().BoostLevel; i++)
    {
      boost.level[i].isOn = true;
    }
    // The boost row reads and buys the BOOSTMG1 powerup type.
    boost.description.text = ShopManager.instance.GetDescriptionPowerup(Powerup.powerupType.BOOSTMG1);
    if (GameManager.SharedInstance().BoostLevel >= GameManager.SharedInstance().maxPowerupLevel)
    {
      boost.check.SetActive(true);
      boost.priceGroup.SetActive(false);
      boost.buyButton.SetActive(false);
    }
    else
    {
      boost.SetPrice(ShopManager.instance.GetPricePowerup(Powerup.powerupType.BOOSTMG1));
    }
  }
  public void FillDataDoubleCoins()
  {
    for (int i = 0; i < GameManager.SharedInstance().Coinsx2Level; i++)
    {
      doubleCoins.level[i].isOn = true;
    }
    doubleCoins.description.text = ShopManager.instance.GetDescriptionPowerup(Powerup.powerupType.COINSX2);
    if (GameManager.SharedInstance().Coinsx2Level >= GameManager.SharedInstance().maxPowerupLevel)
    {
      doubleCoins.check.SetActive(true);
      doubleCoins.priceGroup.SetActive(false);
      doubleCoins.buyButton.SetActive(false);
    }
    else
    {
      doubleCoins.SetPrice(ShopManager.instance.GetPricePowerup(Powerup.powerupType.COINSX2));
    }
  }
  public void FillDataBetterCoins()
  {
    // The better-coins row is driven by CoinColorLevel and the COIN_COLOR powerup type.
    for (int i = 0; i < GameManager.SharedInstance().CoinColorLevel; i++)
    {
      betterCoins.level[i].isOn = true;
    }
    betterCoins.description.text = ShopManager.instance.GetDescriptionPowerup(Powerup.powerupType.COIN_COLOR);
    if (GameManager.SharedInstance().CoinColorLevel >= GameManager.SharedInstance().maxPowerupLevel)
    {
      betterCoins.check.SetActive(true);
      betterCoins.priceGroup.SetActive(false);
      betterCoins.buyButton.SetActive(false);
    }
    else
    {
      betterCoins.SetPrice(ShopManager.instance.GetPricePowerup(Powerup.powerupType.COIN_COLOR));
    }
  }

  /// <summary>
  /// Each world row takes one of three states. Owned and current shows the check; owned but not
  /// current shows a select button with the activation price; not owned shows the purchase price.
  /// </summary>
  public void FillDataAmbients()
  {
    //BARCELONA
    if (GameManager.SharedInstance().HasBarcelona && AmbientManager.Instance.currentWorld == AmbientManager.world.Barcelona)
    {
      barcelona.check.SetActive(true);
      barcelona.priceGroup.SetActive(false);
      barcelona.buyButton.SetActive(false);
    }
    else if (GameManager.SharedInstance().HasBarcelona)
    {
      barcelona.check.SetActive(false);
      barcelona.priceGroup.SetActive(true);
      barcelona.buyButton.SetActive(true);
      barcelona.SetPrice(ShopManager.instance.GetPriceWorldActivation(AmbientManager.world.Barcelona));
      barcelona.buyText.text = ScriptLocalization.Get("Shop/T_SHOP_SELECT");
    }
    else
    {
      // When the world is not owned, only the price is set; the check, price group and button keep
      // their visibility as it was.
      barcelona.SetPrice(ShopManager.instance.GetPriceWorld(AmbientManager.world.Barcelona)); 
    }
    //LONDON
    if (GameManager.SharedInstance().HasLondon && AmbientManager.Instance.currentWorld == AmbientManager.world.London)
    {
      london.check.SetActive(true);
      london.priceGroup.SetActive(false);
      london.buyButton.SetActive(false);
      // Owned worlds clear the distance text that is shown while the world is locked.
      london.inventory.text = string.Empty;
    }
    else if(GameManager.SharedInstance().HasLondon)
    {
      london.check.SetActive(false);
      london.priceGroup.SetActive(true);
      london.buyButton.SetActive(true);
      london.SetPrice(ShopManager.instance.GetPriceWorldActivation(AmbientManager.world.London));
      london.buyText.text = ScriptLocalization.Get("Shop/T_SHOP_SELECT");
      london.inventory.text = string.Empty;
    }
    else
    {
      london.SetPrice(ShopManager.instance.GetPriceWorld(AmbientManager.world.London));
      // Shows the localized prefix followed by the remaining distance. With 5000 to unlock and
      // 3200 travelled, Util.FormatScore receives 1800.
      london.inventory.text = ScriptLocalization.Get("Shop/T_SHOP_DISTANCEUNLOCK")+Util.FormatScore(GameManager.SharedInstance().distanceToUnlockLondon-GameManager.SharedInstance().totalDistanceTraveled);
    }
    //TOKYO
    if (GameManager.SharedInstance().HasTokyo && AmbientManager.Instance.currentWorld == AmbientManager.world.Tokyo)
    {
      // Tokyo follows the same three states as London, using its own unlock distance.
      tokyo.check.SetActive(true);
      tokyo.priceGroup.SetActive(false);
      tokyo.buyButton.SetActive(false);
      tokyo.inventory.text = string.Empty;
    }else if (GameManager.SharedInstance().HasTokyo)
    {
      tokyo.check.SetActive(false);
      tokyo.priceGroup.SetActive(true);
      tokyo.buyButton.SetActive(true);
      tokyo.SetPrice(ShopManager.instance.GetPriceWorldActivation(AmbientManager.world.Tokyo));
      tokyo.buyText.text = ScriptLocalization.Get("Shop/T_SHOP_SELECT");
      tokyo.inventory.text = string.Empty;
    }
    else
    {
      tokyo.SetPrice(ShopManager.instance.GetPriceWorld(AmbientManager.world.Tokyo));
      tokyo.inventory.text = ScriptLocalization.Get("Shop/T_SHOP_DISTANCEUNLOCK") + Util.FormatScore(GameManager.SharedInstance().distanceToUnlockTokyo - GameManager.SharedInstance().totalDistanceTraveled);
    }
    //MOSCOW
    if (GameManager.SharedInstance().HasMoscow && AmbientManager.Instance.currentWorld == AmbientManager.world.Moscow)
    {
      // Moscow follows the same three states as London, using its own unlock distance.
      moscow.check.SetActive(true);
      moscow.priceGroup.SetActive(false);
      moscow.buyButton.SetActive(false);
      moscow.inventory.text = string.Empty;
    }else if (GameManager.SharedInstance().HasMoscow)
    {
      moscow.check.SetActive(false);
      moscow.priceGroup.SetActive(true);
      moscow.buyButton.SetActive(true);
      moscow.SetPrice(ShopManager.instance.GetPriceWorldActivation(AmbientManager.world.Moscow));
      moscow.buyText.text = ScriptLocalization.Get("Shop/T_SHOP_SELECT");
      moscow.inventory.text = string.Empty;
    }
    else
    {
      moscow.SetPrice(ShopManager.instance.GetPriceWorld(AmbientManager.world.Moscow));
      moscow.inventory.text = ScriptLocalization.Get("Shop/T_SHOP_DISTANCEUNLOCK") + Util.FormatScore(GameManager.SharedInstance().distanceToUnlockMoscow - GameManager.SharedInstance().totalDistanceTraveled);
    }
  }


  /// <summary>
  /// Redraws only the magnet row right after the purchase call, then closes the shop tutorial
  /// through UIManager.
  /// </summary>
  public void BuyMagnet()
  {
    ShopManager.instance.PurchasePowerupLevel(Powerup.powerupType.MAGNET);
    FillDataMagnet();
    UIManager.DeactivateTutorialShop();
  }
  /// <summary>
  /// Each powerup Buy method pairs one ShopManager purchase call with a redraw of its own row,
  /// whatever the purchase outcome.
  /// </summary>
  public void BuyShield()
  {
    ShopManager.instance.PurchasePowerupLevel(Powerup.powerupType.SHIELD);
    FillDataShield();
  }
  public void BuyBoost()
  {
    ShopManager.instance.PurchasePowerupLevel(Powerup.powerupType.BOOSTMG1);
    FillDataBoost();
  }
  public void BuyDoubleCoins()
  {
    ShopManager.instance.PurchasePowerupLevel(Powerup.powerupType.COINSX2);
    FillDataDoubleCoins();
  }
  public void BuyBetterCoins()
  {
    ShopManager.instance.PurchasePowerupLevel(Powerup.powerupType.COIN_COLOR);
    FillDataBetterCoins();
  }
  /// <summary>
  /// World purchases redraw all four world rows, since the ownership and current-world state that
  /// every row reads may have changed.
  /// </summary>
  public void BuyBarcelona()
  {
    ShopManager.instance.PurchaseWorld(AmbientManager.world.Barcelona);
    FillDataAmbients();
  }
  public void BuyLondon()
  {
    ShopManager.instance.PurchaseWorld(AmbientManager.world.London);
    FillDataAmbients();
  }
  public void BuyTokyo()
  {
    ShopManager.instance.PurchaseWorld(AmbientManager.world.Tokyo);
    FillDataAmbients();
  }
  public void BuyMoscow()
  {
    ShopManager.instance.PurchaseWorld(AmbientManager.world.Moscow);
    FillDataAmbients();
  }

}
