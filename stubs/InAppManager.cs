// Stands in for the store billing plug-in (InAppManager, a MonoBehaviour singleton the scene holds).
// There is no store and no payment here: every purchase is refused, the game hides its buying popup and
// shows its purchase-error popup, and the item is not granted. Product data and restores bring nothing.
// Only a test may make it answer paid (paidForTests); nothing in the game or the start sets it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class InAppManager : MonoBehaviour
{
	public static InAppManager Instance;

	internal static bool paidForTests;
	/// <summary>Non-consumable SKUs paid for (only ever with paidForTests), which a restore gives back.</summary>
	readonly List<string> owned = new List<string>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>No store to ask: the game keeps the prices it lists itself.</summary>
	public void RequestProductData()
	{
		EngineHost.Report("Store: product data asked for; no store here, the shop keeps its own prices");
	}

	public void PurchaseConsumable(Price price, Action onBought)
	{
		Purchase(price, onBought);
	}

	public void PurchaseNonConsumable(Price price, Action onBought)
	{
		Purchase(price, onBought);
	}

	void Purchase(Price price, Action onBought)
	{
		UIManager.HidePopupBuying();
		if (!paidForTests) {
			EngineHost.Report("Store: purchase of " + price.sku + " (" + price.valueCash + ") refused: no store or payment here; nothing granted");
			UIManager.ShowPopupBuyingError();
			return;
		}
		EngineHost.Report("Store: " + price.sku + " paid (" + price.valueCash + ", test)");
		if (!price.consumable && !owned.Contains(price.sku))
			owned.Add(price.sku);
		if (AdManager.Instance)
			AdManager.Instance.lastPurchaseDate = DateTime.Now.Ticks;
		onBought();
	}

	public void RestoreTransactions()
	{
		EngineHost.Report("Store: restore asked for; " + (owned.Count == 0 ? "nothing was bought, nothing restored" : "restored " + string.Join(", ", owned)));
		foreach (string sku in owned)
			ShopManager.instance.RestoreSuperPower(sku);
	}
}
