/*
 * Runs the shop screens of the UI manager. It slides shop panels on and off screen, tilts the
 * camera when the shop is entered and left, expands and collapses rows in the single-use and
 * powerup lists, refreshes the currency labels, and builds the cosmetic list for the hats screen.
 * Every timed motion is a coroutine that lerps a position, angle or scrollbar value by elapsed
 * time over a fixed duration and then snaps to the target. Calls share state: currentUI picks the
 * list OnExpandOrContractItem edits, and ShowShopWithAnimation records fromMain and
 * originalEulerAnglesX, which ExitShop and RotateCamera use to undo it, so it must run before
 * ExitShop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System;
using UnityEngine.UI;
using ArabicSupport;

public partial class UIManager : MonoBehaviour {

	/// <summary>
	/// item is the toggle-carrying child whose parent's name matches an entry in the active list.
	/// Rows are matched by GameObject name, so with duplicate names the first match wins. An open
	/// row adds 110 units of height, and the code keeps at most one row open by collapsing any
	/// other open row first.
	/// </summary>
	public static void OnExpandOrContractItem( GameObject item, bool expanded )
	{
		RectTransform[] items = null;
		Scrollbar		itemsScrollbar = null;

		// Defaults to the single-use list; the switch only overrides it for the powerups screen,
		// so any other currentUI works on the single-use rows.
		items = instance.shopSingleUseItems;
		itemsScrollbar = instance.shopSingleUseScrollbar;
		switch ( instance.currentUI )
		{
		case UIGroup.shopPowerups: items = instance.shopPowerupsItems; itemsScrollbar = instance.shopPowerupsScrollbar; break;
		case UIGroup.shopSingleUse: items = instance.shopSingleUseItems; itemsScrollbar = instance.shopSingleUseScrollbar; break;
		}

		if ( items == null )
			return;

		int indexClicked = -1;
		// We get the index of the button clicked
		for ( int i = 0; i < items.Length; ++i )
			if ( item.transform.parent.gameObject.name.Equals( items[i].gameObject.name ) )
			{
				indexClicked = i;
				break;
			}
		
		// We check if any other item is expanded
		int indexExpanded = -1;
		// Only when opening a row: the first other row whose Toggle is on is collapsed in place
		// and its parent shrinks by 110. Its tag is changed before isOn is cleared, because
		// setting isOn raises the toggle's value-changed event. The loop breaks after one row, so
		// indexExpanded holds at most one index.
		if ( expanded )
		{
			for ( int i = 0; i < items.Length; ++i )
			{
				// If the item is not the clicked one and it is expanded, retain the ref and contract it
				if ( !item.transform.parent.gameObject.name.Equals( items[i].gameObject.name ) && items[i].GetComponentInChildren<Toggle>().isOn )
				{
					indexExpanded = i;
					items[i].GetComponentInChildren<Toggle>().tag = "ManualToggle";
					items[i].GetComponentInChildren<Toggle>().isOn = false;
					items[i].GetComponentInChildren<Animator>().SetTrigger( "Contract" );
					items[i].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(
						items[i].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.x,
						items[i].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.y - 110f );
					break;
				}
			}
		}
		
		// No other row was open, so only rows after the clicked one move: down 110 (y - 110) when
		// opening, up 110 (y + 110) when closing. increment turns on at the clicked row itself,
		// after that row's move check, so the clicked row never moves.
		if ( indexExpanded == -1 )
		{
			bool increment = false;
			// Apply the changes
			for ( int i = 0; i < items.Length; ++i )
			{
				// Example: opening row 2 of 5 moves rows 3 and 4 from y to y - 110 over 0.1 s
				// while row 2's parent grows by 110.
				if ( increment )
					instance.StartCoroutine( instance.MoveItem( items[i], items[i].anchoredPosition, new Vector2( items[i].anchoredPosition.x, items[i].anchoredPosition.y - (expanded ? 110 : -110) ), 0.1f ) );
				if ( item.transform.parent.gameObject.name.Equals( items[i].gameObject.name ) )
				{
					increment = true;
					if ( expanded )
					{
						items[indexClicked].GetComponentInChildren<Animator>().SetTrigger( "Expand" );
						// The content is pinned by its top edge (pivot y 1) at local y 110 before
						// its parent grows by 110.
						item.GetComponent<RectTransform>().pivot = new Vector2( 0.5f, 1f );
						item.GetComponent<RectTransform>().localPosition = new Vector2( items[indexClicked].GetComponent<RectTransform>().anchoredPosition.x, 110 );
						items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(
							items[i].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.x,
							items[i].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.y + 110f );
						// When the last row opens, the scrollbar is driven to 0. MoveScrollbar
						// waits 0.1 s first, so this starts after the row moves have ended.
						if ( indexClicked == items.Length - 1 )
							instance.StartCoroutine( instance.MoveScrollbar( itemsScrollbar, 0f, 0.1f ) );
					}
					else
					{
						// Closing plays the item's own Contract trigger and gives back the 110
						// units its parent gained when it opened.
						item.GetComponent<Animator>().SetTrigger( "Contract" );
						items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(
							items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.x,
							items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.y - 110f );
					}
				}
			}
		}
		else
		{
			// Decrease
			if ( indexClicked > indexExpanded )
			{
				// Another row at indexExpanded was open and has just been collapsed. When the
				// clicked row lies below it, only the rows strictly between the two move up 110.
				// Rows after the clicked one stay put, because one 110 is removed above them and
				// another is added. Example: open row 1, click row 4, and rows 2 and 3 move up.
				for ( int i = indexExpanded + 1; i < indexClicked; ++i )
					instance.StartCoroutine( instance.MoveItem( items[i], items[i].anchoredPosition, new Vector2( items[i].anchoredPosition.x, items[i].anchoredPosition.y + 110f ), 0.1f ) );
				
				items[indexClicked].GetComponentInChildren<Animator>().SetTrigger( "Expand" );
				// Here the content is pinned by its bottom edge (pivot y 0) at local y -110.
				// RepositionItem re-pins it by its top after 0.1 s, once the rows above have slid
				// up.
				item.GetComponent<RectTransform>().pivot = new Vector2( 0.5f, 0f );
				item.GetComponent<RectTransform>().localPosition = new Vector2( items[indexClicked].GetComponent<RectTransform>().anchoredPosition.x, -110 );
				items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(
					items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.x,
					items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.y + 110f );
				instance.StartCoroutine( instance.RepositionItem( item, 0.1f ) );
			}
			// Increase
			else
			{
				// The clicked row lies above the open one. Rows from indexClicked + 1 through
				// indexExpanded move down 110, and rows past indexExpanded keep their place.
				// Example: click row 1 with row 3 open, and rows 2 and 3 move down.
				for ( int i = indexClicked + 1; i <= indexExpanded; ++i )
					instance.StartCoroutine( instance.MoveItem( items[i], items[i].anchoredPosition, new Vector2( items[i].anchoredPosition.x, items[i].anchoredPosition.y - 110f ), 0.1f ) );
				items[indexClicked].GetComponentInChildren<Animator>().SetTrigger( "Expand" );
				item.GetComponent<RectTransform>().pivot = new Vector2( 0.5f, 1f );
				item.GetComponent<RectTransform>().localPosition = new Vector2( items[indexClicked].GetComponent<RectTransform>().anchoredPosition.x, 110 );
				items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(
					items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.x,
					items[indexClicked].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.y + 110f );
			}
		}

		// Redraws the shop tutorial over the changed layout while it is showing.
		if ( instance.tutorialShopShowing )
			instance.ShowTutorialShop();
	}


	/// <summary>
	/// Writes the formatted coin total to both the shop and missions labels. The shop backdrop
	/// widens by 22 per character beyond the first, from a base of 130, so a five-character string
	/// gives 130 + 4 * 22 = 218.
	/// </summary>
	public static void UpdateCoinsInventory()
	{
		string coins = Util.FormatLocalizedNumber(GameManager.SharedInstance().TotalCoins);
		instance.shopTextCoins.text = coins;
		instance.missionsTextCoinsInventory.text = coins;
		// Resize image
		instance.shopBackgroundCoins.sizeDelta = new Vector2( 130 + (coins.Length - 1) * 22, instance.shopBackgroundCoins.sizeDelta.y );
	}

	public static void UpdateDiamondsInventory()
	{
		// Same sizing rule as the coins, but only the shop label shows diamonds.
		string diamonds = Util.FormatLocalizedNumber(GameManager.SharedInstance().TotalDiamonds);
		instance.shopTextDiamonds.text = diamonds;
		instance.shopBackgroundDiamonds.sizeDelta = new Vector2( 130 + (diamonds.Length - 1) * 22, instance.shopBackgroundDiamonds.sizeDelta.y );
	}

	/// <summary>
	/// After the wait, the item is re-pinned by its top at local y 110 and its parent is raised by
	/// 110. This ends the bottom-pivot expansion started in OnExpandOrContractItem.
	/// </summary>
	IEnumerator RepositionItem( GameObject item, float secondsToWait )
	{
		yield return new WaitForSeconds( secondsToWait );
		item.GetComponent<RectTransform>().pivot = new Vector2( 0.5f, 1f );
		item.GetComponent<RectTransform>().localPosition = new Vector2( item.GetComponent<RectTransform>().anchoredPosition.x, 110 );

		item.transform.parent.GetComponent<RectTransform>().localPosition = new Vector2(
			item.transform.parent.GetComponent<RectTransform>().anchoredPosition.x,
			item.transform.parent.GetComponent<RectTransform>().anchoredPosition.y + 110f );
	}

	/// <summary>
	/// Sets anchoredPosition each frame to the lerp at (elapsed / seconds). It then snaps to target
	/// so the last frame does not stop short. With seconds of 0 the loop is skipped and the rect
	/// jumps straight to target.
	/// </summary>
	IEnumerator MoveItem( RectTransform rt, Vector2 source, Vector2 target, float seconds ) {
		float startTime = Time.time;
		while ( Time.time < startTime + seconds )
		{
			rt.anchoredPosition = Vector2.Lerp( source, target, (Time.time - startTime) / seconds );
			yield return null;
		}
		rt.anchoredPosition = target;
	}

	/// <summary>
	/// Waits seconds, then reads the current value as the start, so it begins from wherever the
	/// scrollbar is after the wait. It lerps over another seconds, so the whole run takes twice the
	/// given time.
	/// </summary>
	IEnumerator MoveScrollbar( Scrollbar scrollbar, float target, float seconds ) {
		yield return new WaitForSeconds( seconds );
		float startTime = Time.time;
		float source = scrollbar.value;
		while ( Time.time < startTime + seconds )
		{
			scrollbar.value = Mathf.Lerp( source, target, (Time.time - startTime) / seconds );
			yield return null;
		}
		scrollbar.value = target;
	}

	/// <summary>
	/// The off-screen offset is 960 + 660 = 1620 units horizontally. With fromOutside the panel
	/// slides in from ±1620 to 0; otherwise it slides out from 0 to ±1620. Cloud speed is 100 when
	/// fromLeft and -100 when not. Example: a Show call with comingIn true passes fromLeft false,
	/// so the panel enters from +1620.
	/// </summary>
	IEnumerator PanelShopMove( RectTransform panel, bool fromLeft, bool fromOutside, bool deactivate, float seconds )
	{
		Vector2 originPos = Vector2.zero;
		Vector2 targetPos = Vector2.zero;
		float cloudSpeed = 100f;

		if ( fromLeft && fromOutside )
		{
			originPos.Set( -960f - 660f, 0f );
			targetPos.Set( 0f, 0f );
		}
		else if ( fromLeft && !fromOutside )
		{
			originPos.Set( 0f, 0f );
			targetPos.Set( 960f + 660f, 0f );
		}
		else if ( !fromLeft && fromOutside )
		{
			originPos.Set( 960f + 660f, 0f );
			targetPos.Set( 0f , 0f );
			cloudSpeed *= -1f;
		}
		else if ( !fromLeft && !fromOutside )
		{
			originPos.Set( 0f, 0f );
			targetPos.Set( -960f - 660f, 0f );
			cloudSpeed *= -1f;
		}

		// The transition sound and cloud speed change start together with the slide. deactivate
		// hides the panel once it reaches its target; every call in this class passes false.
		AudioManager.Instance.PlayClip(AudioManager.Instance.UITransition, false, AudioManager.soundType.SFX, true);
		StartCoroutine(IncrementCloudSpeed( cloudSpeed, seconds ));

		panel.anchoredPosition = originPos;
		float startTime = Time.time;
		while ( Time.time < startTime + seconds )
		{
			panel.anchoredPosition = Vector2.Lerp( originPos, targetPos, (Time.time - startTime) / seconds );
			yield return null;
		}
		panel.anchoredPosition = targetPos;
		if ( deactivate )
			panel.gameObject.SetActive( false );
	}


	/// <summary>
	/// comingIn picks the side: true enters from the right (+1620), false from the left. currentUI
	/// is set before the slide so item handlers see the new screen at once.
	/// </summary>
	public void ShowShopMain( bool comingIn )
	{
		ShowShopCommon();
		ShowShopCommonClouds();
		currentUI = UIGroup.shopMain;
		UpdateBuyableThings();
		StartCoroutine( PanelShopMove( groupShopMain.GetComponent<RectTransform>(), !comingIn, true, false, shopPanelMovingTime ) );
	}

	/// <summary>
	/// Undoes ShowShopWithAnimation. The camera x angle goes back to originalEulerAnglesX, and the
	/// common and main shop panels move up by UIHeight. MovePanel then deactivates them and resets
	/// them to their origin (0,0). fromMain picks whether the main or end-level panel returns to
	/// (0,0). The five sub-panels are deactivated at once, not after the slide, and the hat preview
	/// prefab and shop camera are removed.
	/// </summary>
	public void ExitShop()
	{
		HideShopCommonClouds();
		UpdateBuyableThings();
		StartCoroutine( RotateCamera( Camera.main, true, Camera.main.transform.eulerAngles.x, originalEulerAnglesX, shopPanelMovingTime ) );
		StartCoroutine( MovePanel( true, groupShopCommon.GetComponent<RectTransform>(), new Vector2( 0f, 0f ), new Vector2( 0f, UIHeight ), shopPanelMovingTime ) );
		StartCoroutine( MovePanel( true, groupShopMain.GetComponent<RectTransform>(), new Vector2( 0f, 0f ), new Vector2( 0f, UIHeight ), shopPanelMovingTime ) );
		if ( fromMain )
		{
			currentUI = UIGroup.main;
			StartCoroutine( MovePanel( false, groupMain.GetComponent<RectTransform>(), groupMain.GetComponent<RectTransform>().anchoredPosition, new Vector2( 0f, 0f ), shopPanelMovingTime ) );
		}
		else
		{
			currentUI = UIGroup.endLevel;
			StartCoroutine( MovePanel( false, groupEndLevel.GetComponent<RectTransform>(), groupEndLevel.GetComponent<RectTransform>().anchoredPosition, new Vector2( 0f, 0f ), shopPanelMovingTime ) );
		}
		if ( shopHatsCurrentPrefab != null )
			Destroy( shopHatsCurrentPrefab );
		ShopManager.instance.DeleteCamera();

		groupShopSingleUse.SetActive( false );
		groupShopPowerups.SetActive( false );
		groupShopHats.SetActive( false );
		groupShopSuperpowers.SetActive( false );
		groupShopCoins.SetActive( false );

		ChangeColorMainBubble();
	}

	/// <summary>
	/// Slides the main shop panel from 0 to -1620, off the left edge.
	/// </summary>
	public void HideShopMain()
	{
		StartCoroutine( PanelShopMove( groupShopMain.GetComponent<RectTransform>(), false, false, false, shopPanelMovingTime ) );
	}

	/// <summary>
	/// Every shop panel is activated up front so later slides can show them. The Animator (from
	/// main) or SmoothCamera (otherwise) is disabled so it does not fight the rotation coroutine,
	/// and RotateCamera re-enables the same one on exit.
	/// </summary>
	public void ShowShopWithAnimation( bool fromMain )
	{
		this.fromMain = fromMain;
		ShowShopCommon();
		ShowShopCommonClouds();
		currentUI = UIGroup.shopMain;
		groupShopMain.SetActive( true );
		groupShopSingleUse.SetActive( true );
		groupShopPowerups.SetActive( true );
		groupShopHats.SetActive( true );
		groupShopSuperpowers.SetActive( true );
		groupShopCoins.SetActive( true );
		UpdateBuyableThings();

		if ( fromMain )
			Camera.main.GetComponent<Animator>().enabled = false;
		if ( !fromMain )
			Camera.main.GetComponent<SmoothCamera>().enabled = false;

		// eulerAngles.x reads within 0–360, and 360 is added before the lerp to 300. With x at 20,
		// the lerp runs 380 → 300, an 80° turn, where starting from 20 would sweep 280°. On exit
		// the lerp runs from the read-back 300 to 380, the same 80° the other way.
		originalEulerAnglesX = Camera.main.transform.eulerAngles.x + 360f;
		StartCoroutine( RotateCamera( Camera.main, false, originalEulerAnglesX, 300, shopPanelMovingTime ) );
		StartCoroutine( MovePanel( false, groupShopCommon.GetComponent<RectTransform>(), new Vector2( 0f, UIHeight ), new Vector2( 0f, 0f ), shopPanelMovingTime ) );
		StartCoroutine( MovePanel( false, groupShopMain.GetComponent<RectTransform>(), new Vector2( 0f, UIHeight ), new Vector2( 0f, 0f ), shopPanelMovingTime ) );
		if ( fromMain )
			StartCoroutine( MovePanel( false, groupMain.GetComponent<RectTransform>(), new Vector2( 0f, 0f ), new Vector2( 0f, -UIHeight ), shopPanelMovingTime ) );
		else
			StartCoroutine( MovePanel( false, groupEndLevel.GetComponent<RectTransform>(), new Vector2( 0f, 0f ), new Vector2( 0f, -UIHeight ), shopPanelMovingTime ) );

		StartCoroutine( WaitAndShowTutorial( shopPanelMovingTime ) );
	}

	/// <summary>
	/// Lerps only the x angle and rereads y and z each frame, so other changes to them are kept.
	/// With enableAnimator set, it re-enables whichever camera component fromMain says was
	/// disabled.
	/// </summary>
	IEnumerator RotateCamera ( Camera camera, bool enableAnimator, float origin, float target, float seconds )
	{
		float startTime = Time.time;
		while ( Time.time < startTime + seconds )
		{
			camera.transform.eulerAngles = new Vector3 ( Mathf.Lerp( origin, target, (Time.time - startTime) / seconds ), camera.transform.eulerAngles.y, camera.transform.eulerAngles.z );
			yield return null;
		}
		camera.transform.eulerAngles = new Vector3 ( target, camera.transform.eulerAngles.y, camera.transform.eulerAngles.z );
		if ( enableAnimator && fromMain )
			camera.GetComponent<Animator>().enabled = true;
		if ( enableAnimator && !fromMain )
			camera.GetComponent<SmoothCamera>().enabled = true;
	}

	/// <summary>
	/// Lerps the main camera's full rotation between two quaternions, then snaps to target.
	/// </summary>
	IEnumerator RotateGameCamera ( bool enableAnimator, Quaternion origin, Quaternion target, float seconds )
	{
		float startTime = Time.time;
		while ( Time.time < startTime + seconds )
		{
			Camera.main.transform.rotation = Quaternion.Lerp( origin, target, (Time.time - startTime) / seconds );
			yield return null;
		}
		Camera.main.transform.rotation = target;
		if ( enableAnimator )
			camera.GetComponent<Animator>().enabled = true;
	}

	/// <summary>
	/// With hideAfter set, the panel is deactivated and put back at origin, so the next show starts
	/// from the same spot.
	/// </summary>
	IEnumerator MovePanel( bool hideAfter, RectTransform rt, Vector2 origin, Vector2 target, float seconds ) {
		float startTime = Time.time;
		while ( Time.time < startTime + seconds )
		{
			rt.anchoredPosition = Vector3.Lerp( origin, target, (Time.time - startTime) / seconds );
			yield return null;
		}
		rt.anchoredPosition = target;
		if ( hideAfter )
		{
			rt.gameObject.SetActive( false );
			rt.anchoredPosition = origin;
		}
	}

	/// <summary>
	/// Shows the tutorial only after the slide time has passed, and only if the flag is still set
	/// by then.
	/// </summary>
	IEnumerator WaitAndShowTutorial( float seconds )
	{
		yield return new WaitForSeconds( seconds );

		if ( tutorialShopShowing )
			ShowTutorialShop();
	}

	/// <summary>
	/// FillData runs in the same frame the slide starts, so the list is filled while the panel
	/// moves in.
	/// </summary>
	public void ShowShopSingleUse( bool comingIn )
	{
		ShowShopCommon();
		ShowShopCommonClouds();
		currentUI = UIGroup.shopSingleUse;
		StartCoroutine( PanelShopMove( groupShopSingleUse.GetComponent<RectTransform>(), !comingIn, true, false, shopPanelMovingTime ) );
		groupShopSingleUse.GetComponent<ShopSingleUse>().FillData();
	}
	/// <summary>
	/// anotherComing true sends the panel out to the left (-1620), false to the right. Any expanded
	/// rows are then reset.
	/// </summary>
	public void HideShopSingleUse( bool anotherComing )
	{
		StartCoroutine( PanelShopMove( groupShopSingleUse.GetComponent<RectTransform>(), !anotherComing, false, false, shopPanelMovingTime ) );
		ResetExpandedItems();
	}

	public void ShowShopPowerups( bool comingIn )
	{
		ShowShopCommon();
		ShowShopCommonClouds();
		currentUI = UIGroup.shopPowerups;
		StartCoroutine( PanelShopMove( groupShopPowerups.GetComponent<RectTransform>(), !comingIn, true, false, shopPanelMovingTime ) );
		// While the tutorial shows, the powerups scrollbar is set to 1 before the slide.
		if ( tutorialShopShowing )
			shopPowerupsScrollbar.value = 1f;
		StartCoroutine( WaitAndShowTutorial( shopPanelMovingTime ) );
		groupShopPowerups.GetComponent<ShopPowerup>().FillData();

	}
	public void HideShopPowerups( bool anotherComing )
	{
		StartCoroutine( PanelShopMove( groupShopPowerups.GetComponent<RectTransform>(), !anotherComing, false, false, shopPanelMovingTime ) );
		ResetExpandedItems();
	}

	/// <summary>
	/// Defaults to picking a character and reloading its cosmetics.
	/// </summary>
	public void ShowShopHats( bool comingIn )
	{
		ShowShopHats( comingIn, true );
	}
	/// <summary>
	/// Creates the shop preview camera that ExitShop deletes. The character depends on the
	/// minigame: MINIGAME01 gives a random 0–2 (int Range excludes its max), MINIGAME02 gives 3,
	/// MINIGAME04 gives 4, and any other type keeps 0. The auto-rotate coroutine is started by name
	/// so HideShopHats can stop it by the same name.
	/// </summary>
	public void ShowShopHats( bool comingIn, bool changePlayerSelected )
	{
		ShowShopCommon();
		ShowShopCommonClouds();
		currentUI = UIGroup.shopHats;
		ShopManager.instance.InstantiateCamera();
		StartCoroutine( PanelShopMove( groupShopHats.GetComponent<RectTransform>(), !comingIn, true, false, shopPanelMovingTime ) );
		int character = 0;
		switch ( GameManager.SharedInstance().currentMinigameType )
		{
		case GameManager.minigameType.MINIGAME01: character = UnityEngine.Random.Range(0, 3); break;
		case GameManager.minigameType.MINIGAME02: character = 3; break;
        case GameManager.minigameType.MINIGAME04: character = 4; break;
		}
		if ( changePlayerSelected )
			LoadCosmetics( character );
		StartCoroutine( "AutoRotateShopCharacter" );
	}
	public void HideShopHats( bool anotherComing )
	{
		StartCoroutine( PanelShopMove( groupShopHats.GetComponent<RectTransform>(), !anotherComing, false, false, shopPanelMovingTime ) );
		StopCoroutine( "AutoRotateShopCharacter" );
	}

	/// <summary>
	/// updateAnimTimes is true only when the same character is chosen again. Unused assets are
	/// unloaded only when switching to another character after a list was already built.
	/// </summary>
	public void LoadCosmetics( int character )
	{
		if ( (int)shopHatsCurrentCharacter == character )
			updateAnimTimes = true;
		else
			updateAnimTimes = false;

		if ( shopHatsCosmeticReferences.Count > 0 && (int)shopHatsCurrentCharacter != character )
			Resources.UnloadUnusedAssets();

		shopHatsCurrentCharacter = (PlayerController.character)character;
		
		// All buttons are reset to white, then each button except the current character's is
		// tinted with the disabled color.
		shopHatsButtonPink.color = Color.white;
		shopHatsButtonSmart.color = Color.white;
		shopHatsButtonLegs.color = Color.white;
		shopHatsButtonDiver.color = Color.white;
		shopHatsButtonBike.color = Color.white;
		if ( shopHatsCurrentCharacter != PlayerController.character.ROSA )
			shopHatsButtonPink.color = shopHatsDisabledColor;
		if ( shopHatsCurrentCharacter != PlayerController.character.SMART )
			shopHatsButtonSmart.color = shopHatsDisabledColor;
		if ( shopHatsCurrentCharacter != PlayerController.character.PIERNAS )
			shopHatsButtonLegs.color = shopHatsDisabledColor;
		if ( shopHatsCurrentCharacter != PlayerController.character.DIVESUIT )
			shopHatsButtonDiver.color = shopHatsDisabledColor;
		if ( shopHatsCurrentCharacter != PlayerController.character.BICYCLE )
			shopHatsButtonBike.color = shopHatsDisabledColor;

		// Both lists are cleared so the list positions line up with the shopHatsCosmetics slots
		// that AddCosmeticInfoArrays fills in order.
		shopHatsCosmeticReferences.Clear();
		shopHatsCosmeticReferencesNotOwned.Clear();

		// Add cosmetics of each person
		if ( shopHatsCurrentCharacter == PlayerController.character.SMART )
		{
			// Each character gets six entries, with DEFAULT first and TOKYO last, so slots 0–5 are
			// filled.
			AddCosmeticInfoArrays( ShopManager.cosmetic.DEFAULT );
			AddCosmeticInfoArrays( ShopManager.cosmetic.SMOKING );
			AddCosmeticInfoArrays( ShopManager.cosmetic.ROCKER );
			AddCosmeticInfoArrays( ShopManager.cosmetic.DARK );
			AddCosmeticInfoArrays( ShopManager.cosmetic.ASTRONAUT );
			AddCosmeticInfoArrays( ShopManager.cosmetic.TOKYO );
		}
		
		if ( shopHatsCurrentCharacter == PlayerController.character.ROSA )
		{
			AddCosmeticInfoArrays( ShopManager.cosmetic.DEFAULT );
			AddCosmeticInfoArrays( ShopManager.cosmetic.MONKEY );
			AddCosmeticInfoArrays( ShopManager.cosmetic.SAIYAN );
			AddCosmeticInfoArrays( ShopManager.cosmetic.ZOMBIE );
			AddCosmeticInfoArrays( ShopManager.cosmetic.DRAGON );
			AddCosmeticInfoArrays( ShopManager.cosmetic.TOKYO );
		}

		if ( shopHatsCurrentCharacter == PlayerController.character.PIERNAS )
		{
			AddCosmeticInfoArrays( ShopManager.cosmetic.DEFAULT );
			AddCosmeticInfoArrays( ShopManager.cosmetic.HIPPIE );
			AddCosmeticInfoArrays( ShopManager.cosmetic.FOOTBALL );
			AddCosmeticInfoArrays( ShopManager.cosmetic.CHICKEN );
			AddCosmeticInfoArrays( ShopManager.cosmetic.PRINCESS );
			AddCosmeticInfoArrays( ShopManager.cosmetic.TOKYO );
		}

		if ( shopHatsCurrentCharacter == PlayerController.character.BICYCLE )
		{
			AddCosmeticInfoArrays( ShopManager.cosmetic.DEFAULT );
			AddCosmeticInfoArrays( ShopManager.cosmetic.FLAT );
			AddCosmeticInfoArrays( ShopManager.cosmetic.CANDY );
			AddCosmeticInfoArrays( ShopManager.cosmetic.TRON );
			AddCosmeticInfoArrays( ShopManager.cosmetic.LOG );
			AddCosmeticInfoArrays( ShopManager.cosmetic.TOKYO );
		}

		if ( shopHatsCurrentCharacter == PlayerController.character.DIVESUIT )
		{
			AddCosmeticInfoArrays( ShopManager.cosmetic.DEFAULT );
			AddCosmeticInfoArrays( ShopManager.cosmetic.SMOKING );
			AddCosmeticInfoArrays( ShopManager.cosmetic.KILL );
			AddCosmeticInfoArrays( ShopManager.cosmetic.STEAMPUNK );
			AddCosmeticInfoArrays( ShopManager.cosmetic.ROBOT );
			AddCosmeticInfoArrays( ShopManager.cosmetic.TOKYO );
		}

		// Previews a random slot that is not owned but purchasable, since int Range(0, Count)
		// always yields a valid index. When there is none, it shows the slot of the selected
		// cosmetic.
		if ( shopHatsCosmeticReferencesNotOwned.Count > 0 )
			LoadCosmeticInfo( shopHatsCosmeticReferencesNotOwned[UnityEngine.Random.Range(0, shopHatsCosmeticReferencesNotOwned.Count)] );
		else
			LoadCosmeticInfo( shopHatsCosmeticReferencesSelected );
	}

	/// <summary>
	/// The new cosmetic's position (Count - 1) is also the shopHatsCosmetics slot whose sprite is
	/// set. The table key joins the two enum names with an underscore, for example "SMART_ROCKER".
	/// A slot is recorded as not owned only when the entry is unowned and has a non-empty
	/// resourceName.
	/// </summary>
	private void AddCosmeticInfoArrays( ShopManager.cosmetic cosmeticToAdd )
	{
		shopHatsCosmeticReferences.Add( cosmeticToAdd );
		shopHatsCosmetics[shopHatsCosmeticReferences.Count - 1].sprite = ShopManager.instance.tableCosmetics[shopHatsCurrentCharacter + "_" + cosmeticToAdd].sprite;
		// If its not owned and it is actually purchasable ( cheap way of deciding it ), add it to the list
		if ( !ShopManager.instance.tableCosmetics[shopHatsCurrentCharacter + "_" + cosmeticToAdd].owned && !String.IsNullOrEmpty( ShopManager.instance.tableCosmetics[shopHatsCurrentCharacter + "_" + cosmeticToAdd].resourceName ) )
			shopHatsCosmeticReferencesNotOwned.Add( shopHatsCosmeticReferences.Count - 1 );
		// Picks the ShopManager current-cosmetic field for this character. A match records this
		// slot as the selected one.
		switch ( shopHatsCurrentCharacter )
		{
		case PlayerController.character.SMART: if ( ShopManager.instance.currentCosmeticSmart == cosmeticToAdd ) shopHatsCosmeticReferencesSelected = shopHatsCosmeticReferences.Count - 1; break;
		case PlayerController.character.PIERNAS: if ( ShopManager.instance.currentCosmeticLegs == cosmeticToAdd ) shopHatsCosmeticReferencesSelected = shopHatsCosmeticReferences.Count - 1; break;
		case PlayerController.character.ROSA: if ( ShopManager.instance.currentCosmeticPink == cosmeticToAdd ) shopHatsCosmeticReferencesSelected = shopHatsCosmeticReferences.Count - 1; break;
		case PlayerController.character.BICYCLE: if ( ShopManager.instance.currentCosmeticBike == cosmeticToAdd ) shopHatsCosmeticReferencesSelected = shopHatsCosmeticReferences.Count - 1; break;
		case PlayerController.character.DIVESUIT: if ( ShopManager.instance.currentCosmeticSwim == cosmeticToAdd ) shopHatsCosmeticReferencesSelected = shopHatsCosmeticReferences.Count - 1; break;
		}
	}
}
