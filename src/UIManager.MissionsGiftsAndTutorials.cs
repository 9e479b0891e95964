/*
 * Runs several screens of the shared UIManager instance: in-game praise popups, credits, the
 * missions screen with three mission slots and a hook-ticket progress bar, the friends
 * leaderboard, purchase popups, the daily gift cycle, the rating prompt and a step-by-step shop
 * tutorial. Static entry points reach the single instance, and screen switches record the active
 * group in currentUI. ShowMissions sets a missionsCompleted tally that MissionCompleted counts
 * down before HideMissions routes onward. The daily gift keeps a saved tick timestamp:
 * DailyGiftCheck compares it with now, and PickDailyGift grants the reward and restamps it through
 * DailyGiftStartCountdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using I2.Loc;

public partial class UIManager : MonoBehaviour
{
	
	/// <summary>
	/// Clears any earlier popup first, because HidePositiveFeedback also stops a pending
	/// HideFeedback timer that would otherwise hide this new popup too early. Feedback types with
	/// no case below keep the previous text.
	/// </summary>
	public static void ShowFeedback(PositiveFeedbackType feedbackType)
	{
		instance.HidePositiveFeedback ();

		instance.inGamePositiveFeedback.SetActive (true);
		// The integer Random.Range excludes its maximum, so one of characters 0, 1 or 2 is shown.
		// Character 3 is kept for the coin case.
		instance.ingamePositiveFeedbackCharacters [UnityEngine.Random.Range (0, 3)].SetActive (true);
		
		switch (feedbackType) {
		case PositiveFeedbackType.closeCall:
			instance.inGamePositiveFeedbackText.text = "Sooooo close";
			break;
		case PositiveFeedbackType.towerChangeLane:
			instance.inGamePositiveFeedbackText.text = "Fast fingers";
			break;
		case PositiveFeedbackType.pickDiamond:
			instance.inGamePositiveFeedbackText.text = "It's so shiny";
			break;
		case PositiveFeedbackType.airChangeTwoLanes:
			instance.inGamePositiveFeedbackText.text = "I believe I can fly";
			break;		
		case PositiveFeedbackType.pickAllBoostCoins:
			instance.inGamePositiveFeedbackText.text = "They're all mine";
			break;
		case PositiveFeedbackType.pickShieldDontUse:
			instance.inGamePositiveFeedbackText.text = "Shield? No thanks";
			break;
		case PositiveFeedbackType.pickShieldUse:
			instance.inGamePositiveFeedbackText.text = "Lucky you";
			break;
		case PositiveFeedbackType.pick30Coins:
			instance.inGamePositiveFeedbackText.text = "Wow! Much coins";
			// For thirty coins the fourth character replaces the random one, so all three are
			// switched off whichever was picked.
			instance.ingamePositiveFeedbackCharacters [0].SetActive (false);
			instance.ingamePositiveFeedbackCharacters [1].SetActive (false);
			instance.ingamePositiveFeedbackCharacters [2].SetActive (false);
			instance.ingamePositiveFeedbackCharacters [3].SetActive (true);
			break;
		case PositiveFeedbackType.newRecord:
			instance.inGamePositiveFeedbackText.text = "New record!";
			break;
		case PositiveFeedbackType.bikeSkid:
			instance.inGamePositiveFeedbackText.text = "WHOOOSH";
			break;		
		}

		// Started by name, with 2 seconds as its argument, so that StopCoroutine("HideFeedback")
		// in HidePositiveFeedback can cancel it.
		instance.StartCoroutine ("HideFeedback", 2f);
		
	}
	
	/// <summary>
	/// Resets the popup and all four characters and cancels the pending timer. ShowFeedback calls
	/// it before each new popup.
	/// </summary>
	public void HidePositiveFeedback()
	{
		instance.inGamePositiveFeedback.SetActive (false);
		instance.ingamePositiveFeedbackCharacters [0].SetActive (false);
		instance.ingamePositiveFeedbackCharacters [1].SetActive (false);
		instance.ingamePositiveFeedbackCharacters [2].SetActive (false);
		instance.ingamePositiveFeedbackCharacters [3].SetActive (false);
		instance.StopCoroutine ("HideFeedback");
	}

	/// <summary>
	/// Waits the given time, then hides the popup the same way HidePositiveFeedback does. It is
	/// cancelled by name when a newer popup starts.
	/// </summary>
	IEnumerator HideFeedback(float seconds)
	{
		yield return new WaitForSeconds (seconds);
		instance.inGamePositiveFeedback.SetActive (false);
		instance.ingamePositiveFeedbackCharacters [0].SetActive (false);
		instance.ingamePositiveFeedbackCharacters [1].SetActive (false);
		instance.ingamePositiveFeedbackCharacters [2].SetActive (false);
		instance.ingamePositiveFeedbackCharacters [3].SetActive (false);
	}


	/// <summary>
	/// Shuffles the eight credit entries, then puts the first four in the left column and the last
	/// four in the right. The indexing below needs exactly eight entries.
	/// </summary>
	public void ShowCredits()
	{
		currentUI = UIGroup.credits;
		groupCredits.SetActive (true);

		List<string> names = new List<string>();
		names.Add("Marco Vidal");
		names.Add("Lucas Ferrer");
		names.Add("Pablo Ortega");
		names.Add("Diego Navarro");
		names.Add("Ivan Castro");
		names.Add("Rafael Soler");
		names.Add("Tomas Rubio");
		names.Add("Hugo Prieto");


		// Each pass moves a random remaining entry into randomList and removes it from names, so
		// every entry is placed exactly once. With eight entries the loop runs eight times.
		System.Random rnd = new System.Random(); 
		List<string> randomList = new List<string>(); 
		while (names.Count > 0) { 
			int rndIndex = rnd.Next(names.Count); 
			randomList.Add(names[rndIndex]); 
			names.RemoveAt(rndIndex); 
		}

		// Shuffled positions 0 to 3 form the left column and 4 to 7 the right, one per line.
		creditsLeft.text = randomList[0] + "\n" + randomList[1] + "\n" + randomList[2] + "\n" + randomList[3];
		creditsRight.text = randomList[4] + "\n" + randomList[5] + "\n" + randomList[6] + "\n" + randomList[7];
	}

	/// <summary>
	/// Sets currentUI back to the options group as well as hiding the panel.
	/// </summary>
	public void HideCredits()
	{
		currentUI = UIGroup.options;
		groupCredits.SetActive (false);
	}

	public void ButtonEasterEgg()
	{
	}


	#region Missions

	/// <summary>
	/// updateMissions true is the post-run mode: it settles pending missions, rewards the finished
	/// ones and plays their exit animations. false only shows the slots, with the continue button
	/// and dark overlay visible at once. The flag is stored so HideMissions knows where to go next.
	/// </summary>
	public void ShowMissions(bool updateMissions)
	{
		this.updateMissions = updateMissions;

		currentUI = UIGroup.missions;

		groupMissions.SetActive (true);

		UpdateCoinsInventory ();
		UpdateMultiplierValue ();

		// Only MissionCompleted sets this back to true, so HideMissions loads the hook scene only
		// when a ticket was earned during this visit.
		hookCoinCompleted = false;

		if (updateMissions) 
		{
			HideInGame ();
			HideDead ();

			// Counts the finished missions shown in this visit. MissionCompleted decrements it,
			// and the continue button appears when it reaches zero.
			missionsCompleted = 0;

			missionsButtonContinue.SetActive (false);
			missionsOverlayDark.SetActive (false);

			// Si no quedan misiones pendientes, regenera todas
			int count = 0;
			for (int i = 0; i < GameManager.SharedInstance ().collectableManager.missionList.Count; i++) 
			{
				if (!GameManager.SharedInstance ().collectableManager.missionList [i].isDone)
					count++;
			}
			// Regenerates missions once fewer are pending than there are active slots. For
			// example, with maxActiveMissions 3 and 2 pending, 2 <= 2 triggers the reset.
			if (count <= GameManager.SharedInstance ().collectableManager.maxActiveMissions - 1) 
			{
				GameManager.SharedInstance ().collectableManager.ResetAllMissions (false);
			}
				

			// Movimiento del fondo negro según las misiones que llevo
			if (GameManager.SharedInstance ().collectableManager.MissionsCompletedEver % 3 == 0)
				instance.missionsOverlayHook.localPosition = new Vector2 (instance.missionsOverlayHook.localPosition.x, 0);
			else if (GameManager.SharedInstance ().collectableManager.MissionsCompletedEver % 3 == 1)
				instance.missionsOverlayHook.localPosition = new Vector2 (instance.missionsOverlayHook.localPosition.x, 188 / 2);
			else if (GameManager.SharedInstance ().collectableManager.MissionsCompletedEver % 3 == 2)
				instance.missionsOverlayHook.localPosition = new Vector2 (instance.missionsOverlayHook.localPosition.x, 188);

			// Actualizar las misiones, sólo las 3 primeras - Activar las que están completas y sumarlas a missionsCompleted
			if (GameManager.SharedInstance ().collectableManager.activeMissionList.Count > 0) {			
				// A slot is filled only when the active list reaches it. A slot beyond the list's
				// length keeps the mission it had before. missionNumber is the slot index.
				missionsMission1.FillData (GameManager.SharedInstance ().collectableManager.activeMissionList [0]);
				missionsMission1.missionNumber = 0;			
			}

			if (GameManager.SharedInstance ().collectableManager.activeMissionList.Count > 1) {			
				missionsMission2.FillData (GameManager.SharedInstance ().collectableManager.activeMissionList [1]);
				missionsMission2.missionNumber = 1;			
			}

			if (GameManager.SharedInstance ().collectableManager.activeMissionList.Count > 2) {			
				missionsMission3.FillData (GameManager.SharedInstance ().collectableManager.activeMissionList [2]);
				missionsMission3.missionNumber = 2;			
			}

			// Staggers the exit animations of finished slots by 1.5 seconds each. If slots 1 and 3
			// are done, they exit at 0.5 and 2.0 seconds.
			float delay = 0.5f; // delay anim misión 1
			if (missionsMission1.mission.isDone) {
				missionsMission1.mission.isRewarded = true;
				CustomPlayerPrefs.DeleteKey (string.Format ("Mission_{0}_isRewarded", missionsMission1.mission.ID));
				missionsCompleted++;
				missionsMission1.Exit (delay);
				delay += 1.5f;
			}
			if (missionsMission2.mission.isDone) {
				missionsMission2.mission.isRewarded = true;
				CustomPlayerPrefs.DeleteKey (string.Format ("Mission_{0}_isRewarded", missionsMission2.mission.ID));
				missionsCompleted++;
				missionsMission2.Exit (delay);
				delay += 1.5f;
			}
			if (missionsMission3.mission.isDone) {
				missionsMission3.mission.isRewarded = true;
				CustomPlayerPrefs.DeleteKey (string.Format ("Mission_{0}_isRewarded", missionsMission3.mission.ID));
				missionsCompleted++;
				missionsMission3.Exit (delay);
				delay += 1.5f;
			}

			// With no finished mission, nothing will count the tally down to reveal the continue
			// button, so it is shown immediately.
			if (missionsCompleted == 0)
			{
				missionsButtonContinue.SetActive (true);
			}
		}
		else
		{
			// Browsing mode: no rewards and no exits, just the current slots and the bar position.
			missionsButtonContinue.SetActive (true);
			missionsOverlayDark.SetActive (true);

			// Movimiento del fondo negro según las misiones que llevo
			if (GameManager.SharedInstance ().collectableManager.MissionsCompletedEver % 3 == 0)
				instance.missionsOverlayHook.localPosition = new Vector2 (instance.missionsOverlayHook.localPosition.x, 0);
			else if (GameManager.SharedInstance ().collectableManager.MissionsCompletedEver % 3 == 1)
				instance.missionsOverlayHook.localPosition = new Vector2 (instance.missionsOverlayHook.localPosition.x, 188 / 2);
			else if (GameManager.SharedInstance ().collectableManager.MissionsCompletedEver % 3 == 2)
				instance.missionsOverlayHook.localPosition = new Vector2 (instance.missionsOverlayHook.localPosition.x, 188);
			// Actualizar las misiones, sólo las 3 primeras
			if (GameManager.SharedInstance ().collectableManager.activeMissionList.Count > 0) {			
				missionsMission1.FillData (GameManager.SharedInstance ().collectableManager.activeMissionList [0]);
				missionsMission1.missionNumber = 0;			
			}					
			if (GameManager.SharedInstance ().collectableManager.activeMissionList.Count > 1) {			
				missionsMission2.FillData (GameManager.SharedInstance ().collectableManager.activeMissionList [1]);
				missionsMission2.missionNumber = 1;			
			}					
			if (GameManager.SharedInstance ().collectableManager.activeMissionList.Count > 2) {			
				missionsMission3.FillData (GameManager.SharedInstance ().collectableManager.activeMissionList [2]);
				missionsMission3.missionNumber = 2;			
			}
		}

	}

	/// <summary>
	/// Resets the slot and multiplier animators to Idle before hiding, so the next visit starts
	/// from their rest state. It then goes to the hook scene if a ticket was earned, to the
	/// end-level screen after a run, and otherwise to the main menu.
	/// </summary>
	public void HideMissions()
	{
		missionsMission1.animator.SetTrigger ("Idle");
		missionsMission2.animator.SetTrigger ("Idle");
		missionsMission3.animator.SetTrigger ("Idle");
		missionsMultiplier.GetComponent<Animator> ().SetTrigger ("Idle");

		groupMissions.SetActive (false);

		// Para entrar en los hooks
		if (hookCoinCompleted) 
		{
			GameManager.SharedInstance ().LoadHook (HookManager.lastUI.MISSIONS, false);
		}
		else
		{
			// Vuelve a al pantalla inicial de la rueda
			if (updateMissions) 
			{
				ShowEndLevel ();
			}
			else
			{
				currentUI = UIGroup.main;
				// groupMissions SE DESACTIVA ANTES
			}
		}
	}

	/// <summary>
	/// Drives the three-step hook bar from MissionsCompletedEver modulo 3, read as it stands when
	/// called. Remainder 1 snaps the bar to 0 and slides it to 94, and remainder 2 slides it to
	/// 188. Remainder 0 fills it to 282, grants a hook ticket and animates the multiplier if it is
	/// below the maximum. For example, totals 4, 5 and 6 give remainders 1, 2 and 0.
	/// </summary>
	public static void MissionCompleted()
	{
		instance.missionsCompleted--;

		if (GameManager.SharedInstance ().collectableManager.MissionsCompletedEver % 3 == 0) 
		{
			if (GameManager.SharedInstance ().scoreMultiplier < GameManager.SharedInstance ().maxScoreMultiplier) {
				instance.missionsMultiplier.GetComponent<Animator> ().SetTrigger ("Increment");	
			} 
			else 
			{
				// At or above the maximum no increment animation plays, and the multiplier is
				// clamped to maxScoreMultiplier.
				GameManager.SharedInstance ().scoreMultiplier = GameManager.SharedInstance ().maxScoreMultiplier;
			}
				
			instance.hookCoinCompleted = true;			
			// The ticket total is set to 1 rather than added to.
			GameManager.SharedInstance ().TotalHookCoins = 1;
			GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.GET_HOOK_TICKET, 1);
						
			// The last argument true fires the hook image's DoAnim trigger once the bar reaches
			// the full position.
			instance.StartCoroutine (instance.MoveOverlayHook (instance.missionsOverlayHook, instance.missionsOverlayHook.localPosition, new Vector2 (instance.missionsOverlayHook.localPosition.x, 282), 0.2f, true));
		} 
		else if (GameManager.SharedInstance ().collectableManager.MissionsCompletedEver % 3 == 1) 
		{
			instance.missionsOverlayHook.localPosition = new Vector2 (instance.missionsOverlayHook.localPosition.x, 0);
			instance.StartCoroutine (instance.MoveOverlayHook (instance.missionsOverlayHook, instance.missionsOverlayHook.localPosition, new Vector2 (instance.missionsOverlayHook.localPosition.x, 188f / 2f), 0.2f, false));
		} 
		else if (GameManager.SharedInstance ().collectableManager.MissionsCompletedEver % 3 == 2) 
		{
			instance.StartCoroutine (instance.MoveOverlayHook (instance.missionsOverlayHook, instance.missionsOverlayHook.localPosition, new Vector2 (instance.missionsOverlayHook.localPosition.x, 188f), 0.2f, false));
		}

		// Once the last finished mission of this visit is counted, the continue button appears
		// after 0.8 seconds.
		if (instance.missionsCompleted == 0) 
		{
			instance.StartCoroutine(instance.ActivateMissionsButtonAfterDelay (0.8f));
		}

	}

	/// <summary>
	/// Moves the transform linearly by the elapsed fraction of the duration, one step per frame.
	/// The final assignment snaps it exactly onto target, because the last frame inside the loop
	/// stops short of fraction 1.
	/// </summary>
	IEnumerator MoveOverlayHook(RectTransform rt, Vector2 source, Vector2 target, float seconds, bool doAnim)
	{
		float startTime = Time.time;
		while (Time.time < startTime + seconds)
		{		
			rt.localPosition = Vector3.Lerp (source, target, (Time.time - startTime) / seconds);
			yield return null;
		}
		rt.localPosition = target;

		if (doAnim) 
		{
			missionsImageHook.SetTrigger ("DoAnim");		
		}
	}

	/// <summary>
	/// Shows the multiplier prefixed with "x", so a multiplier of 3 reads "x3".
	/// </summary>
	public static void UpdateMultiplierValue()
	{
		instance.missionsTextMultiplierValue.text = "x" + GameManager.SharedInstance ().scoreMultiplier;
	}

	/// <summary>
	/// Flies the white coin from origin to the coin inventory icon in 0.3 seconds, lerping both
	/// position and scale. The reward is floored, so 150.7 grants 150 coins.
	/// </summary>
	public static void MissionsAddCoinsAnim(RectTransform origin, float reward)
	{
		instance.StartCoroutine (instance.AddCoinsAnim (instance.missionsWhiteCoin.GetComponent<RectTransform>(), origin.position, instance.missionsImageCoinsInventory.GetComponent<RectTransform>().position, origin.localScale, instance.missionsImageCoinsInventory.GetComponent<RectTransform>().localScale, 0.3f, Mathf.FloorToInt(reward)));
	}

	/// <summary>
	/// Coins are added to the store and the inventory text refreshed only after the flight ends.
	/// The counter therefore changes as the coin arrives, not when the animation starts.
	/// </summary>
	IEnumerator AddCoinsAnim(RectTransform rt, Vector3 sourcePos, Vector3 targetPos, Vector3 sourceScale, Vector3 targetScale, float seconds, int reward)
	{
		rt.gameObject.SetActive (true);

		rt.position = sourcePos;
		rt.localScale = sourceScale;

		float startTime = Time.time;
		while (Time.time < startTime + seconds)
		{		
			rt.position = Vector3.Lerp (sourcePos, targetPos, (Time.time - startTime) / seconds);
			rt.localScale = Vector3.Lerp (sourceScale, targetScale, (Time.time - startTime) / seconds);
			yield return null;
		}
		rt.position = targetPos;
		rt.localScale = targetScale;

		rt.gameObject.SetActive (false);

		GameManager.SharedInstance ().AddCoinsStore (reward);

		UpdateCoinsInventory ();
	}
		

	/// <summary>
	/// Delays the continue button so it appears after the last bar movement rather than during it.
	/// </summary>
	IEnumerator ActivateMissionsButtonAfterDelay(float delay)
	{
		yield return new WaitForSeconds (delay);
		instance.missionsButtonContinue.SetActive (true);
	}
	#endregion Missions

	#region Leaderboards

	/// <summary>
	/// Opening sets currentUI to leaderboards, and closing sets it to main.
	/// </summary>
	public void ShowLeaderboards()
	{
		currentUI = UIGroup.leaderboards;
		groupLeaderboards.SetActive (true);
	}

	public void HideLeaderboards()
	{
		currentUI = UIGroup.main;
		groupLeaderboards.SetActive (false);
	}
		
	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so childCount stays the same while
	/// this loop runs over every child. A single connecting row is then placed at the top.
	/// </summary>
	public static void LeaderboardsConnectingToFB()
	{		
		// Limpiar de gameobjects
		for (int i = 0; i < instance.leaderboardsScrollFB.transform.childCount; i++) 
		{
			Destroy (instance.leaderboardsScrollFB.transform.GetChild (i).gameObject);
		}

		// Creo el wrapper
		GameObject wrapper = (GameObject)Instantiate (instance.endLevelWrapperConnecting);
		wrapper.GetComponent<RectTransform> ().SetParent (instance.leaderboardsScrollFB.transform);
		wrapper.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
		wrapper.GetComponent<RectTransform> ().localScale = new Vector3 (1, 1, 1);
	}

	/// <summary>
	/// Rebuilds the friends list and scrolls to the player's own row.
	/// </summary>
	public static void LeaderboardsFillFacebookFriends(List<string> friends)
	{		
		// Limpiar de gameobjects
		for (int i = 0; i < instance.leaderboardsScrollFB.transform.childCount; i++) 
		{
			Destroy (instance.leaderboardsScrollFB.transform.GetChild (i).gameObject);
		}

		int myPosition = 0;

		// Crear los nuevos
		for (int i = 0; i < friends.Count; i++) 
		{
			// Entries marked fake and friends with no positive triathlon score are skipped.
			FacebookLeaderboardUser friend = FacebookManager.GetLeaderboardUser (friends [i]);

			if (friend.fake)
				continue;

			if (friend.GetScore (FacebookManager.Leaderboard.TRIATHLON) <= 0)
				continue;

			// Creo el wrapper
			GameObject wrapper = (GameObject)Instantiate (instance.endLevelWrapperFriend);
			wrapper.GetComponent<RectTransform> ().SetParent (instance.leaderboardsScrollFB.transform);
			// Rows are 90 units apart by their index in friends, so a skipped entry leaves its
			// slot empty.
			wrapper.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -90 * i);
			wrapper.GetComponent<RectTransform> ().localScale = new Vector3 (1, 1, 1);		
				
			// Lo relleno
			wrapper.GetComponent<FacebookFriendUI> ().Set (friend.pictureUrl, friend.name, Util.FormatScore (friend.scoreTriathlon, true));
			// Descarga la foto de forma asíncrona
			friend.SetPhoto (wrapper.GetComponent<FacebookFriendUI> ().friendImage);

			// myPosition keeps the index of the player's own entry, or 0 if it is not in the list.
			if (friend.myself)
				myPosition = i;
		}

		// Botón de invitar amigos al final de la lista
		GameObject inviteWrapper = (GameObject)Instantiate (instance.endLevelWrapperInviteFriends);
		inviteWrapper.GetComponent<RectTransform> ().SetParent (instance.leaderboardsScrollFB.transform);
		// The invite button goes 20 units below the last possible row. With 10 friends it sits at
		// -920.
		inviteWrapper.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -90 * friends.Count - 20);
		inviteWrapper.GetComponent<RectTransform> ().localScale = new Vector3 (1, 1, 1);

		// Content height is 90 per friend plus 130 for the invite button and margins, so 10
		// friends give 1030.
		instance.leaderboardsScrollFB.GetComponent<RectTransform> ().sizeDelta = new Vector2 (instance.leaderboardsScrollFB.GetComponent<RectTransform> ().sizeDelta.x, 90 * friends.Count + 130);

		// Coloca el scroll en la posición del jugador
		instance.leaderboardsFriendsScrollbar.value = 1f - 1f / (friends.Count - 3f + 1.44f) * (myPosition - 1f);
	}

	#endregion Leaderboards

	#region Buy

	/// <summary>
	/// The buying popup stays until HidePopupBuying is called. The error popup below hides itself
	/// after 1.5 seconds.
	/// </summary>
	public static void ShowPopupBuying()
	{
		instance.groupPopupBuying.SetActive (true);
	}

	public static void HidePopupBuying()
	{
		instance.groupPopupBuying.SetActive (false);
	}

	public static void ShowPopupBuyingError()
	{
		instance.groupPopupBuyingError.SetActive (true);
		instance.StartCoroutine (instance.HidePopupBuyingError (1.5f));
	}

	IEnumerator HidePopupBuyingError(float delay)
	{
		yield return new WaitForSeconds (delay);

		groupPopupBuyingError.SetActive (false);
	}
	#endregion Buy

	#region DailyGift

	/// <summary>
	/// Highlights the current day's slot, with day 5 and every later day sharing the fifth slot.
	/// The day is kept in currentDailyGift for PickDailyGift.
	/// </summary>
	public void ShowDailyGift(int dailyGift)
	{
		currentDailyGift = dailyGift;
		groupDailyGift.SetActive (true);

		if (currentDailyGift == 1) {
			dailyGiftBack1.color = dailyGiftColorCurrent;
		} 
		else if (currentDailyGift == 2) {
			dailyGiftBack2.color = dailyGiftColorCurrent;
		} 
		else if (currentDailyGift == 3) {
			dailyGiftBack3.color = dailyGiftColorCurrent;
		} 
		else if (currentDailyGift == 4) {
			dailyGiftBack4.color = dailyGiftColorCurrent;
		} 
		else if (currentDailyGift >= 5) {
			dailyGiftBack5.color = dailyGiftColorCurrent;
		}

	}

	/// <summary>
	/// Advances the day and restarts the 24-hour countdown before granting the reward. Day 1 gives
	/// 500 coins and day 2 gives 750. Day 3 adds a saved boost. Day 4 grants a hook ticket and
	/// loads the hook scene. Day 5 and later give a random prize in the hook reward panel. The day
	/// number is sent to analytics.
	/// </summary>
	public void PickDailyGift()
	{
		groupDailyGift.SetActive (false);		

		nextDailyGift++;
		DailyGiftStartCountdown ();

		if (currentDailyGift == 1) 
		{
			GameManager.SharedInstance ().AddCoinsStore (500);			
		} 
		else if (currentDailyGift == 2) 
		{
			GameManager.SharedInstance ().AddCoinsStore (750);		
		} 
		else if (currentDailyGift == 3) 
		{
			ShopManager.instance.BoostCount++;
			SettingsManager.SaveInventory("UIManager, PickDailyGift", true);
		} 
		else if (currentDailyGift == 4) 
		{
			HideMain ();
			GameManager.SharedInstance ().TotalHookCoins = 1;
			GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.GET_HOOK_TICKET, 1);
			GameManager.SharedInstance ().LoadHook (HookManager.lastUI.DAILY, false);
		} 
		else if (currentDailyGift >= 5) 
		{
			List<HookPrize.prizeType> prizeTypes = new List<HookPrize.prizeType> ();
			prizeTypes.Add (HookPrize.prizeType.COIN);
			prizeTypes.Add (HookPrize.prizeType.DIAMOND);
			prizeTypes.Add (HookPrize.prizeType.PRESENT);

			// The integer Random.Range excludes its maximum, so coin, diamond and present each
			// have a one-in-three chance.
			dailyGiftPrize.type = prizeTypes [UnityEngine.Random.Range (0, prizeTypes.Count)];
			dailyGiftPrize.subType = HookPrize.prizeSubType.NONE;
			dailyGiftPrize.CalculatePrizeReward ();
			dailyGiftPrize.CalculateSubType ();

			HookPrizeWon (dailyGiftPrize.type, dailyGiftPrize.subType, dailyGiftPrize.cosmeticPrize, dailyGiftPrize.amount, dailyGiftPrize.subTypeAmount);

			hookButtonPickDaily.SetActive (true);
			hookButtonPickClose.SetActive (false);
		}

		// The day is sent as the event label with -1 as the event value.
		GoogleAnalytics.Client.SendEventHit("DailyGift", currentDailyGift.ToString(), string.Empty, -1);

	}

	/// <summary>
	/// A zero timestamp means no countdown has ever started, so one starts now. Between 24 and 48
	/// hours the gift opens. After 48 hours the cycle restarts at day 1. Under 24 hours nothing
	/// happens. For example, 30 hours shows the gift, and 50 hours resets to day 1.
	/// </summary>
	public void DailyGiftCheck()
	{
		// Si es la primera vez que abre el juego empieza el countdown
		if (lastGiftLoginTime == 0) 
		{
			DailyGiftStartCountdown ();
		}
		else
		{
			long now = DateTime.Now.Ticks;
			// Ticks are 100-nanosecond units of local time, and TimeSpan turns their difference
			// into fractional hours.
			double hoursSinceLastGift = new TimeSpan (now - lastGiftLoginTime).TotalHours;

			if (hoursSinceLastGift >= 24 && hoursSinceLastGift <= 48)
			{
				// Recogido a tiempo, abrir el regalo
				ShowDailyGift (nextDailyGift);
			}
			else 
			{
				if (hoursSinceLastGift > 48)
				{
					// Recogido tarde, reiniciar la rueda
					nextDailyGift = 1;
					DailyGiftStartCountdown ();
				}
			}
		}
	}

	/// <summary>
	/// Schedules the localized reminder after Util.delay24h, stamps the current time and saves the
	/// game stats so the timestamp persists for DailyGiftCheck.
	/// </summary>
	public void DailyGiftStartCountdown()
	{
		// Notificación pasadas 24h
		NotificationManager.SendNotification (ScriptLocalization.Get ("UI/T_NOTIF_GIFT"), Util.delay24h);

		lastGiftLoginTime = DateTime.Now.Ticks;
		SettingsManager.SaveGameStats (true);
	}

	/// <summary>
	/// Closes the hook reward panels and swaps the pick-daily button back to the close button,
	/// undoing the swap that PickDailyGift makes for prizes from day 5 on.
	/// </summary>
	public void HideDailyGiftBox()
	{
		hookPopupReward.SetActive (false);
		hookGroupBox.SetActive (false);
		hookGroupReward.SetActive (false);
		hookButtonPickDaily.SetActive (false);
		hookButtonPickClose.SetActive (true);
	}
	#endregion DailyGift

	#region AppRater

	/// <summary>
	/// Saves the current group in _lastUI so HideAppRater can return to it, then shows the first
	/// panel.
	/// </summary>
	public void ShowAppRater()
	{
		_lastUI = currentUI;

		currentUI = UIGroup.appRater;

		groupAppRater.SetActive (true);
		appRaterGroup1.SetActive (true);
		appRaterGroup2.SetActive (false);

		GoogleAnalytics.Client.SendEventHit("AppRater", "Showed", string.Empty, -1);
	}

	public void HideAppRater()
	{
		currentUI = _lastUI;

		groupAppRater.SetActive (false);
		appRaterGroup1.SetActive (false);
		appRaterGroup2.SetActive (false);
	}

	/// <summary>
	/// Opens the store page, logs the rating and then closes the prompt. The feedback and decline
	/// paths also log their choice and close it.
	/// </summary>
	public void AppRaterMarket()
	{
		string app_url = "https://play.google.com/store/apps/details?id=com.example.RidiculousTriathlon";
				
		Application.OpenURL (app_url);

		GoogleAnalytics.Client.SendEventHit("AppRater", "Rated", string.Empty, -1);
		HideAppRater ();
	}

	/// <summary>
	/// Switches from the first panel to the feedback panel.
	/// </summary>
	public void AppRaterShowMail()
	{
		appRaterGroup1.SetActive (false);
		appRaterGroup2.SetActive (true);
	}

	public void AppRaterSendMail()
	{
		string email = "support@studio.example";
		string subject = "Ridiculous Triathlon - Feedback";
		Application.OpenURL("mailto:" + email + "?subject="+subject);

		GoogleAnalytics.Client.SendEventHit("AppRater", "Feedback", string.Empty, -1);
		HideAppRater ();
	}

	public void AppRaterNone()
	{
		GoogleAnalytics.Client.SendEventHit("AppRater", "None", string.Empty, -1);
		HideAppRater ();
	}
	#endregion AppRater

	#region Tutorial

	/// <summary>
	/// Only raises the flag. The tutorial overlay itself is shown step by step through
	/// ShowTutorialShop.
	/// </summary>
	public static void ActivateTutorialShop()
	{
		instance.tutorialShopShowing = true; 
	}

	/// <summary>
	/// Resetting the step to 0 makes the next ShowTutorialShop start again at step 1.
	/// </summary>
	public static void DeactivateTutorialShop()
	{
		instance.tutorialShopShowing = false; 
		instance.tutorialShopCurrentStep = 0;

		instance.groupTutorial.SetActive (false);
		instance.tutorialMask.gameObject.SetActive (false);

		for (int i = 0; i < instance.tutorialShopTransforms.Length; i++) 
		{
			instance.tutorialShopTransforms[i].gameObject.SetActive (false);	
		}
	}

	/// <summary>
	/// Each call advances one step and moves the mask, frame and button copy onto that step's
	/// target. The mask is (width + 30) × 7 by (height + 30) × 27, so a 100 × 50 button gives 910 ×
	/// 2160. The frame is 65 larger than the button each way. For any other step the targets stay
	/// zero and the text stays empty.
	/// </summary>
	public void ShowTutorialShop()
	{		
		tutorialShopCurrentStep++;

		groupTutorial.SetActive (true);
		tutorialMask.gameObject.SetActive (true);
		tutorialFrame.gameObject.SetActive (true);

		Vector3 maskTarget = Vector3.zero;
		Vector2 maskTargetSize = Vector2.zero;
		Vector2 copySource = Vector2.zero;
		string text = string.Empty;

		switch (tutorialShopCurrentStep) {
		case 1:
			currentButton = tutorialShopStep1.gameObject;
			maskTarget = tutorialShopStep1.position;
			maskTargetSize = new Vector2 ((tutorialShopStep1.sizeDelta.x+30) * 7, (tutorialShopStep1.sizeDelta.y+30) * 27);
			copySource = tutorialShopStep1.sizeDelta;
			text = ScriptLocalization.Get ("UI/T_TUTORIAL_SHOP_1");
			break;
		case 2:
			currentButton = tutorialShopStep2.gameObject;
			maskTarget = tutorialShopStep2.position;
			maskTargetSize = new Vector2 ((tutorialShopStep2.sizeDelta.x+30) * 7, (tutorialShopStep2.sizeDelta.y+30) * 27);
			copySource = tutorialShopStep2.sizeDelta;
			text = ScriptLocalization.Get ("UI/T_TUTORIAL_SHOP_2");
			break;
		case 3:
			currentButton = tutorialShopStep3.gameObject;
			maskTarget = tutorialShopStep3.position;
			maskTargetSize = new Vector2 ((tutorialShopStep3.sizeDelta.x+30) * 7, (tutorialShopStep3.sizeDelta.y+30) * 27);
			copySource = tutorialShopStep3.sizeDelta;
			text = ScriptLocalization.Get ("UI/T_TUTORIAL_SHOP_3");
			break;
		case 4:
			// Step 4 first grants coins equal to the magnet power-up price and refreshes the shown
			// inventory.
			GameManager.SharedInstance ().AddCoins (ShopManager.instance.GetPricePowerup (Powerup.powerupType.MAGNET).valueInt, false);
			UpdateCoinsInventory ();
			currentButton = tutorialShopStep4.gameObject;
			maskTarget = tutorialShopStep4.position;
			maskTargetSize = new Vector2 ((tutorialShopStep4.sizeDelta.x+30) * 7, (tutorialShopStep4.sizeDelta.y+30) * 27);
			copySource = tutorialShopStep4.sizeDelta;
			text = ScriptLocalization.Get ("UI/T_TUTORIAL_SHOP_4");
			break;

		default:
			break;
		}

		tutorialMask.position = maskTarget;
		tutorialMask.sizeDelta = maskTargetSize;
		tutorialButtonCopy.position = maskTarget;
		tutorialButtonCopy.sizeDelta = copySource;

		tutorialShopTextStep.text = text;
		tutorialFrame.position = maskTarget;
		tutorialFrame.sizeDelta = new Vector2 (copySource.x + 65, copySource.y + 65);

		// Every tutorial transform receives the new step number.
		for (int i = 0; i < tutorialShopTransforms.Length; i++) 
		{
			tutorialShopTransforms [i].SetStepShop (tutorialShopCurrentStep);
		}
	}

	/// <summary>
	/// Hides the overlay, then sends a submit event to the real button for the current step, so
	/// that button's own handler runs as if it had been pressed.
	/// </summary>
	public void ClickButtonCopy()
	{
		groupTutorial.SetActive (false);
		tutorialMask.gameObject.SetActive (false);
		tutorialFrame.gameObject.SetActive (false);

		ExecuteEvents.Execute(currentButton, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
	}

	/// <summary>
	/// Reuses the first tutorial transform as the pointer and places it 150 units above the rotate
	/// target.
	/// </summary>
	public static void ShowTutorialHookRotate()
	{
		instance.groupTutorial.SetActive (true);
		instance.tutorialShopTransforms [0].gameObject.SetActive (true);
		instance.tutorialShopTransforms [0].GetComponent<RectTransform>().position = new Vector2(instance.tutorialHookRotate.position.x, instance.tutorialHookRotate.position.y + 150);
	}

	/// <summary>
	/// Converts the top of the focus area, its position raised by its height, from the hook
	/// camera's world space to a screen point for the pointer.
	/// </summary>
	public static void ShowTutorialHook(Vector3 hookFocusPosition, Vector3 hookFocusSize, Camera hookCamera)
	{
		Vector2 mainCanvasPos = RectTransformUtility.WorldToScreenPoint (hookCamera, new Vector3 (hookFocusPosition.x, hookFocusPosition.y + hookFocusSize.y, hookFocusPosition.z));

		instance.groupTutorial.SetActive (true);
		instance.tutorialShopTransforms [0].gameObject.SetActive (true);
		instance.tutorialShopTransforms [0].GetComponent<RectTransform>().position = mainCanvasPos;
	}

	/// <summary>
	/// Hides only the group and the pointer, leaving the shop step state untouched.
	/// </summary>
	public static void HideTutorialHook()
	{
		instance.groupTutorial.SetActive (false);
		instance.tutorialShopTransforms [0].gameObject.SetActive (false);
	}
	#endregion Tutorial

}
