// The scene's UI: the canvas with UIManager, a group object for each screen it switches, and, in
// each group, the objects, texts and images its fields name, built from the fields themselves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal static partial class Scene
{
	internal static UIManager ui;
	internal static Canvas canvas;

	// Which screen group a UIManager field belongs to, by the start of its name.
	static readonly string[][] groupOfPrefix = {
		new[] { "shopSingleUse", "groupShopSingleUse" }, new[] { "shopPowerups", "groupShopPowerups" },
		new[] { "shopHats", "groupShopHats" }, new[] { "shopSuperpowers", "groupShopSuperpowers" },
		new[] { "shopCoins", "groupShopCoins" }, new[] { "shopMain", "groupShopMain" }, new[] { "shop", "groupShopCommon" },
		new[] { "main", "groupMain" }, new[] { "inGameSingleUse", "groupSingleUse" }, new[] { "inGame", "groupInGame" }, new[] { "ingame", "groupInGame" },
		new[] { "powerupStatus", "groupInGame" }, new[] { "fbspot", "groupInGame" }, new[] { "dead", "groupDead" },
		new[] { "pause", "groupPause" }, new[] { "countdown", "groupCountdown" }, new[] { "endLevel", "groupEndLevel" },
		new[] { "endlevel", "groupEndLevel" }, new[] { "debug", "groupDebug" }, new[] { "textCurrentTrack", "groupDebug" },
		new[] { "textLastTrack", "groupDebug" }, new[] { "options", "groupOptions" }, new[] { "practice", "groupPractice" },
		new[] { "hook", "groupHook" }, new[] { "credits", "groupCredits" }, new[] { "missionsOverlay", "groupMissions" },
		new[] { "missions", "groupMissions" }, new[] { "leaderboards", "groupLeaderboards" }, new[] { "dailyGift", "groupDailyGift" },
		new[] { "appRater", "groupAppRater" }, new[] { "tutorialShop", "groupTutorial" }, new[] { "tutorialMask", "groupTutorial" },
		new[] { "tutorialFrame", "groupTutorial" }, new[] { "tutorialButtonCopy", "groupTutorial" }, new[] { "tutorialHookRotate", "groupHook" },
		new[] { "tutorial", "groupInGame" },
	};

	static void BuildUI()
	{
		GameObject cv = Make("Canvas", null);
		cv.AddComponent<RectTransform>();
		canvas = Add<Canvas>(cv);
		// A portrait 16:9 screen, the layout the UI code is tuned for.
		cv.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 1280);
		Add<EventSystem>(Make("EventSystem", null));
		ui = Add<UIManager>(cv);
		ui.canvasUI = canvas;
		// The screen groups first, each with the components the code reaches through it.
		FieldInfo[] fields = typeof(UIManager).GetFields(BindingFlags.Instance | BindingFlags.Public);
		foreach (FieldInfo f in fields.Where(f => f.Name.StartsWith("group") && f.FieldType == typeof(GameObject))) {
			GameObject g = Make(f.Name, cv.transform);
			f.SetValue(ui, g);
			g.SetActive(f.Name == "groupMain");
		}
		Add<ShopSingleUse>(ui.groupShopSingleUse);
		Add<ShopPowerup>(ui.groupShopPowerups);
		Add<ShopSuperpowers>(ui.groupShopSuperpowers);
		// Then the plain objects, shortest names first, so that "inGamePositiveFeedbackText" lands in
		// "inGamePositiveFeedback".
		Dictionary<string, Transform> holders = new Dictionary<string, Transform>();
		foreach (FieldInfo f in fields.Where(f => f.FieldType == typeof(GameObject) && f.GetValue(ui) == null).OrderBy(f => f.Name.Length)) {
			GameObject g = Make(f.Name, UIParent(f.Name, holders, cv.transform));
			f.SetValue(ui, g);
			holders[f.Name] = g.transform;
		}
		foreach (string n in new[] { "endLevelGroupOffer", "endLevelGroupNoOffer", "endLevelGroupWorld" }) {
			Parts(Add<ShopOffer>(holders[n].gameObject), holders[n]);
		}
		// What the UI code finds on its objects.
		Parts(Add<FacebookFriendUI>(ui.endLevelWrapperFriend), ui.endLevelWrapperFriend.transform);
		Parts(Add<FacebookFriendUI>(ui.endLevelWrapperConnecting), ui.endLevelWrapperConnecting.transform);
		States(ui.missionAccomplishedGroup, "MissionAccomplishedIdle:1", "Show:3");
		States(ui.missionsMultiplier, "Idle:1", "Increment:1");
		Parts(ui, cv.transform, n => UIParent(n, holders, cv.transform));
		// The menu's counts and the revive's price sit on their badge and button, and hide with them.
		ui.mainTextShopInventory.transform.SetParent(ui.mainImageShopInventory.transform, false);
		ui.mainTextVideoDiamonds.transform.SetParent(ui.mainButtonVideoDiamonds.transform, false);
		ui.deadTextReviveCost.transform.SetParent(ui.deadButtonReviveDiamond.transform, false);
		Add<Button>(ui.shopBackgroundCoins.gameObject);
		Add<Button>(ui.shopBackgroundDiamonds.gameObject);
		// The debug group's invincibility toggle calls its handler on each click.
		ui.debugToggleInvincibility.onValueChanged += on => ui.ToggleInvincibility();
		States(ui.tutorialHand, "IDLE:1");
		// The prize popup shows over any screen (the daily gift's on the main one too) and holds the prize.
		ui.hookPopupReward.transform.parent = cv.transform;
		foreach (Component c in new Component[] { ui.hookGroupBox.transform, ui.hookGroupReward.transform, ui.hookRadiusGlow.transform, ui.hookImageReward, ui.hookTextCount, ui.hookButtonPickClose.transform, ui.hookButtonPickDaily.transform }) {
			c.transform.parent = ui.hookPopupReward.transform;
		}
		States(ui.hookGroupBox, "Idle:1", "Open:0.3");
		States(ui.fbspotGroup, "IDLE:1", "Confetti:1.5");
		// The switch multiplier's animation ends by adding the multiplied score.
		Add<SwitchMultiplier>(ui.inGameSwitchMultiplier);
		States(ui.inGameSwitchMultiplier, "SHOW:1.5:UpdateScore");
		// Popups, banners, hints and row templates start hidden; the UI code shows them.
		foreach (FieldInfo f in fields.Where(f => !f.Name.StartsWith("group") && hiddenAtStart.IsMatch(f.Name))) {
			object v = f.GetValue(ui);
			foreach (object o in v is Array ? (IEnumerable<object>)(Array)v : new[] { v }) {
				(o as GameObject ?? (o as Component)?.gameObject)?.SetActive(false);
			}
		}
		// The mission banner stays up: its animator brings it in and out.
		ui.missionAccomplishedGroup.SetActive(true);
		// The hint hands sit side by side in the HUD, the gesture hand inside the wrapper that the hints show.
		foreach (GameObject h in new[] { ui.tutorialHandWrapper, ui.tutorialHandForbidden, ui.tutorialHandForbidden2 }) {
			h.transform.SetParent(ui.groupInGame.transform, false);
		}
		ui.tutorialHand.transform.SetParent(ui.tutorialHandWrapper.transform, false);
		ui.tutorialHand.SetActive(true);
		// The friend list rows are prefabs the UI code instantiates.
		foreach (GameObject row in new[] { ui.endLevelWrapperFriend, ui.endLevelWrapperConnecting, ui.endLevelWrapperInviteFriends }) {
			row.transform.SetParent(null);
			row.SetActive(true);
			prefabs.Add(row);
		}
		// Shop rows hold a level toggle, which the shop code finds in their children.
		foreach (RectTransform item in ui.shopSingleUseItems.Concat(ui.shopPowerupsItems)) {
			GameObject toggle = Make(item.name + "Toggle", item);
			// The row's expandable part: its toggle, laid out and animated open and closed.
			toggle.AddComponent<RectTransform>();
			Add<Toggle>(toggle);
			States(toggle, "Idle:1", "Expand:0.1", "Contract:0.1");
		}
		foreach (Component c in new Component[] { ui.groupShopSingleUse.GetComponent<ShopSingleUse>(), ui.groupShopPowerups.GetComponent<ShopPowerup>(), ui.groupShopSuperpowers.GetComponent<ShopSuperpowers>() }) {
			Parts(c, c.transform);
		}
		// A shop row's price sits in its price group and its label on its buy button; the check starts hidden.
		foreach (ShopItemInfo r in cv.GetComponentsInChildren<ShopItemInfo>(true)) {
			r.priceCurrency.transform.parent = r.priceGroup.transform;
			r.priceValue.transform.parent = r.priceGroup.transform;
			r.buyText.transform.parent = r.buyButton.transform;
			r.check.SetActive(false);
		}
		ui.shopHatsTextButtonBuy.transform.parent = ui.shopHatsButtonBuy.transform;
		ui.shopCoinsCoinsVideoAmount.transform.parent = ui.shopCoinsWrapperVideo.transform;
		ui.shopCoinsCoinsFBAmount.transform.parent = ui.shopCoinsWrapperFB.transform;
		ui.shopCoinsCoinsTWAmount.transform.parent = ui.shopCoinsWrapperTW.transform;
		// The buttons the shop tutorial's four steps point at (ClickButtonCopy presses the step's one):
		// the end screen's shop, the shop's powerups, the magnet row, the magnet's buy.
		ui.tutorialShopStep1.SetParent(ui.groupEndLevel.transform, false);
		ui.tutorialShopStep2.SetParent(ui.groupShopMain.transform, false);
		ui.tutorialShopStep3.SetParent(ui.groupShopPowerups.transform, false);
		ui.tutorialShopStep4.SetParent(ui.groupShopPowerups.transform, false);
		Add<Button>(ui.tutorialShopStep1.gameObject).onClick += () => ui.ShowShopWithAnimation(false);
		Add<Button>(ui.tutorialShopStep2.gameObject).onClick += () => ui.ShowShopPowerups(true);
		Add<Button>(ui.tutorialShopStep3.gameObject).onClick += () => UIManager.OnExpandOrContractItem(ui.shopPowerupsItems[0].GetChild(0).gameObject, true);
		Add<Button>(ui.tutorialShopStep4.gameObject).onClick += ui.groupShopPowerups.GetComponent<ShopPowerup>().BuyMagnet;
	}

	static readonly System.Text.RegularExpressions.Regex hiddenAtStart = new System.Text.RegularExpressions.Regex(
		"Popup|Group|Wrapper|Overlay|^tutorial(Shadow|Image|Hand|Text)|PositiveFeedback$|MultiplierCoins$|SwitchMultiplier$|SingleUseIntro$|MedallionUsed$|inGameSingleUseItems$|PowerupStatuses$");

	static Transform UIParent(string field, Dictionary<string, Transform> holders, Transform root)
	{
		// "inGamePositiveFeedbackText" goes in "inGamePositiveFeedback", "fbspotRecord" in "fbspotGroup".
		string best = holders.Keys.Where(k => field != k && (field.StartsWith(k) || k.EndsWith("Group") && field.StartsWith(k.Substring(0, k.Length - 5))) && !k.StartsWith("group"))
			.OrderByDescending(k => k.Length).FirstOrDefault();
		if (best != null) {
			return holders[best];
		}
		foreach (string[] pg in groupOfPrefix) {
			if (field.StartsWith(pg[0])) {
				return ((GameObject)typeof(UIManager).GetField(pg[1]).GetValue(ui)).transform;
			}
		}
		return root;
	}
}
