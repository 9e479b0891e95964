// The scene's claw machine, sound, social services and the game manager's references.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

internal static partial class Scene
{
	static void BuildAudio()
	{
		AudioManager am = Add<AudioManager>(Make("AudioManager", null));
		// One blank track for each music list; FillArt gives every clip its placeholder.
		am.mainMusic = new AudioClip[] { (AudioClip)Blank(typeof(AudioClip), "mainMusic") };
		am.menuMusic = new AudioClip[] { (AudioClip)Blank(typeof(AudioClip), "menuMusic") };
	}

	static HookPrize Prize(string name, Transform parent, HookPrize.prizeType type, float x, float z)
	{
		GameObject go = Make(name, parent, x, 0.5f, z);
		go.tag = "HookPrize";
		// The claw's raycast finds prizes on layer 18.
		go.layer = PrizeFloorLayer;
		Box(go, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f), false);
		Add<Rigidbody>(go);
		Add<MeshRenderer>(go);
		HookPrize p = Add<HookPrize>(go);
		p.type = type;
		return p;
	}

	static void BuildHook()
	{
		// The claw machine stands apart from the course, with its own camera looking at its front
		// (-z): the joystick in the middle of the screen, the button on its right third.
		GameObject go = Make("HookMachine", null, 1000, 0, 0);
		HookManager hm = Add<HookManager>(go);
		// The claw's bounds are world x and z: those of the machine where it stands.
		hm.limits = new Vector4(1000.4f, 999.6f, 0.4f, -0.4f);
		hm.cam = Add<Camera>(Make("HookCamera", go.transform, 0, 1.5f, -2));
		hm.background = Make("Background", go.transform);
		// The prizes lie on a floor whose top is at y 0.9; the claw hangs at y 2 and moves down its
		// local -z (the model's axes).
		GameObject floor = Make("Floor", go.transform);
		Box(floor, new Vector3(0, 0.4f, 0), new Vector3(1.2f, 1, 1.2f), false);
		hm.joystickRef = Make("JoystickRef", go.transform, 0, 1.5f, -1).transform;
		GameObject ctl = Make("HookController", go.transform, 0, 2, 0);
		hm.controller = Add<HookController>(ctl);
		GameObject hk = Make("Hook", ctl.transform);
		hk.transform.localEulerAngles = new Vector3(-90, 0, 0);
		Add<SkinnedMeshRenderer>(hk);
		Box(hk, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f), true);
		Hook hook = Add<Hook>(hk);
		hook.pivot = Make("Pivot", hk.transform, 0, 0, -0.15f).transform;
		hook.topBone = Make("TopBone", hk.transform).transform;
		// Above the prize box, where the claw carries a prize.
		hook.prizeBoxHelper = Make("PrizeBoxHelper", go.transform, 0.8f, 2.1f, -0.8f).transform;
		// Show turns the claw on; its intro ends with the event that takes a ticket and gives control.
		Add<AnimatorController>(hk);
		States(hk, "INTRO:1:ActivateHook");
		hm.controller.hook = hook;
		// A button and a joystick on each of the four sides, which turn with the background: after
		// n turns to the right, side n faces the camera.
		hm.buttons = new Animator[4];
		hm.joysticks = new HookJoystick[4];
		for (int i = 0; i < 4; i++) {
			Quaternion side = Quaternion.Euler(0, -90 * i, 0);
			Vector3 at = side * new Vector3(0.22f, 1.5f, -1);
			GameObject button = Make("Button" + i, hm.background.transform, at.x, at.y, at.z);
			button.layer = HookUILayer;
			Box(button, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f), false);
			Add<MeshRenderer>(button);
			Add<HookButton>(button).type = HookButton.buttonType.BUTTON;
			hm.buttons[i] = States(button, "IDLE:1", "PRESS:0.3");
			// The stick stands up along its local forward; its knob (the trigger) is what the finger grabs.
			at = side * new Vector3(0, 1.3f, -1);
			GameObject joy = Make("Joystick" + i, hm.background.transform, at.x, at.y, at.z);
			joy.transform.rotation = side * Quaternion.Euler(-90, 0, 0);
			hm.joysticks[i] = Add<HookJoystick>(joy);
			GameObject jt = Make("JoystickTrigger" + i, joy.transform, 0, 0, 0.2f);
			jt.layer = HookUILayer;
			Box(jt, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f), false);
			Add<MeshRenderer>(jt);
			Add<HookButton>(jt).type = HookButton.buttonType.JOYSTICK;
			hm.joysticks[i].trigger = jt.transform;
		}
		// One spawn point for each prize shown (5 and a spare when diamonds are hidden), one under the claw.
		hm.prizeSpawn = Make("PrizeSpawn", go.transform).transform;
		for (int i = 0; i < 6; i++) {
			Make("SpawnPoint" + i, hm.prizeSpawn, -0.3f + (i % 3) * 0.3f, 1.05f, i < 3 ? 0 : 0.3f);
		}
		hm.prizeHolder = Make("Prizes", go.transform).transform;
		HookPrize.prizeType[] kinds = { HookPrize.prizeType.COIN, HookPrize.prizeType.COIN, HookPrize.prizeType.DIAMOND, HookPrize.prizeType.PRESENT, HookPrize.prizeType.PRESENT, HookPrize.prizeType.PRESENT };
		for (int i = 0; i < kinds.Length; i++) {
			HookPrize p = Prize("Prize" + kinds[i] + i, hm.prizeHolder, kinds[i], 0, 0);
			if (i == 0) {
				hm.coinPrize = p;
			}
		}
		hm.sparePrizeHolder = Make("SparePrizes", go.transform).transform;
		Prize("SpareCoin", hm.sparePrizeHolder, HookPrize.prizeType.COIN, 0, 0);
		GameObject chute = Make("PrizeTrigger", go.transform, 0.8f, 0.5f, -0.8f);
		Box(chute, Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f), true);
		Add<Rigidbody>(chute).isKinematic = true;
		Add<PrizeTrigger>(chute);
	}

	static void BuildSocial()
	{
		Add<FacebookInitManager>(Make("FacebookInitManager", null));
		FacebookManager fb = Add<FacebookManager>(Make("FacebookManager", null));
		// The leaderboard's fake entries, as its inspector list holds them.
		string[] names = { "Marta", "Jordi", "Laia" };
		for (int i = 0; i < names.Length; i++) {
			FacebookLeaderboardUser u = new FacebookLeaderboardUser(string.Empty, names[i], false, true);
			u.scoreTriathlon = 1500 * (i + 1);
			fb.fakeLeaderboardEntries.Add(u);
		}
		Add<GameSocialManager>(Make("GameSocialManager", null));
		Add<AdManager>(Make("AdManager", null));
		Add<InAppManager>(Make("InAppManager", null));
		ShopManager shop = Add<ShopManager>(Make("ShopManager", null));
		shop.wrapperCharacterStore = Make("WrapperCharacterStore", shop.transform);
		// Resource paths of the cosmetics and the shop cameras, and the prefabs behind them.
		foreach (FieldInfo f in typeof(ShopManager).GetFields().Where(f => f.FieldType == typeof(string) && (f.Name.StartsWith("cosmetic") || f.Name.EndsWith("Resource")))) {
			string path = "Characters/" + f.Name;
			f.SetValue(shop, path);
			GameObject prefab = f.Name.EndsWith("Resource") ? Make(f.Name, null) : Character(f.Name, null);
			if (f.Name == "shopCameraResource") {
				Parts(Add<CameraShop>(prefab), prefab.transform);
			}
			Resources.Add(path, prefab);
			prefabs.Add(prefab);
		}
		GameObject na = Character("NotAvalaible", null);
		Resources.Add("Characters/NotAvalaible", na);
		prefabs.Add(na);
	}

	/// <summary>The game manager's references: each field gets the scene's object of its type.</summary>
	static void Wire(GameManager gm)
	{
		for (Type t = gm.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!typeof(Component).IsAssignableFrom(f.FieldType) || f.GetValue(gm) as UnityEngine.Object) {
					continue;
				}
				object v = null;
				if (f.FieldType == typeof(PoolManager)) {
					v = f.Name.ToLower().Contains("item") ? itemsPool : tracksPool;
				}
				else if (f.FieldType == typeof(Transform)) {
					v = f.Name == "ambient" ? Make("Ambient", null).transform : null;
				}
				else if (f.FieldType == typeof(MinigameManager)) {
					v = Find("Minigame01").GetComponent<MinigameManager>();
				}
				else {
					v = roots.Where(r => !prefabs.Contains(r)).SelectMany(r => r.GetComponentsInChildren<Component>(true)).FirstOrDefault(c => f.FieldType.IsInstanceOfType(c));
				}
				if (v != null) {
					f.SetValue(gm, v);
				}
			}
		}
	}
}
