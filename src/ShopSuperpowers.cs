/*
 * Draws and drives the superpower shop panel, where each of five one-time purchases is either
 * owned or for sale. Each row reads its Has flag from GameManager and shows the check when owned,
 * or the normal non-offer price from ShopManager otherwise. Buy methods pass a redraw of their own
 * row as the callback to PurchaseSuperPower, so the row changes only when ShopManager invokes that
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class ShopSuperpowers : MonoBehaviour
{
  public ShopItemInfo midas;
  public ShopItemInfo medallion;
  public ShopItemInfo practice;
  public ShopItemInfo noAds;
  public ShopItemInfo unlockWorlds;

  public void FillData()
  {
    FillDataMidas();
    FillDataMedallion();
    FillDataPractice();
    FillDataNoAds();
    FillDataUnlockWorlds();
  }

  private void FillDataMidas()
  {
    // When owned, the price and button are hidden behind the check. The not-owned branch only sets
    // the price and leaves their visibility as it was.
    if (GameManager.SharedInstance().HasMidas)
    {
      this.midas.check.SetActive(true);
      this.midas.priceGroup.SetActive(false);
      this.midas.buyButton.SetActive(false);
    }
    else
    {
      // Passing false selects the normal price rather than the offer price.
      this.midas.SetPrice(ShopManager.instance.GetPriceSuperpower(ShopManager.superPower.MIDAS,false));
    }
  }
  private void FillDataMedallion()
  {
    if (GameManager.SharedInstance().HasMedallion)
    {
      this.medallion.check.SetActive(true);
      this.medallion.priceGroup.SetActive(false);
      this.medallion.buyButton.SetActive(false);
    }
    else
    {
      this.medallion.SetPrice(ShopManager.instance.GetPriceSuperpower(ShopManager.superPower.MEDALLION, false));
    }
  }
  private void FillDataPractice()
  {
    if (GameManager.SharedInstance().HasPractice)
    {
      this.practice.check.SetActive(true);
      this.practice.priceGroup.SetActive(false);
      this.practice.buyButton.SetActive(false);
    }
    else
    {
      this.practice.SetPrice(ShopManager.instance.GetPriceSuperpower(ShopManager.superPower.PRACTICE, false));
    }
  }
  private void FillDataNoAds()
  {
    if (GameManager.SharedInstance().HasNoAds)
    {
      this.noAds.check.SetActive(true);
      this.noAds.priceGroup.SetActive(false);
      this.noAds.buyButton.SetActive(false);
    }
    else
    {
      this.noAds.SetPrice(ShopManager.instance.GetPriceSuperpower(ShopManager.superPower.NOADS, false));
    }
  }
  private void FillDataUnlockWorlds()
  {
    if (GameManager.SharedInstance().HasUnlockWorlds)
    {
      this.unlockWorlds.check.SetActive(true);
      this.unlockWorlds.priceGroup.SetActive(false);
      this.unlockWorlds.buyButton.SetActive(false);
    }
    else
    {
      this.unlockWorlds.SetPrice(ShopManager.instance.GetPriceSuperpower(ShopManager.superPower.UNLOCKWORLDS, false));
    }
  }

  public void BuyMidas()
  {
    // Purchases here never use the offer price, and the lambda redraws only the midas row.
    ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.MIDAS,false, () =>{
      FillDataMidas();
    });
  }
  public void BuyMedallion()
  {
    ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.MEDALLION,false, () =>{
      FillDataMedallion();
    });
  }
  public void BuyPractice()
  {
    ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.PRACTICE,false, () =>{
      FillDataPractice();
    });
  }
  public void BuyNoAds()
  {
    ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.NOADS,false,() => {
      FillDataNoAds();
    });
  }
  /// <summary>
  /// Follows the same flow for unlock worlds; the world rows in ShopPowerup are not redrawn here.
  /// </summary>
  public void BuyUnlockWorlds()
  {
    ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.UNLOCKWORLDS, false, () => {
      FillDataUnlockWorlds();
    });
  }
}
