/*
 * Draws and drives the consumables shop panel: five stackable items, a hook ticket and three
 * mission-unlock rows. Item rows show the owned count from ShopManager alongside a price. Mission
 * rows read the first three entries of collectableManager.activeMissionList through index helpers
 * that fall back to defaults when the list is shorter. Buy methods call ShopManager and then
 * redraw the affected rows; hook and mission purchases act only when ShopManager reports success.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class ShopSingleUse : MonoBehaviour
{
  public ShopItemInfo boost;
  public ShopItemInfo superBoost;
  public ShopItemInfo bomb;
  public ShopItemInfo revive;
  public ShopItemInfo doubleCoins;
  public ShopItemInfo hookCoins;
  public ShopItemInfo unlockMission1;
  public ShopItemInfo unlockMission2;
  public ShopItemInfo unlockMission3;

  public void FillData()
  {
    FillDataBoost();
    FillDataSuperboost();
    FillDataBomb();
    FillDataRevive();
    FillDataDoublecoins();
    FillDataHook();
    FillDataMissions();
  }
  private void FillDataBoost()
  {
    // The inventory text is the localized prefix followed by the count, such as the prefix plus 3
    // for three stored boosts.
    this.boost.inventory.text = ScriptLocalization.Get("Shop/T_SHOP_HAVE") + ShopManager.instance.BoostCount;
    this.boost.SetPrice(ShopManager.instance.GetPriceSingleUseItem(Powerup.singleUseType.BOOST));
  }
  private void FillDataSuperboost()
  {
    this.superBoost.inventory.text = ScriptLocalization.Get("Shop/T_SHOP_HAVE") + ShopManager.instance.SuperBoostCount;
    this.superBoost.SetPrice(ShopManager.instance.GetPriceSingleUseItem(Powerup.singleUseType.SUPERBOOST));
  }
  private void FillDataBomb()
  {
    this.bomb.inventory.text = ScriptLocalization.Get("Shop/T_SHOP_HAVE") + ShopManager.instance.BombCount;
    this.bomb.SetPrice(ShopManager.instance.GetPriceSingleUseItem(Powerup.singleUseType.BOMB));
  }
  private void FillDataRevive()
  {
    this.revive.inventory.text = ScriptLocalization.Get("Shop/T_SHOP_HAVE") + ShopManager.instance.ReviveCount;
    this.revive.SetPrice(ShopManager.instance.GetPriceSingleUseItem(Powerup.singleUseType.REVIVE));
  }
  private void FillDataDoublecoins()
  {
    this.doubleCoins.inventory.text = ScriptLocalization.Get("Shop/T_SHOP_HAVE") + ShopManager.instance.DoubleCoinsCount;
    this.doubleCoins.SetPrice(ShopManager.instance.GetPriceSingleUseItem(Powerup.singleUseType.DOUBLE_COINS));
  }
  private void FillDataHook()
  {
    // The hook row shows only a price and has no inventory count.
    this.hookCoins.SetPrice(ShopManager.instance.GetPriceHook());
  }
  /// <summary>
  /// The three rows share one mission-unlock price. Once the mission at that index is done, the row
  /// shows the check instead of the price and button.
  /// </summary>
  private void FillDataMissions()
  {
    //Unlock mission 1
    this.unlockMission1.icon.sprite = GetSpriteMission(0);
    this.unlockMission1.description.text = GetTextMission(0);
    this.unlockMission1.SetPrice(ShopManager.instance.GetPriceMissionUnlock());
    if (GetIsDoneMission(0))
    {
      this.unlockMission1.check.SetActive(true);
      this.unlockMission1.priceGroup.SetActive(false);
      this.unlockMission1.buyButton.SetActive(false);
    }
    else
    {
      // Both branches set all three objects, so every redraw leaves the row matching the mission's
      // done state.
      this.unlockMission1.check.SetActive(false);
      this.unlockMission1.priceGroup.SetActive(true);
      this.unlockMission1.buyButton.SetActive(true);
    }
    //Unlock mission 2
    this.unlockMission2.icon.sprite = GetSpriteMission(1);
    this.unlockMission2.description.text = GetTextMission(1);
    this.unlockMission2.SetPrice(ShopManager.instance.GetPriceMissionUnlock());
    if (GetIsDoneMission(1))
    {
      this.unlockMission2.check.SetActive(true);
      this.unlockMission2.priceGroup.SetActive(false);
      this.unlockMission2.buyButton.SetActive(false);
    }
    else
    {
      this.unlockMission2.check.SetActive(false);
      this.unlockMission2.priceGroup.SetActive(true);
      this.unlockMission2.buyButton.SetActive(true);
    }
    //Unlock mission 3
    this.unlockMission3.icon.sprite = GetSpriteMission(2);
    this.unlockMission3.description.text = GetTextMission(2);
    this.unlockMission3.SetPrice(ShopManager.instance.GetPriceMissionUnlock());
    if (GetIsDoneMission(2))
    {
      this.unlockMission3.check.SetActive(true);
      this.unlockMission3.priceGroup.SetActive(false);
      this.unlockMission3.buyButton.SetActive(false);
    }
    else
    {
      this.unlockMission3.check.SetActive(false);
      this.unlockMission3.priceGroup.SetActive(true);
      this.unlockMission3.buyButton.SetActive(true);
    }
  }

  private Sprite GetSpriteMission(int mission)
  {
    // Count - 1 >= mission means the index lies inside the list. With two active missions, Count -
    // 1 is 1, so index 2 goes to the fallback.
    if(GameManager.SharedInstance().collectableManager.activeMissionList.Count-1 >= mission)
    {
      switch (GameManager.SharedInstance().collectableManager.activeMissionList[mission].category)
      {
        case CollectableManager.statCategory.COSMETICS:
          return UIManager.instance.spriteMissionCosmetics;
        case CollectableManager.statCategory.OBJECTS:
          return UIManager.instance.spriteMissionObjects;
        case CollectableManager.statCategory.SHOP:
          return UIManager.instance.spriteMissionShop;
        case CollectableManager.statCategory.SOCIAL:
          return UIManager.instance.spriteMissionSocial;
        case CollectableManager.statCategory.SKILL1:
          return UIManager.instance.spriteMissionSkill1;
        case CollectableManager.statCategory.SKILL2:
          return UIManager.instance.spriteMissionSkill2;
        case CollectableManager.statCategory.SKILL3:
          return UIManager.instance.spriteMissionSkill3;
      }
    }
    // Reached both when the index is out of range and when the category matches none of the cases
    // above.
    return UIManager.instance.spriteMissionObjects;
  }

  public string GetTextMission(int mission)
  {
    if (GameManager.SharedInstance().collectableManager.activeMissionList.Count - 1 >= mission)
    {
      return GameManager.SharedInstance().collectableManager.activeMissionList[mission].GetName();
    }
    // Out-of-range indices give an empty description, false for done and -1 for the ID, so a row
    // with no mission behind it shows as unfinished with no text.
    return string.Empty;
  }
  public bool GetIsDoneMission(int mission)
  {
    if (GameManager.SharedInstance().collectableManager.activeMissionList.Count - 1 >= mission)
    {
      return GameManager.SharedInstance().collectableManager.activeMissionList[mission].isDone;
    }
    return false;
  }
  public int GetIDMission(int mission)
  {
    if (GameManager.SharedInstance().collectableManager.activeMissionList.Count - 1 >= mission)
    {
      return GameManager.SharedInstance().collectableManager.activeMissionList[mission].ID;
    }
    // This -1 is what ShopManager.PurchaseMission receives when no mission exists at that index.
    return -1;
  }

  /// <summary>
  /// Each item Buy method calls ShopManager and then redraws its own row, whatever the purchase
  /// outcome.
  /// </summary>
  public void BuyBoost()
  {
    ShopManager.instance.PurchaseSingleUseItem(Powerup.singleUseType.BOOST);
    FillDataBoost();
  }
  public void BuySuperBoost()
  {
    ShopManager.instance.PurchaseSingleUseItem(Powerup.singleUseType.SUPERBOOST);
    FillDataSuperboost();
  }
  public void BuyBomb()
  {
    ShopManager.instance.PurchaseSingleUseItem(Powerup.singleUseType.BOMB);
    FillDataBomb();
  }
  public void BuyRevive()
  {
    ShopManager.instance.PurchaseSingleUseItem(Powerup.singleUseType.REVIVE);
    FillDataRevive();
  }
  public void BuyDoubleCoins()
  {
    ShopManager.instance.PurchaseSingleUseItem(Powerup.singleUseType.DOUBLE_COINS);
    FillDataDoublecoins();
  }
  public void BuyHookCoin()
  {
    // Runs only on a successful purchase. The hook coin count is set to 1 rather than incremented,
    // the ticket stat is recorded and the shop panels are hidden. LoadHook then runs with
    // HookManager.lastUI.SHOP.
    if (ShopManager.instance.PurchaseHookCoin())
    {
      GameManager.SharedInstance().TotalHookCoins = 1;
      GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.GET_HOOK_TICKET, 1);
      UIManager.instance.HideShopSingleUse(false);
      UIManager.instance.HideShopCommon();
      UIManager.instance.HideShopCommonClouds();
      GameManager.SharedInstance().LoadHook(HookManager.lastUI.SHOP, true);    
    }
  }

  public void BuyUnlockMission1()
  {
    // The purchase uses the mission's ID, while ForceCompleteMission takes the list index 0. A
    // success then redraws all three mission rows.
    if (ShopManager.instance.PurchaseMission(GetIDMission(0)))
    {
      GameManager.SharedInstance().collectableManager.ForceCompleteMission(0);
      FillDataMissions();
    }
  }
  public void BuyUnlockMission2()
  {
    if (ShopManager.instance.PurchaseMission(GetIDMission(1)))
    {
      GameManager.SharedInstance().collectableManager.ForceCompleteMission(1);
      FillDataMissions();
    }
  }
  public void BuyUnlockMission3()
  {
    if (ShopManager.instance.PurchaseMission(GetIDMission(2)))
    {
      GameManager.SharedInstance().collectableManager.ForceCompleteMission(2);
      FillDataMissions();
    }
  }
}
