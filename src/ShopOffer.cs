/*
 * Fills and drives one offer card, either for a superpower or for a world. FillDataSuperPower
 * stores the superpower type and offer flag that Buy later reads, then sets the sprite, localized
 * texts and prices. FillDataAmbient sets only the sprite and texts, using the remaining distance
 * to the world. Buy hands the stored type and flag to ShopManager.PurchaseSuperPower with a
 * callback into UIManager.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class ShopOffer : MonoBehaviour
{
  /// <summary>
  /// Set only by FillDataSuperPower, and Buy switches on this value.
  /// </summary>
  private ShopManager.superPower superPowerType;
  /// <summary>
  /// When true, the card shows and buys the offer price instead of the normal one.
  /// </summary>
  private bool offer;
  public Image item;
  public TextMeshProUGUI discount;
  public TextMeshProUGUI offerName;
  public TextMeshProUGUI desc;
  public TextMeshProUGUI oldPrice;
  public TextMeshProUGUI newPrice;


  public void FillDataSuperPower(ShopManager.superPower superPowerType, bool offer)
  {
    this.superPowerType = superPowerType;
    this.offer = offer;
    switch (superPowerType)
    {
      case ShopManager.superPower.MEDALLION:
        this.item.sprite = UIManager.instance.spriteSuperpowerMedallion;
        this.offerName.text = ScriptLocalization.Get("Shop/T_SHOP_MEDALLION_TITLE");
        this.desc.text = ScriptLocalization.Get("Shop/T_SHOP_MEDALLION_DESC");
        break;
      case ShopManager.superPower.MIDAS:
        this.item.sprite = UIManager.instance.spriteSuperpowerMidas;
        this.offerName.text = ScriptLocalization.Get("Shop/T_SHOP_MIDAS_TITLE");
        this.desc.text = ScriptLocalization.Get("Shop/T_SHOP_MIDAS_DESC");
        break;
      case ShopManager.superPower.NOADS:
        this.item.sprite = UIManager.instance.spriteSuperpowerNoAds;
        this.offerName.text = ScriptLocalization.Get("Shop/T_NOADS_TITLE");
        this.desc.text = ScriptLocalization.Get("Shop/T_SHOP_NOADS_DESC");
        break;
      case ShopManager.superPower.PRACTICE:
        this.item.sprite = UIManager.instance.spriteSuperpowerPracticeMode;
        this.offerName.text = ScriptLocalization.Get("Shop/T_SHOP_PRACTICE_TITLE");
        this.desc.text = ScriptLocalization.Get("Shop/T_SHOP_PRACTICE_DESC");
        break;
      case ShopManager.superPower.UNLOCKWORLDS:
        this.item.sprite = UIManager.instance.spriteSuperpowerUnlockWorlds;
        this.offerName.text = ScriptLocalization.Get("Shop/T_UNLOCKWORLDS_TITLE");
        this.desc.text = ScriptLocalization.Get("Shop/T_SHOP_UNLOCKWORLDS_DESC");
        break;
    }
    // The normal price is the default and is replaced below when the card is an offer, so this is
    // what a non-offer card shows.
    this.newPrice.text = ShopManager.instance.GetPriceSuperpower(superPowerType, false).valueParsed;

    if (offer)
    {
      // The discount is 100 minus the offer-to-normal value ratio as a percent, rounded. A ratio
      // of 0.6 gives 100 - 60 = 40, shown as "40%".
      this.discount.text = Mathf.RoundToInt(100f - (ShopManager.instance.GetPriceSuperpower(superPowerType, true).value / ShopManager.instance.GetPriceSuperpower(superPowerType, false).value)*100).ToString() + "%";
      // With an offer, the normal price moves to the old-price label and the offer price takes the
      // new-price label.
      this.oldPrice.text = ShopManager.instance.GetPriceSuperpower(superPowerType, false).valueParsed;
      this.newPrice.text = ShopManager.instance.GetPriceSuperpower(superPowerType, true).valueParsed;
    }
  }
  /// <summary>
  /// Only the sprite, title and description change here; the price labels and the stored superpower
  /// type and offer flag are left untouched.
  /// </summary>
  public void FillDataAmbient(AmbientManager.world worldType)
  {
    switch (worldType)
    {
      case AmbientManager.world.London:
        this.item.sprite = UIManager.instance.spriteWorldLondon;
        this.offerName.text = ScriptLocalization.Get("Shop/T_SHOP_LONDON_TITLE");
        // The description is filled with the remaining distance, the unlock distance minus the
        // distance travelled. For example, 5000 - 3200 passes 1800 to Util.FormatScore.
        this.desc.text = string.Format(ScriptLocalization.Get("Shop/T_SHOP_DISTANCEUNLOCK_OFFER"), Util.FormatScore(GameManager.SharedInstance().distanceToUnlockLondon - GameManager.SharedInstance().totalDistanceTraveled));
        break;
      case AmbientManager.world.Tokyo:
        this.item.sprite = UIManager.instance.spriteWorldTokyo;
        this.offerName.text = ScriptLocalization.Get("Shop/T_SHOP_TOKYO_Title");
        this.desc.text = string.Format(ScriptLocalization.Get("Shop/T_SHOP_DISTANCEUNLOCK_OFFER"), Util.FormatScore(GameManager.SharedInstance().distanceToUnlockTokyo - GameManager.SharedInstance().totalDistanceTraveled));
        break;
      case AmbientManager.world.Moscow:
        this.item.sprite = UIManager.instance.spriteWorldMoscow;
        this.offerName.text = ScriptLocalization.Get("Shop/T_SHOP_MOSCOW_TITLE");
        this.desc.text = string.Format(ScriptLocalization.Get("Shop/T_SHOP_DISTANCEUNLOCK_OFFER"), Util.FormatScore(GameManager.SharedInstance().distanceToUnlockMoscow - GameManager.SharedInstance().totalDistanceTraveled));
        break;
    }
  }
  /// <summary>
  /// Every case makes the same call with its own type, the stored offer flag and a callback to
  /// UIManager.EndLevelOfferBought. A type outside these five cases does nothing.
  /// </summary>
  public void Buy()
  {
    switch (superPowerType)
    {
      case ShopManager.superPower.MEDALLION:
        ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.MEDALLION,this.offer, () => {
          UIManager.EndLevelOfferBought();
        });
        break;
      case ShopManager.superPower.MIDAS:
        ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.MIDAS,this.offer, () => {
          UIManager.EndLevelOfferBought();
        });
        break;
      case ShopManager.superPower.NOADS:
        ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.NOADS,this.offer, () => {
          UIManager.EndLevelOfferBought();
        });
        break;
      case ShopManager.superPower.PRACTICE:
        ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.PRACTICE,this.offer, () => {
          UIManager.EndLevelOfferBought();
        });
        break;
      case ShopManager.superPower.UNLOCKWORLDS:
        ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.UNLOCKWORLDS,this.offer, () => {
          UIManager.EndLevelOfferBought();
        });
        break;
    }
  }
}
