/*
 * Describes a cost in coins, diamonds or real cash; cash prices also carry a store SKU, a display
 * string and a currency code. Spend deducts coin or diamond balances kept by GameManager and
 * refreshes the UI. Cash prices go through SpendCash, which hands the purchase to InAppManager
 * with a completion callback.
 */
using System;
using UnityEngine;

[Serializable]
public class Price
{
	public enum Currency{coins, diamonds, cash};
	public Currency currency;
	public float value;
	public string sku = string.Empty;
	public string valueCash = string.Empty;
	public string currencyCode = string.Empty;
	public bool consumable = true;

	public Price(int value)
	{
		currency = Currency.coins;
		this.value = value;
	}

	public Price(Currency currency, float value)
	{
		this.currency = currency;
		this.value = value;
	}

	public Price(string sku, string priceCash, float priceValue, string currencyCode, bool consumable = true)
	{
		currency = Currency.cash;
		this.sku = sku;
		valueCash = priceCash;
		value = priceValue;
		this.currencyCode = currencyCode;
		this.consumable = consumable;
	}

	/// <summary>
	/// Rounds to the nearest integer, and Mathf.RoundToInt rounds halves to even, so 2.5 gives 2
	/// and 3.5 gives 4.
	/// </summary>
	public int valueInt
	{
		get
		{
			return Mathf.RoundToInt(value);
		}
	}

	public string valueParsed
	{
		get
		{
			// Cash prices show the store's preformatted string unchanged, while coin and diamond
			// amounts are formatted by Util.
			if(currency == Currency.cash)
				return valueCash;
			else
				return Util.FormatLocalizedNumber(value);
		}
	}

	public void SetNewPrice(string priceCash, float priceValue, string currencyCode)
	{
		// Only cash prices can be updated here, so coin and diamond amounts keep their constructed
		// value.
		if(currency != Currency.cash)
			return;

		valueCash = priceCash;
		value = priceValue;
		this.currencyCode = currencyCode;
	}

	public bool Spend()
	{
		switch(currency)
		{
		case Currency.coins:
			// The float value is checked against the balance, but the rounded value is subtracted;
			// for example, 99.6 against 100 coins passes and removes 100.
			if(value <= GameManager.SharedInstance().TotalCoins)
			{
				GameManager.SharedInstance().TotalCoins -= valueInt;
				UIManager.UpdateCoinsInventory();
				return true;
			}
			else
			{
				UIManager.ShowNoCoins();
				return false;
			}
		case Currency.diamonds:
			if(value <= GameManager.SharedInstance().TotalDiamonds)
			{
				GameManager.SharedInstance().TotalDiamonds -= valueInt;
				UIManager.UpdateDiamondsInventory();
				return true;
			}
			else
			{
				UIManager.ShowNoDiamonds();
				return false;
			}
		case Currency.cash:
			// Cash prices never succeed here and must be paid through SpendCash.
			return false;
		}

		return false;
	}

	public void SpendCash(Action ItemBuyHandler)
	{
		if(currency != Currency.cash)
			return;
		
		// In debug mode the handler runs at once, with no popup and no store purchase.
		if(UIManager.instance.debugMode)
		{
			ItemBuyHandler.Invoke();
			return;
		}

		UIManager.ShowPopupBuying();
		// The consumable flag decides which InAppManager purchase call gets this price and the
		// handler.
		if(consumable)
			InAppManager.Instance.PurchaseConsumable(this, ItemBuyHandler);
		else
			InAppManager.Instance.PurchaseNonConsumable(this, ItemBuyHandler);
	}
}
