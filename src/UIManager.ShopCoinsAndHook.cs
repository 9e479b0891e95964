/*
 * Drives the shop's cosmetic preview, the coins and diamonds store, the mission toast, the
 * out-of-currency popups and the hook prize screen, all as part of the UI manager.
 * LoadCosmeticInfo rebuilds the preview from shared fields: the current character and cosmetic,
 * the loaded cosmetic and its spawned model. BuyCosmetic and ActivateCosmetic read those same
 * fields and end by calling LoadCosmeticInfo again, so a cosmetic must be loaded before buying.
 * Store panels slide in and out through PanelShopMove and remember the screen to return to in
 * _lastUI. HookPrizeWon credits a prize, then starts two coroutines by name that HideHook later
 * stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class UIManager : MonoBehaviour
{
	#region methods
	#region shop

	/// <summary>
	/// Shows the info popup for the cosmetic at slot index cosmetic and replaces the 3D preview
	/// model. The slot maps through shopHatsCosmeticReferences to a cosmetic id, and an index past
	/// the list's end falls back to entry 0. For example, index 7 with five references previews the
	/// first cosmetic, yet the highlight loop below still marks only slot 7.
	/// </summary>
	public void LoadCosmeticInfo(int cosmetic)
	{
		shopHatsPopInfo.SetActive(true);
		// Kept so ActivateCosmetic can reload this same slot after equipping.
		shopHatsLastCosmetic = cosmetic;

		if (cosmetic >= shopHatsCosmeticReferences.Count)
		{
			shopHatsCurrentCosmetic = shopHatsCosmeticReferences[0];
		}
		else
		{
			shopHatsCurrentCosmetic = shopHatsCosmeticReferences[cosmetic];
		}

		// Dims every slot icon except the chosen one, which is drawn at full white.
		for (int i = 0; i < shopHatsCosmetics.Length; i++)
		{
			if (i != cosmetic)
			{
				shopHatsCosmetics[i].color = shopHatsDisabledColor;
			}
			else
			{
				shopHatsCosmetics[i].color = Color.white;
			}
		}

		// Defaults used when no previous pose is carried over: state hash 0, time 0 and no
		// rotation.
		float normalizedTime = 0;
		int hashState = 0;
		Quaternion rotation = Quaternion.identity;

		// Captures the old model's animation state and rotation so the new model resumes the same
		// pose. When updateAnimTimes is false, nothing is captured for this call and the flag is
		// set, so later calls do carry the pose.
		if (updateAnimTimes && shopHatsCurrentPrefab != null)
		{
			if (shopHatsCurrentPrefab.GetComponent<Animator>())
			{
				normalizedTime = shopHatsCurrentPrefab.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
				hashState =	shopHatsCurrentPrefab.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash;
				rotation = shopHatsCurrentPrefab.transform.rotation;
			}
		}
		else
		{
			updateAnimTimes = true;
		}

		// The old model is destroyed before the new one is spawned, because the preview only
		// tracks the model held in shopHatsCurrentPrefab.
		if (shopHatsCurrentPrefab != null)
		{
			Destroy(shopHatsCurrentPrefab);
		}

		// Cosmetics are looked up by the character and the cosmetic id joined with an underscore.
		// BuyCosmetic and UpdateCosmeticFB build the same key.
		cosmeticToLoad = ShopManager.instance.tableCosmetics[shopHatsCurrentCharacter + "_" + shopHatsCurrentCosmetic];

		shopHatsTextCosmeticTitle.text = cosmeticToLoad.GetName();

		CosmeticSetPrice();

		// Button choice: the equipped slot shows only the check mark, and an unowned gift cosmetic
		// shows only the connect button. Anything else shows the buy button.
		if (shopHatsCosmeticReferencesSelected == cosmetic)
		{
			shopHatsImageCheck.SetActive(true);
			shopHatsButtonBuy.SetActive(false);
			shopHatsButtonConnectFB.SetActive(false);
		}
		else if (cosmeticToLoad.giftFb && !cosmeticToLoad.owned)
		{
			shopHatsImageCheck.SetActive(false);
			shopHatsButtonBuy.SetActive(false);
			shopHatsButtonConnectFB.SetActive(true);
		}
		else
		{
			shopHatsImageCheck.SetActive(false);
			shopHatsButtonBuy.SetActive(true);
			shopHatsButtonConnectFB.SetActive(false);
		}

		// Owned and gift cosmetics hide the price row and set the popup height to 220, while a
		// purchasable one uses 300 to make room for the price. Only the owned and purchasable
		// branches relabel the buy button.
		if (cosmeticToLoad.owned)
		{
			if (shopHatsPopInfo.GetComponent<RectTransform>())
			{
				shopHatsPopInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(shopHatsPopInfo.GetComponent<RectTransform>().sizeDelta.x, 220);
			}

			shopHatsPriceGroup.SetActive(false);
			shopHatsTextButtonBuy.text = ScriptLocalization.Get("Shop/T_SHOP_SELECT");
		}
		else if (cosmeticToLoad.giftFb)
		{
			if (shopHatsPopInfo.GetComponent<RectTransform>())
			{
				shopHatsPopInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(shopHatsPopInfo.GetComponent<RectTransform>().sizeDelta.x, 220);
			}

			shopHatsPriceGroup.SetActive(false);
		}
		else
		{
			if (shopHatsPopInfo.GetComponent<RectTransform>())
			{
				shopHatsPopInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(shopHatsPopInfo.GetComponent<RectTransform>().sizeDelta.x, 300);
			}

			shopHatsPriceGroup.SetActive(true);
			shopHatsTextButtonBuy.text = ScriptLocalization.Get("Shop/T_SHOP_BUY");
		}

		// If the spawn returns null, the popup stays open with no model shown.
		shopHatsCurrentPrefab = cosmeticToLoad.InstantiateCosmetic();

		if (shopHatsCurrentPrefab != null)
		{
			// Parented under the store wrapper, and the model with all its children is moved onto
			// the ShopCharacter layer.
			shopHatsCurrentPrefab.transform.parent = ShopManager.instance.wrapperCharacterStore.transform;
			Util.ChangeLayersRecursively(shopHatsCurrentPrefab.transform, "ShopCharacter");

			CharacterAccessoriesReference accRef = shopHatsCurrentPrefab.GetComponent<CharacterAccessoriesReference>();

			// Gameplay extras on the model are switched off for the preview. The particle system
			// runs in world space, so emitted particles do not turn with the model when it
			// rotates.
			if (accRef != null)
			{
				if (accRef.magnetBackpack)
				{
					accRef.magnetBackpack.SetActive(false);
				}
				if (accRef.shield)
				{
					accRef.shield.SetActive(false);
				}
				if (accRef.shadow)
				{
					accRef.shadow.gameObject.SetActive(false);
				}
				if (accRef.megaphone)
				{
					accRef.megaphone.SetActive(false);
				}
				if (accRef.particle)
				{
					accRef.particle.simulationSpace = ParticleSystemSimulationSpace.World;
				}
				accRef.SetGlasses(false);
			}

			if (shopHatsCurrentPrefab.GetComponent<Animator>())
			{
				// Swaps in the shop animator for this character, then plays the captured state
				// hash at the captured normalized time on layer 0.
				shopHatsCurrentPrefab.GetComponent<Animator>().runtimeAnimatorController = ShopManager.instance.GetShopAnimator(shopHatsCurrentCharacter);
				shopHatsCurrentPrefab.GetComponent<Animator>().Play(hashState, 0, normalizedTime);
			}

			// Restores the captured rotation, or identity when none was captured.
			shopHatsCurrentPrefab.transform.rotation = rotation;

			ShopManager.instance.shopCamera.SetCharacter(shopHatsCurrentCharacter);

			if (accRef != null)
			{
				AmbientManager.Instance.SetParametersCosmeticShop(accRef.materials);
			}

			// For a model with a TextMeshPro component, the mesh padding is refreshed, the camera
			// is set for the DIVESUIT character and the info popup is closed.
			if (shopHatsCurrentPrefab.GetComponent<TMPro.TextMeshPro>())
			{
				shopHatsCurrentPrefab.GetComponent<TMPro.TextMeshPro>().UpdateMeshPadding();
				ShopManager.instance.shopCamera.SetCharacter(PlayerController.character.DIVESUIT);
				shopHatsPopInfo.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Picks the currency icon that matches the price's currency and shows the formatted value. A
	/// currency outside these three cases leaves the previous icon and text in place.
	/// </summary>
	void CosmeticSetPrice()
	{
		switch (cosmeticToLoad.price.currency)
		{
			case Price.Currency.coins:
				shopHatsPriceCurrency.sprite = instance.shopCurrencyCoins;
				shopHatsPriceValue.text = cosmeticToLoad.price.valueParsed;
				break;
			case Price.Currency.diamonds:
				shopHatsPriceCurrency.sprite = instance.shopCurrencyDiamonds;
				shopHatsPriceValue.text = cosmeticToLoad.price.valueParsed;
				break;
			case Price.Currency.cash:
				shopHatsPriceCurrency.sprite = instance.shopCurrencyCash;
				shopHatsPriceValue.text = cosmeticToLoad.price.valueParsed;
				break;
		}
	}

	/// <summary>
	/// An owned cosmetic is equipped directly. Otherwise the price is charged, and only if Spend
	/// reports success is the cosmetic marked owned, logged, equipped and saved to the inventory. A
	/// failed spend changes nothing here.
	/// </summary>
	public void BuyCosmetic()
	{
		if (cosmeticToLoad.owned)
		{
			ActivateCosmetic();
		}
		else
		{
			if (cosmeticToLoad.price.Spend())
			{
				// Owned is set both on the table entry found by key and on cosmeticToLoad, and the
				// popup is then switched to its owned layout.
				ShopManager.instance.tableCosmetics[shopHatsCurrentCharacter + "_" + shopHatsCurrentCosmetic].owned = true;
				cosmeticToLoad.owned = true;
				shopHatsPriceGroup.SetActive(false);
				shopHatsTextButtonBuy.text = ScriptLocalization.Get("Shop/T_SHOP_SELECT");

				GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "Cosmetic_" + shopHatsCurrentCharacter + "_" + shopHatsCurrentCosmetic, -1);

				ActivateCosmetic();

				SettingsManager.SaveInventory("BuyCosmetic", true);
			}
		}
	}

	/// <summary>
	/// Stores the cosmetic as the character's current choice, saves game stats and applies it to
	/// matching players in three minigame managers. It then marks the slot as selected and reloads
	/// the popup so the check mark appears.
	/// </summary>
	void ActivateCosmetic()
	{
		// PIERNAS, ROSA and SMART count as bike passengers, so their cosmetic is also passed to
		// BICYCLE players in the second minigame. A character outside the five cases updates no
		// stored choice.
		bool isBikePassenger = false;

		switch (shopHatsCurrentCharacter)
		{
			case PlayerController.character.PIERNAS:
				isBikePassenger = true;
				ShopManager.instance.currentCosmeticLegs = cosmeticToLoad.type;
				break;
			case PlayerController.character.ROSA:
				isBikePassenger = true;
				ShopManager.instance.currentCosmeticPink = cosmeticToLoad.type;
				break;
			case PlayerController.character.SMART:
				isBikePassenger = true;
				ShopManager.instance.currentCosmeticSmart = cosmeticToLoad.type;
				break;
			case PlayerController.character.BICYCLE:
				ShopManager.instance.currentCosmeticBike = cosmeticToLoad.type;
				break;
			case PlayerController.character.DIVESUIT:
				ShopManager.instance.currentCosmeticSwim = cosmeticToLoad.type;
				break;
		}

		SettingsManager.SaveGameStats(true);

		List<PlayerController> players = GameManager.SharedInstance().minigame01Manager.players;
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].currentCharacter == shopHatsCurrentCharacter)
			{
				players[i].ChangeCosmetic(cosmeticToLoad);
			}
		}

		// This is the only list where bicycle players also receive the passenger's cosmetic.
		players = GameManager.SharedInstance().minigame02Manager.players;
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].currentCharacter == shopHatsCurrentCharacter)
			{
				players[i].ChangeCosmetic(cosmeticToLoad);
			}

			if (players[i].currentCharacter == PlayerController.character.BICYCLE && isBikePassenger)
			{
				players[i].ChangeCosmeticPassenger(cosmeticToLoad);
			}
		}

		players = GameManager.SharedInstance().minigame04Manager.players;
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].currentCharacter == shopHatsCurrentCharacter)
			{
				players[i].ChangeCosmetic(cosmeticToLoad);
			}
		}

		// IndexOf returns -1 if the cosmetic id is not in the list, and then no slot matches the
		// check-mark test.
		shopHatsCosmeticReferencesSelected = shopHatsCosmeticReferences.IndexOf(shopHatsCurrentCosmetic);

		// Reloading the stored slot refreshes the buttons and replaces the model with the newly
		// equipped look.
		LoadCosmeticInfo(shopHatsLastCosmetic);
	}

	/// <summary>
	/// Switches a loaded gift cosmetic's popup from the connect button to a select button after
	/// re-reading its table entry. It does nothing if no cosmetic is loaded or the loaded one is
	/// not a gift.
	/// </summary>
	public void UpdateCosmeticFB()
	{
		if (cosmeticToLoad == null)
		{
			return;
		}
		if (!cosmeticToLoad.giftFb)
		{
			return;
		}

		cosmeticToLoad = ShopManager.instance.tableCosmetics[shopHatsCurrentCharacter + "_" + shopHatsCurrentCosmetic];

		shopHatsButtonBuy.SetActive(true);
		shopHatsButtonConnectFB.SetActive(false);

		shopHatsTextButtonBuy.text = ScriptLocalization.Get("Shop/T_SHOP_SELECT");
	}

	/// <summary>
	/// Loops for as long as the coroutine runs, turning the preview model about its vertical axis
	/// each frame while auto-rotate is on. 120 * deltaTime / 5 is 24 degrees per second, so a full
	/// turn takes 15 seconds.
	/// </summary>
	IEnumerator AutoRotateShopCharacter()
	{
		while (true)
		{
			if (shopHatsCurrentPrefab != null)
			{
				if (shopHatsAutoRotateCharacter)
				{
					shopHatsCurrentPrefab.transform.Rotate(0f, 120f * Time.deltaTime / 5f, 0f);
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// rotateAmount is in degrees about the vertical axis and is applied once. Nothing happens when
	/// there is no model.
	/// </summary>
	public void ManualRotateShopCharacter(float rotateAmount)
	{
		if (shopHatsCurrentPrefab != null)
		{
			shopHatsCurrentPrefab.transform.Rotate(0f, rotateAmount, 0f);
		}
	}

	public void ShowShopSuperpowers(bool comingIn)
	{
		ShowShopCommon();
		ShowShopCommonClouds();

		currentUI = UIGroup.shopSuperpowers;

		// A scrollbar size of exactly 1 means all the content fits in view, so the bar is hidden.
		if (shopSuperpowersScrollbar.size == 1f)
		{
			shopSuperpowersScrollbar.gameObject.SetActive(false);
		}

		StartCoroutine(PanelShopMove(groupShopSuperpowers.GetComponent<RectTransform>(), !comingIn, true, false, shopPanelMovingTime));

		groupShopSuperpowers.GetComponent<ShopSuperpowers>().FillData();
	}

	public void HideShopSuperpowers(bool anotherComing)
	{
		StartCoroutine(PanelShopMove(groupShopSuperpowers.GetComponent<RectTransform>(), !anotherComing, false, false, shopPanelMovingTime));
	}

	/// <summary>
	/// With updateLastUI false, the screen remembered earlier is kept. GoBuyCoins relies on this so
	/// that closing the store leads back past the out-of-currency popup.
	/// </summary>
	public void ShowShopCoins(bool comingIn, bool updateLastUI)
	{
		ShowShopCommon();

		if (updateLastUI)
		{
			_lastUI = currentUI;
		}

		currentUI = UIGroup.shopCoins;

		if (!groupShopCoins.activeSelf)
		{
			groupShopCoins.SetActive(true);
		}

		StartCoroutine(PanelShopMove(groupShopCoins.GetComponent<RectTransform>(), !comingIn, true, false, shopPanelMovingTime));

		// The background buttons are disabled while the store is open, and HideShopCoins enables
		// them again.
		shopBackgroundCoins.GetComponent<Button>().enabled = false;
		shopBackgroundDiamonds.GetComponent<Button>().enabled = false;

		FillDataShopCoins();

		CheckFreeCoinsOptions();
	}

	public void ShowShopCoins(bool comingIn)
	{
		ShowShopCoins(comingIn, true);
	}

	/// <summary>
	/// When the store was opened from the death screen, the panel move is asked to show the revive
	/// group and the revive bar is reset.
	/// </summary>
	public void HideShopCoins()
	{
		bool showReviveGroup = false;

		if (_lastUI == UIGroup.dead)
		{
			showReviveGroup = true;
		}

		StartCoroutine(PanelShopMove(groupShopCoins.GetComponent<RectTransform>(), true, false, showReviveGroup, shopPanelMovingTime));

		shopBackgroundCoins.GetComponent<Button>().enabled = true;
		shopBackgroundDiamonds.GetComponent<Button>().enabled = true;

		if (_lastUI == UIGroup.dead)
		{
			ResetReviveBar();
		}
	}

	/// <summary>
	/// The inventory display is refreshed only inside the callback handed to PurchaseCoins, and
	/// ShopManager decides when that callback runs.
	/// </summary>
	public void BuyCoins(int tier)
	{
		ShopManager.instance.PurchaseCoins(tier, delegate
		{
			UpdateCoinsInventory();
		});
	}

	public void BuyDiamonds(int tier)
	{
		ShopManager.instance.PurchaseDiamonds(tier, delegate
		{
			UpdateDiamondsInventory();
		});
	}

	/// <summary>
	/// Requests a reward video for the free-diamond source. DiamondAdComplete is the method that
	/// grants the matching diamond amount.
	/// </summary>
	public void GetCoinsShowVideo()
	{
		AdManager.Instance.ShowRewardVideo(AdManager.VideoRewardSource.freeDiamond);
	}

	public void DiamondAdComplete()
	{
		GameManager.SharedInstance().AddDiamondsStore(ShopManager.instance.GetDiamondsAmountVideo());

		CheckFreeCoinsOptions();
		UpdateDiamondsInventory();

		GoogleAnalytics.Client.SendEventHit("Ads", "MenuVideoReward", string.Empty, -1);
	}

	/// <summary>
	/// Sets the flag, opens a fixed web page and grants the follow reward at once. The
	/// CheckFreeCoinsOptions call right after uses the flag to hide this option.
	/// </summary>
	public void GetCoinsFollowFB()
	{
		coinsRewardedFB = true;

		Application.OpenURL("https://www.facebook.com/TelraNoStudios");

		GameManager.SharedInstance().AddCoinsStore(ShopManager.instance.GetCoinsAmountFB());

		CheckFreeCoinsOptions();
		UpdateCoinsInventory();
	}

	public void GetCoinsFollowTW()
	{
		// Same flow as the follow reward above, with its own flag, page and amount.
		coinsRewardedTW = true;

		Application.OpenURL("https://twitter.com/telrano");

		GameManager.SharedInstance().AddCoinsStore(ShopManager.instance.GetCoinsAmountTW());

		CheckFreeCoinsOptions();
		UpdateCoinsInventory();
	}

	/// <summary>
	/// Fills the five fixed tiers for coins and diamonds, and each tier needs matching text fields
	/// and tier data in ShopManager. The video row shows the diamond video amount.
	/// </summary>
	void FillDataShopCoins()
	{
		shopCoinsCoinsTier1Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetCoinsAmountPerTier(1));
		shopCoinsCoinsTier2Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetCoinsAmountPerTier(2));
		shopCoinsCoinsTier3Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetCoinsAmountPerTier(3));
		shopCoinsCoinsTier4Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetCoinsAmountPerTier(4));
		shopCoinsCoinsTier5Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetCoinsAmountPerTier(5));

		shopCoinsCoinsTier1Price.text = ShopManager.instance.GetCoinsPricePerTier(1).valueParsed;
		shopCoinsCoinsTier2Price.text = ShopManager.instance.GetCoinsPricePerTier(2).valueParsed;
		shopCoinsCoinsTier3Price.text = ShopManager.instance.GetCoinsPricePerTier(3).valueParsed;
		shopCoinsCoinsTier4Price.text = ShopManager.instance.GetCoinsPricePerTier(4).valueParsed;
		shopCoinsCoinsTier5Price.text = ShopManager.instance.GetCoinsPricePerTier(5).valueParsed;

		shopCoinsDiamondsTier1Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetDiamondsAmountPerTier(1));
		shopCoinsDiamondsTier2Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetDiamondsAmountPerTier(2));
		shopCoinsDiamondsTier3Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetDiamondsAmountPerTier(3));
		shopCoinsDiamondsTier4Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetDiamondsAmountPerTier(4));
		shopCoinsDiamondsTier5Amount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetDiamondsAmountPerTier(5));

		shopCoinsDiamondsTier1Price.text = ShopManager.instance.GetDiamondsPricePerTier(1).valueParsed;
		shopCoinsDiamondsTier2Price.text = ShopManager.instance.GetDiamondsPricePerTier(2).valueParsed;
		shopCoinsDiamondsTier3Price.text = ShopManager.instance.GetDiamondsPricePerTier(3).valueParsed;
		shopCoinsDiamondsTier4Price.text = ShopManager.instance.GetDiamondsPricePerTier(4).valueParsed;
		shopCoinsDiamondsTier5Price.text = ShopManager.instance.GetDiamondsPricePerTier(5).valueParsed;

		shopCoinsCoinsVideoAmount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetDiamondsAmountVideo());
		shopCoinsCoinsFBAmount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetCoinsAmountFB());
		shopCoinsCoinsTWAmount.text = Util.FormatLocalizedNumber(ShopManager.instance.GetCoinsAmountTW());
	}

	/// <summary>
	/// Lays out the free-reward rows below the paid tiers, starting from height 2180 and y -2085,
	/// with each shown row adding 220 of height and sitting 220 lower. For example, with the video
	/// and FB rows shown and TW claimed, the video row sits at -2305, FB at -2525, and the content
	/// is 2620 tall.
	/// </summary>
	void CheckFreeCoinsOptions()
	{
		float currentHeight = 2180;
		float currentY = -2085;

		// If AdManager is missing or no video is ready, the video row and the main menu's video
		// button are both hidden.
		if (AdManager.Instance != null && AdManager.Instance.IsVideoAvalaible(AdManager.VideoRewardSource.freeDiamond))
		{
			currentHeight += 220;
			currentY -= 220;

			shopCoinsWrapperVideo.GetComponent<RectTransform>().anchoredPosition = new Vector2(shopCoinsWrapperVideo.GetComponent<RectTransform>().anchoredPosition.x, currentY);
			shopCoinsWrapperVideo.SetActive(true);
			mainButtonVideoDiamonds.SetActive(true);
		}
		else
		{
			shopCoinsWrapperVideo.SetActive(false);
			mainButtonVideoDiamonds.SetActive(false);
		}

		if (!coinsRewardedFB)
		{
			currentHeight += 220;
			currentY -= 220;

			shopCoinsWrapperFB.GetComponent<RectTransform>().anchoredPosition = new Vector2(shopCoinsWrapperFB.GetComponent<RectTransform>().anchoredPosition.x, currentY);
			shopCoinsWrapperFB.SetActive(true);
		}
		else
		{
			shopCoinsWrapperFB.SetActive(false);
		}

		if (!coinsRewardedTW)
		{
			currentHeight += 220;
			currentY -= 220;

			shopCoinsWrapperTW.GetComponent<RectTransform>().anchoredPosition = new Vector2(shopCoinsWrapperTW.GetComponent<RectTransform>().anchoredPosition.x, currentY);
			shopCoinsWrapperTW.SetActive(true);
		}
		else
		{
			shopCoinsWrapperTW.SetActive(false);
		}

		shopCoinsScrollContent.sizeDelta = new Vector2(shopCoinsScrollContent.sizeDelta.x, currentHeight);
	}

	#endregion

	#region missions

	/// <summary>
	/// Static so other systems can call it through the singleton. It resets the toast animation to
	/// idle, picks the icon for the category, sets the text, fires Show and plays the mission
	/// sound. A category with no case keeps the previous icon.
	/// </summary>
	public static void ShowMissionAccomplished(CollectableManager.statCategory category, string name)
	{
		instance.missionAccomplishedGroup.GetComponent<Animator>().Play("MissionAccomplishedIdle");

		switch (category)
		{
			case CollectableManager.statCategory.COSMETICS:
				instance.missionAccomplishedImage.sprite = instance.spriteMissionCosmetics;
				break;
			case CollectableManager.statCategory.OBJECTS:
				instance.missionAccomplishedImage.sprite = instance.spriteMissionObjects;
				break;
			case CollectableManager.statCategory.SHOP:
				instance.missionAccomplishedImage.sprite = instance.spriteMissionShop;
				break;
			case CollectableManager.statCategory.SOCIAL:
				instance.missionAccomplishedImage.sprite = instance.spriteMissionSocial;
				break;
			case CollectableManager.statCategory.SKILL1:
				instance.missionAccomplishedImage.sprite = instance.spriteMissionSkill1;
				break;
			case CollectableManager.statCategory.SKILL2:
				instance.missionAccomplishedImage.sprite = instance.spriteMissionSkill2;
				break;
			case CollectableManager.statCategory.SKILL3:
				instance.missionAccomplishedImage.sprite = instance.spriteMissionSkill3;
				break;
		}

		instance.missionAccomplishedText.text = name;

		instance.missionAccomplishedGroup.GetComponent<Animator>().SetTrigger("Show");

		AudioManager.Instance.PlayClip(AudioManager.Instance.UIMission, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0);
	}

	#endregion

	#region no coins

	/// <summary>
	/// Remembers the current screen so HideNoCoins can restore it, and activates the coins store
	/// object together with the popup.
	/// </summary>
	public static void ShowNoCoins()
	{
		instance._lastUI = instance.currentUI;
		instance.currentUI = UIGroup.noCoins;

		instance.groupNoCoins.SetActive(true);
		instance.groupShopCoins.SetActive(true);

	}

	public void HideNoCoins()
	{
		currentUI = _lastUI;
		groupNoCoins.SetActive(false);
		groupShopCoins.SetActive(false);

	}

	public void GoBuyCoins()
	{
		groupNoCoins.SetActive(false);
		HideShopCurrent(true);
		ShowShopCoins(true, false);
	}

	#endregion

	#region no diamonds

	/// <summary>
	/// Works like ShowNoCoins, but when opened from the death screen it also sets
	/// decreaseReviveTime to false. HideNoDiamonds then resets the revive bar on the way back.
	/// </summary>
	public static void ShowNoDiamonds()
	{
		instance._lastUI = instance.currentUI;
		instance.currentUI = UIGroup.noDiamonds;

		instance.groupNoDiamonds.SetActive(true);
		instance.groupShopCoins.SetActive(true);

		if (instance._lastUI == UIGroup.dead)
		{
			GameManager.SharedInstance().decreaseReviveTime = false;
		}
	}

	public void HideNoDiamonds()
	{
		currentUI = _lastUI;
		groupNoDiamonds.SetActive(false);
		groupShopCoins.SetActive(false);

		if (_lastUI == UIGroup.dead)
		{
			ResetReviveBar();
		}
	}

	public void GoBuyDiamonds()
	{
		groupNoDiamonds.SetActive(false);
		HideShopCurrent(true);
		ShowShopCoins(true, false);
	}
	#endregion

	#region hook

	/// <summary>
	/// Returns quietly when no UI manager instance exists.
	/// </summary>
	public static void ShowHook()
	{
		if ( !instance ) return;


		instance._lastUI = instance.currentUI;
		instance.currentUI = UIGroup.hook;

		instance.groupHook.SetActive(true);
	}

	/// <summary>
	/// While TotalHookCoins is above zero, only the prize popup is cleared and the hook is
	/// activated again. At zero, the hook screen closes, the prize coroutines are stopped by the
	/// names they were started with, and the screen HookManager recorded as last seen is reopened.
	/// </summary>
	public void HideHook()
	{
		if (GameManager.SharedInstance().TotalHookCoins > 0)
		{
			hookPopupReward.SetActive(false);
			hookGroupBox.SetActive(false);
			hookGroupReward.SetActive(false);

			GameManager.SharedInstance().hookManager.ActivateHook(false);
		}
		else
		{
			currentUI = _lastUI;
			groupHook.SetActive(false);

			hookPopupReward.SetActive(false);
			hookGroupBox.SetActive(false);
			hookGroupReward.SetActive(false);

			StopCoroutine("ShowPrize");
			StopCoroutine("RotatePrizeGlow");

			GameManager.SharedInstance().hookManager.Hide();

			switch (GameManager.SharedInstance().hookManager.lastUISeen)
			{
				case HookManager.lastUI.SHOP:
					instance.ShowShopCommon();
					instance.ShowShopCommonClouds();
					instance.ShowShopSingleUse(false);
					break;
				case HookManager.lastUI.MISSIONS:
					ShowEndLevel();
					break;
				case HookManager.lastUI.DAILY:
					ShowMain();
					break;
			}
		}
	}

	public void HookRotateLeft()
	{
		HookManager.SharedInstance().Rotate(HookManager.rotation.LEFT);
	}

	public void HookRotateRight()
	{
		HookManager.SharedInstance().Rotate(HookManager.rotation.RIGHT);
	}

	/// <summary>
	/// Stores the prize so ShowPrize can pick its sprite, credits it at once and saves. Coin and
	/// diamond prizes animate immediately, while a present first opens the box, so its animation
	/// waits 0.3 seconds. For a present the count shown is prizeSubTypeAmount, and a cosmetic prize
	/// is only marked owned.
	/// </summary>
	public static void HookPrizeWon(HookPrize.prizeType prizeType, HookPrize.prizeSubType prizeSubType, Cosmetic prizeCosmetic, int prizeAmount, int prizeSubTypeAmount)
	{

		if ( !instance ) return;

		instance.lastHookPrizeType = prizeType;
		instance.lastHookPrizeSubType = prizeSubType;
		instance.lastPrizeCosmetic = prizeCosmetic;

		instance.hookPopupReward.SetActive(true);

		switch (prizeType)
		{
			case HookPrize.prizeType.COIN:
				instance.StartCoroutine("ShowPrize", 0f);
				instance.StartCoroutine("RotatePrizeGlow", 0f);

				instance.hookTextCount.text = prizeAmount.ToString();
				GameManager.SharedInstance().TotalCoins += prizeAmount;
				break;
			case HookPrize.prizeType.DIAMOND:
				instance.StartCoroutine("ShowPrize", 0f);
				instance.StartCoroutine("RotatePrizeGlow", 0f);

				instance.hookTextCount.text = prizeAmount.ToString();
				GameManager.SharedInstance().TotalDiamonds += prizeAmount;
				break;
			case HookPrize.prizeType.PRESENT:

				switch (prizeSubType)
				{
					case HookPrize.prizeSubType.BOOST:
						ShopManager.instance.BoostCount += prizeSubTypeAmount;
						break;
					case HookPrize.prizeSubType.SUPERBOOST:
						ShopManager.instance.SuperBoostCount += prizeSubTypeAmount;
						break;
					case HookPrize.prizeSubType.DOUBLE_COINS:
						ShopManager.instance.DoubleCoinsCount += prizeSubTypeAmount;
						break;
					case HookPrize.prizeSubType.BOMB:
						ShopManager.instance.BombCount += prizeSubTypeAmount;
						break;
					case HookPrize.prizeSubType.REVIVE:
						ShopManager.instance.ReviveCount += prizeSubTypeAmount;
						break;
					case HookPrize.prizeSubType.COSMETIC:
						prizeCosmetic.owned = true;
						break;
				}

				instance.hookTextCount.text = prizeSubTypeAmount.ToString();

				instance.hookGroupBox.SetActive(true);
				instance.hookGroupBox.GetComponent<Animator>().SetTrigger("Open");

				instance.StartCoroutine("ShowPrize", 0.3f);
				instance.StartCoroutine("RotatePrizeGlow", 0.3f);

				break;
		}

		// The analytics value is prizeSubTypeAmount, including for coin and diamond prizes.
		GoogleAnalytics.Client.SendEventHit("Hook", prizeType.ToString(), prizeSubType.ToString(), prizeSubTypeAmount);

		SettingsManager.SaveInventory("UIManager, HookPrizeWon", false);
		SettingsManager.SaveGameStats(true);
	}

	/// <summary>
	/// Pops the reward in by growing its scale from 0 to 1.2 over 0.3 seconds, then settling to 1
	/// over 0.1 seconds. The scale is finally set to exactly 1 because a loop's last frame rarely
	/// lands exactly on the end time.
	/// </summary>
	IEnumerator ShowPrize(float delay)
	{
		yield return new WaitForSeconds(delay);

		Vector3 origin = new Vector3(0f, 0f, 0f);
		Vector3 mid = new Vector3(1.2f, 1.2f, 1.2f);
		Vector3 target = new Vector3(1f, 1f, 1f);

		float growSeconds = 0.3f;
		float settleSeconds = 0.1f;

		hookGroupReward.SetActive(true);
		hookImageReward.material = materialGame2;

		switch (lastHookPrizeType)
		{
			case HookPrize.prizeType.PRESENT:
				switch (lastHookPrizeSubType)
				{
					case HookPrize.prizeSubType.BOOST:
						hookImageReward.sprite = spriteSingleUseBoost;
						break;
					case HookPrize.prizeSubType.SUPERBOOST:
						hookImageReward.sprite = spriteSingleUseSuperBoost;
						break;
					case HookPrize.prizeSubType.DOUBLE_COINS:
						hookImageReward.sprite = spriteSingleUseDoubleCoins;
						break;
					case HookPrize.prizeSubType.BOMB:
						hookImageReward.sprite = spriteSingleUseBomb;
						break;
					case HookPrize.prizeSubType.REVIVE:
						hookImageReward.sprite = spriteSingleUseRevive;
						break;
					case HookPrize.prizeSubType.COSMETIC:
						hookImageReward.sprite = lastPrizeCosmetic.sprite;
						hookImageReward.material = materialCosmetics;
						break;
				}

				// Presents use a 200 by 200 icon, while coins and diamonds use 303 by 256.
				hookImageReward.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
				break;
			case HookPrize.prizeType.COIN:
				hookImageReward.sprite = spriteImageRewardCoins;
				hookImageReward.GetComponent<RectTransform>().sizeDelta = new Vector2(303, 256);
				break;
			case HookPrize.prizeType.DIAMOND:
				hookImageReward.sprite = spriteImageRewardDiamonds;
				hookImageReward.GetComponent<RectTransform>().sizeDelta = new Vector2(303, 256);
				break;
		}

		// slow phase
		float startTime = Time.time;
		while (Time.time < startTime + growSeconds)
		{
			hookGroupReward.transform.localScale = Vector3.Lerp(origin, mid, (Time.time - startTime) / growSeconds);
			yield return null;
		}

		startTime = Time.time;
		// fast phase
		while (Time.time < startTime + settleSeconds)
		{
			hookGroupReward.transform.localScale = Vector3.Lerp(mid, target, (Time.time - startTime) / settleSeconds);
			yield return null;
		}

		hookGroupReward.transform.localScale = target;
	}

	/// <summary>
	/// Turns the glow by -3 degrees about z every frame for 10 seconds, so its speed depends on the
	/// frame rate.
	/// </summary>
	IEnumerator RotatePrizeGlow(float delay)
	{
		yield return new WaitForSeconds(delay);

		float time = 10;

		float startTime = Time.time;
		while (Time.time < startTime + time)
		{
			hookRadiusGlow.transform.Rotate(0f, 0f, -3);
			yield return null;
		}
	}

	#endregion
	#endregion
}
