/*
 * Holds the UI references for one shop row and fills in its price. Other shop panels switch its
 * check, price group and buy button, and call SetPrice with a Price taken from ShopManager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class ShopItemInfo : MonoBehaviour
{
  public Image icon;
  public TextMeshProUGUI inventory;
  public TextMeshProUGUI description;
  public Toggle[] level;
  public GameObject check;
  public GameObject buyButton;
  public TextMeshProUGUI buyText;
  public GameObject priceGroup;
  public Image priceCurrency;
  public TextMeshProUGUI priceValue;

  public void SetPrice(Price price)
  {
    // The currency picks which UIManager sprite is shown next to valueParsed. A currency outside
    // these three cases leaves both the sprite and the text as they were.
    switch (price.currency)
    {
      case Price.Currency.coins:
        this.priceCurrency.sprite = UIManager.instance.shopCurrencyCoins;
        this.priceValue.text = price.valueParsed;
        break;
      case Price.Currency.diamonds:
        this.priceCurrency.sprite = UIManager.instance.shopCurrencyDiamonds;
        this.priceValue.text = price.valueParsed;
        break;
      case Price.Currency.cash:
        this.priceCurrency.sprite = UIManager.instance.shopCurrencyCash;
        this.priceValue.text = price.valueParsed;
        break;
    }
  }
}
