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
		new[] { "main", "groupMain" }, new[] { "inGame", "groupInGame" }, new[] { "ingame", "groupInGame" },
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
		Parts(ui, cv.transform, n => UIParent(n, holders, cv.transform));
		Add<Button>(ui.shopBackgroundCoins.gameObject);
		Add<Button>(ui.shopBackgroundDiamonds.gameObject);
		States(ui.tutorialHand, "IDLE:1");
		States(ui.fbspotGroup, "IDLE:1", "Confetti:1.5");
		// Popups, banners, hints and row templates start hidden; the UI code shows them.
		foreach (FieldInfo f in fields.Where(f => !f.Name.StartsWith("group") && hiddenAtStart.IsMatch(f.Name))) {
			object v = f.GetValue(ui);
			foreach (object o in v is Array ? (IEnumerable<object>)(Array)v : new[] { v }) {
				(o as GameObject ?? (o as Component)?.gameObject)?.SetActive(false);
			}
		}
		// The friend list rows are prefabs the UI code instantiates.
		foreach (GameObject row in new[] { ui.endLevelWrapperFriend, ui.endLevelWrapperConnecting, ui.endLevelWrapperInviteFriends }) {
			row.transform.SetParent(null);
			row.SetActive(true);
			prefabs.Add(row);
		}
		// Shop rows hold a level toggle, which the shop code finds in their children.
		foreach (RectTransform item in ui.shopSingleUseItems.Concat(ui.shopPowerupsItems)) {
			Add<Toggle>(Make(item.name + "Toggle", item));
		}
		foreach (Component c in new Component[] { ui.groupShopSingleUse.GetComponent<ShopSingleUse>(), ui.groupShopPowerups.GetComponent<ShopPowerup>(), ui.groupShopSuperpowers.GetComponent<ShopSuperpowers>() }) {
			Parts(c, c.transform);
		}
	}

	static readonly System.Text.RegularExpressions.Regex hiddenAtStart = new System.Text.RegularExpressions.Regex(
		"Popup|Group|Wrapper|Overlay|^tutorial(Shadow|Image|Hand|Text)|PositiveFeedback$|MultiplierCoins$|SwitchMultiplier$|SingleUseIntro$|MedallionUsed$|SingleUseItems$");

	static Transform UIParent(string field, Dictionary<string, Transform> holders, Transform root)
	{
		// "inGamePositiveFeedbackText" goes in "inGamePositiveFeedback", "fbspotRecord" in "fbspotGroup".
		string best = holders.Keys.Where(k => field.Length > k.Length && (field.StartsWith(k) || k.EndsWith("Group") && field.StartsWith(k.Substring(0, k.Length - 5))) && !k.StartsWith("group"))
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
