/*
 * Connects the game to Facebook for login, feed sharing, friend invites and screenshot posts, and
 * keeps friends' scores for four boards through the App42 score board service. A successful login
 * builds the App42 services, links the account and calls SyncScores. Its per-board callbacks
 * either push a higher local best through SendScore or pull a higher remote best into GameManager.
 * Score saves and fetches end in GetScoresCallback, which merges server rows into leaderboardUsers
 * and its index table tableLeaderboardUsers, then refreshes the UI. DoFacebookStart can adopt
 * those collections and services from FacebookInitManager. The nested callbacks reach the manager
 * only through the static Instance set in Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.social;
using com.shephertz.app42.paas.sdk.csharp.game;
using I2.Loc;


/// <summary>
/// Singleton-style MonoBehaviour; every App42 callback below works on whichever object last ran
/// Awake.
/// </summary>
public class FacebookManager : MonoBehaviour
{
	#region PUBLIC_PARAMETERS

	/// <summary>
	/// Selects the friend filter JSON built in the switch of CallAppRequestAsFriendSelector.
	/// </summary>
	public enum AppRequestTarget
	{
		ALL,
		APP_USERS,
		APP_NON_USERS
	}

	/// <summary>
	/// Each value pairs with one board-name constant below and one stored score ID; SendScore,
	/// GetScores and GetHighScoreCallback switch between the three forms.
	/// </summary>
	public enum Leaderboard
	{
		TRIATHLON,
		PRACTICE_RUN,
		PRACTICE_BIKE,
		PRACTICE_SWIM
	}

	/// <summary>
	/// Board names sent to App42; callbacks compare the returned game name against these with
	/// Equals, so a name reported differently would match no branch and be ignored.
	/// </summary>
	public const string leaderboardTriathlon = "Triathlon";
	public const string leaderboardPracticeRun = "PracticeRun";
	public const string leaderboardPracticeBike = "PracticeBike";
	public const string leaderboardPracticeSwim = "PracticeSwim";

	/// <summary>
	/// Assigned in Awake; GetLeaderboardUser and the nested App42 callback classes use it, not a
	/// reference of their own.
	/// </summary>
	public static FacebookManager Instance;

	[HideInInspector]
	public bool didStart;
	public bool isLoggedIn;
	public bool logoutOnApplicationQuit;
	/// <summary>
	/// Count of top rankers requested from App42 in GetScores(string).
	/// </summary>
	public int leaderboardLength = 10;
	public bool includeFakeEntries = true;
	public bool ignoreLowerEntries;
	/// <summary>
	/// Inspector-set rows; Start gives each a negative ID and the fake flag before appending it to
	/// the shared leaderboard.
	/// </summary>
	public List<FacebookLeaderboardUser> fakeLeaderboardEntries = new List<FacebookLeaderboardUser>();
	
	#endregion
	#region PRIVATE_PARAMETERS

	internal bool isInit;
	private SocialService socialService;
	private ScoreBoardService scoreBoardService;
	/// <summary>
	/// Users in insertion order; tableLeaderboardUsers maps an ID to an index here, so the shown
	/// code only appends, and DoFacebookStart replaces the list and table together to keep the
	/// indices in step.
	/// </summary>
	internal List<FacebookLeaderboardUser> leaderboardUsers = new List<FacebookLeaderboardUser>();
	internal Dictionary<string, int> tableLeaderboardUsers = new Dictionary<string, int>();
	/// <summary>
	/// App42 score record IDs for the player, one per board; when set, SendScore edits that record
	/// instead of saving a new one. SendScoreCallback fills them and Logout clears them.
	/// </summary>
	internal string leaderboardScoreID_Triathlon;
	internal string leaderboardScoreID_PracticeRun;
	internal string leaderboardScoreID_PracticeBike;
	internal string leaderboardScoreID_PracticeSwim;

	/// <summary>
	/// Read by shouldHaveWebView: a tried login with no successful callback selects the web-view
	/// path.
	/// </summary>
	internal bool FBIntentTried = false;
	internal bool FBCallbackSuccess = false;

	/// <summary>
	/// Model substrings compared case-insensitively in shouldHaveWebView; any match selects the
	/// web-view path.
	/// </summary>
	List<string> blacklistDevices = new List<string> { "XT1032", "TR10CS1", "S106", "GT-I9300", "GT-P3110", "XT1021", "SM-T210", "Avvio_793" };
	
	#endregion

	/// <summary>
	/// Returns with no side effects when offline. Otherwise it marks the login attempt, shows the
	/// connecting state on both screens and disables the analytics background flag until
	/// LoginCallback turns it back on.
	/// </summary>
	public void Login ()
	{
		if (!Util.IsInternetAvalaible ()) {
			return;
		}

		GoogleAnalytics.shouldGoBackground = false;
		SettingsManager.instance.SetFBIntent();
		UIManager.EndLevelConnectingToFB ();
		UIManager.LeaderboardsConnectingToFB();

		// On matching devices the attempt is reported to analytics and Util.SetSupress_SSO runs
		// before FB.Login.
		if(shouldHaveWebView()) {
			GoogleAnalytics.Client.SendEventHit ("FBCrash", SystemInfo.deviceModel, string.Empty);
			Util.SetSupress_SSO();
		}

		FB.Login ("email,user_friends,public_profile", LoginCallback);
	}

	/// <summary>
	/// Does nothing offline or when not logged in; the leaderboard list and table are kept, only
	/// the per-board score IDs are cleared.
	/// </summary>
	public void Logout ()
	{
		if (!Util.IsInternetAvalaible ()) {
			return;
		}

		if (!isLoggedIn) {
			return;
		}

		FB.Logout ();
		isLoggedIn = false;
		UIManager.UpdateFacebookDisconnected ();

		// With these empty, the next SendScore saves a new record until SendScoreCallback stores
		// the returned ID again.
		leaderboardScoreID_Triathlon = string.Empty;
		leaderboardScoreID_PracticeRun = string.Empty;
		leaderboardScoreID_PracticeBike = string.Empty;
		leaderboardScoreID_PracticeSwim = string.Empty;
	}

	public void Feed (string FeedLink, string FeedLinkName, string FeedLinkCaption, string FeedLinkDescription)
	{
		if (!isLoggedIn) {
			return;
		}

		FB.Feed(string.Empty, FeedLink, FeedLinkName, FeedLinkCaption, FeedLinkDescription, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, Callback);
		// The share stat is counted as soon as the dialog is opened, whatever Callback later
		// receives.
		GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.SHARE_FB_TW, 1);
	}

	public void FeedToId (string[] FeedToId, string FeedLink, string FeedLinkName, string FeedLinkCaption, string FeedLinkDescription)
	{
		if (!isLoggedIn) {
			return;
		}

		// One feed dialog per recipient ID; an empty array posts nothing.
		for (int i = 0; i < FeedToId.Length; i++) {
			FB.Feed(FeedToId[i], FeedLink, FeedLinkName, FeedLinkCaption, FeedLinkDescription, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, Callback);
		}
	}

	public void FeedShareImage(GameManager.minigameType minigameType, float score)
	{
		// When logged out it only starts a login (if online) and returns, so the share has to be
		// requested again after login.
		if (!isLoggedIn) {
			if (Util.IsInternetAvalaible ()) {
				Instance.Login ();
			}
			
			return;
		}

		GoogleAnalytics.shouldGoBackground = false;
	
		string image = "shareRun.png";
		// MINIGAME01 uses the run image, 02 the bike image, 04 the swim image; any other type
		// keeps the run image set above.
		switch (minigameType)
		{
			case GameManager.minigameType.MINIGAME01:
			image = "shareRun.png";
			break;
			case GameManager.minigameType.MINIGAME02:
			image = "shareBike.png";
			break;
			case GameManager.minigameType.MINIGAME04:
			image = "shareSwim.png";
			break;
		}
		
		// The title fills the localized template with the formatted score. The share stat is
		// counted later in ShareCallback, and only when there is no error.
		FB.Feed (string.Empty, "http://www.game-studio.example/ridiculoustriathlon", string.Format(ScriptLocalization.Get("UI/T_FB_SHARERECORD"), Util.FormatScore (score, true)), "www.ridiculoustriathlon.example", ScriptLocalization.Get("UI/T_FB_SHAREDESC"), "http://www.game-studio.example/ridiculoustriathlon/fb/" + image, string.Empty, string.Empty, string.Empty, string.Empty, null, ShareCallback);
		GoogleAnalytics.Client.SendEventHit ("Social", "Share", "Attempt", Mathf.RoundToInt (score));
	}

	public void ScreenAndFeed(string message)
	{
		if (!isLoggedIn) {
			return;
		}

		// The coroutine is started by name, so the string must match the TakeScreenshot method.
		StartCoroutine("TakeScreenshot", message);
	}

	public void CallAppRequestAsFriendSelector (string FriendSelectorTitle, string FriendSelectorMessage, AppRequestTarget target, string FriendSelectorData = "{}", string FriendSelectorMax = "")
	{
		if (!isLoggedIn) {
			return;
		}

		string FriendSelectorFilters = string.Empty;
		// Both ALL and APP_USERS fall through to the same filter.
		switch (target) {
		case AppRequestTarget.ALL:
		case AppRequestTarget.APP_USERS:
			FriendSelectorFilters = "[\"app_users\"]";
			break;
		case AppRequestTarget.APP_NON_USERS:
			FriendSelectorFilters = "[\"app_non_users\"]";
			break;
		}

		// Turn text into data which can be used in the call.
		int? maxRecipients = null;
		// Example: "5" gives 5 recipients; "abc" logs the FormatException and leaves maxRecipients
		// null, meaning no limit.
		if (FriendSelectorMax != string.Empty) {
			try {
				maxRecipients = int.Parse (FriendSelectorMax);
			} catch (Exception e) {
				Debug.LogError (e);
			}
		}

		string[] filterIds = null;

		// The List<> is a special type that FB.API knows how to serialize, it will be 
		// automatically converted to an array when it is sent to the server
		//	i.e. ["id1", "id2"]
		List<object> filters = null;
		// With the literals above this yields a one-element list, e.g. ["app_users"].
		if (!string.IsNullOrEmpty (FriendSelectorFilters)) {
			try {
				filters = Json.Deserialize (FriendSelectorFilters) as List<object>;
			} catch {
				throw new System.Exception ("JSON Parse error");
			}
		}

		// Here is the call which actually does the work!
		FB.AppRequest (
			FriendSelectorMessage,
			null,
			filters,
			filterIds,
			maxRecipients,
			FriendSelectorData,
			FriendSelectorTitle,
			AppRequestCallback
		);
		// Only the attempt is recorded here; completion and the invite stat are handled in
		// AppRequestCallback.
		GoogleAnalytics.Client.SendEventHit ("Social", "Invite", "Attempt");
	}

	public void CallAppRequestAsDirectRequest (string DirectRequestTitle, string DirectRequestMessage, string DirectRequestTo)
	{
		if (!isLoggedIn) {
			return;
		}

		// Example: "a,b" becomes two recipient IDs. An empty string throws ArgumentException,
		// while null passes this check and fails at Split.
		if (DirectRequestTo == string.Empty) {
			throw new System.ArgumentException ("\"To Comma Ids\" must be specificed", "to");
		}

		FB.AppRequest (
			DirectRequestMessage,
			DirectRequestTo.Split (','),
			null,
			null,
			null,
			string.Empty,
			DirectRequestTitle,
			AppRequestCallback
		);
	}

	/// <summary>
	/// Stores the score record ID for the board whose name matches; an unknown name changes
	/// nothing.
	/// </summary>
	public void SaveLeaderboardScoreID (string gameName, string scoreID)
	{
	    if (gameName.Equals (leaderboardTriathlon)) {
			leaderboardScoreID_Triathlon = scoreID;
		} else if (gameName.Equals (leaderboardPracticeRun)) {
			leaderboardScoreID_PracticeRun = scoreID;
		} else if (gameName.Equals (leaderboardPracticeBike)) {
			leaderboardScoreID_PracticeBike = scoreID;
		} else if (gameName.Equals (leaderboardPracticeSwim)) {
			leaderboardScoreID_PracticeSwim = scoreID;
		}
	}

	/// <summary>
	/// Does nothing when logged out or offline. The board's name and stored record ID are picked,
	/// then the score is submitted only if it beats the player's known entry.
	/// </summary>
	public void SendScore (float score, Leaderboard leaderboard)
	{
		if (!isLoggedIn) {
			return;
		}

		if (!Util.IsInternetAvalaible ()) {
			return;
		}

		string leaderboardID = string.Empty;
		string leaderboardScoreID = string.Empty;
		
		switch(leaderboard)
		{
			case Leaderboard.TRIATHLON:
		    	leaderboardID = leaderboardTriathlon;
				leaderboardScoreID = leaderboardScoreID_Triathlon;
				break;
			case Leaderboard.PRACTICE_RUN:
		    	leaderboardID = leaderboardPracticeRun;
				leaderboardScoreID = leaderboardScoreID_PracticeRun;
				break;
			case Leaderboard.PRACTICE_BIKE:
		    	leaderboardID = leaderboardPracticeBike;
				leaderboardScoreID = leaderboardScoreID_PracticeBike;
				break;
			case Leaderboard.PRACTICE_SWIM:
		    	leaderboardID = leaderboardPracticeSwim;
				leaderboardScoreID = leaderboardScoreID_PracticeSwim;
				break;
		}

		// Example: known 120, new 100, so nothing is sent and the board is only refreshed; new 150
		// goes to App42. With no entry for FB.UserId in the table, the score is always sent.
		if (!tableLeaderboardUsers.ContainsKey (FB.UserId) || leaderboardUsers [tableLeaderboardUsers [FB.UserId]].GetScore (leaderboard) < score) {
			// An existing record is edited, otherwise a new one is saved under FB.UserId; both
			// replies go to SendScoreCallback.
			if (leaderboardScoreID != null && !leaderboardScoreID.Equals (string.Empty)) {
				scoreBoardService.EditScoreValueById (leaderboardScoreID, score, new SendScoreCallback ());
			} else {
				scoreBoardService.SaveUserScore(leaderboardID, FB.UserId, score, new SendScoreCallback());
			}
		} else {
			GetScores (leaderboard);
		}
	}

	/// <summary>
	/// Maps the enum to its board name; each of the four values has a case.
	/// </summary>
	public void GetScores (Leaderboard leaderboard)
	{
		switch (leaderboard) {
		case Leaderboard.TRIATHLON:
		    	GetScores (leaderboardTriathlon);
			break;
		case Leaderboard.PRACTICE_RUN:
		    	GetScores (leaderboardPracticeRun);
			break;
		case Leaderboard.PRACTICE_BIKE:
		    	GetScores (leaderboardPracticeBike);
			break;
		case Leaderboard.PRACTICE_SWIM:
		    	GetScores (leaderboardPracticeSwim);
			break;
		}
	}

	/// <summary>
	/// Shows the connecting state, then asks App42 for the top leaderboardLength rankers among the
	/// player's Facebook friends; GetScoresCallback merges the reply.
	/// </summary>
	public void GetScores (string gameName)
	{
		if (!isLoggedIn) {
			return;
		}

		if (!Util.IsInternetAvalaible ()) {
			return;
		}

		UIManager.EndLevelConnectingToFB ();
		UIManager.LeaderboardsConnectingToFB ();
		scoreBoardService.GetTopNRankersFromFacebook (gameName, FB.AccessToken, leaderboardLength, new GetScoresCallback ());
	}

	/// <summary>
	/// Four independent requests; each callback is built with its board because OnException has no
	/// reply to read the board name from.
	/// </summary>
	public void SyncScores ()
	{
		if (!isLoggedIn) {
			return;
		}

		if (!Util.IsInternetAvalaible ()) {
			return;
		}

	    scoreBoardService.GetHighestScoreByUser(leaderboardTriathlon, FB.UserId, new GetHighScoreCallback (Leaderboard.TRIATHLON));
	    scoreBoardService.GetHighestScoreByUser(leaderboardPracticeRun, FB.UserId, new GetHighScoreCallback (Leaderboard.PRACTICE_RUN));
	    scoreBoardService.GetHighestScoreByUser(leaderboardPracticeBike, FB.UserId, new GetHighScoreCallback (Leaderboard.PRACTICE_BIKE));
	    scoreBoardService.GetHighestScoreByUser(leaderboardPracticeSwim, FB.UserId, new GetHighScoreCallback (Leaderboard.PRACTICE_SWIM));
	}

	/// <summary>
	/// Keeps users with a score above zero on the board, fake ones included, sorts them with the
	/// board's comparer and returns their IDs in that order.
	/// </summary>
	public List<string> GenerateUsersForLeaderboard (Leaderboard leaderboard)
	{
		List<FacebookLeaderboardUser> filteredLeaderboardUsers = new List<FacebookLeaderboardUser> ();
		for (int i = 0; i < leaderboardUsers.Count; i++) {
			if (leaderboardUsers [i].GetScore (leaderboard) > 0) {
				filteredLeaderboardUsers.Add (leaderboardUsers [i]);
			}
		}

		filteredLeaderboardUsers.Sort (FacebookLeaderboardUser.Comparer (leaderboard));

		List<string> returnList = new List<string> ();
		for (int i = 0; i < filteredLeaderboardUsers.Count; i++) {
			returnList.Add (filteredLeaderboardUsers [i].id);
		}

		return returnList;
	}

	/// <summary>
	/// Returns null when there is no Instance, the ID is unknown or its index lies past the end of
	/// the list.
	/// </summary>
	public static FacebookLeaderboardUser GetLeaderboardUser (string id)
	{
		if (!Instance) {
			return null;
		}

		if (!Instance.tableLeaderboardUsers.ContainsKey (id)) {
			return null;
		}

		if (Instance.leaderboardUsers.Count - 1 < Instance.tableLeaderboardUsers [id]) {
			return null;
		}

		return Instance.leaderboardUsers [Instance.tableLeaderboardUsers [id]];
	}

	/// <summary>
	/// Acts only when FacebookInitManager exists, has finished init and Facebook reports a login.
	/// The list and dictionary are assigned by reference, so both managers then update the same
	/// collections.
	/// </summary>
	public void DoFacebookStart ()
	{
		if (FacebookInitManager.Instance != null && FacebookInitManager.Instance.hasInit && FB.IsLoggedIn) {
			isLoggedIn = true;
			socialService = FacebookInitManager.Instance.socialService;
			scoreBoardService = FacebookInitManager.Instance.scoreBoardService;
			leaderboardUsers = FacebookInitManager.Instance.leaderboardUsers;
			tableLeaderboardUsers = FacebookInitManager.Instance.tableLeaderboardUsers;
			// Runs before the UI is filled so that scores pulled from the adopted data are already
			// in GameManager.
			SyncHighScores ();

			UIManager.UpdateFacebookConnected ();
			UIManager.EndLevelFillFacebookFriends(FacebookInitManager.Instance.flusUI);
			UIManager.LeaderboardsFillFacebookFriends(GenerateUsersForLeaderboard(Leaderboard.TRIATHLON));
		}
	}
	
	#region MONO

	private void Awake ()
	{
		Instance = this;
	}

	/// <summary>
	/// Runs after Awake, so Instance is set. Fake rows are added after DoFacebookStart so they land
	/// in the collections it may have adopted.
	/// </summary>
	private void Start ()
	{
		didStart = true;

		DoFacebookStart ();

		for (int i = 0; i < fakeLeaderboardEntries.Count; i++) {
			// Example: i = 0 gives "-1", i = 2 gives "-3", one distinct negative ID per entry.
			fakeLeaderboardEntries [i].id = (-i - 1).ToString ();
			fakeLeaderboardEntries [i].fake = true;
			// Collections shared with FacebookInitManager keep the entries of an earlier start.
			if (Instance.tableLeaderboardUsers.ContainsKey (fakeLeaderboardEntries [i].id)) {
				continue;
			}
			leaderboardUsers.Add (fakeLeaderboardEntries [i]);
			// The table maps an ID to its index in leaderboardUsers, so entries must be added to
			// the list first and the index taken as Count - 1.
			Instance.tableLeaderboardUsers.Add (fakeLeaderboardEntries [i].id, Instance.leaderboardUsers.Count - 1);
		}
	}

	#endregion
	#region IENUMERATOR

	/// <summary>
	/// Downloads the picture and builds a sprite over the whole texture with a centered pivot. The
	/// user lookup is checked only after the download, since the list can change while waiting.
	/// </summary>
	internal IEnumerator GetPictureFromUrl (string userID, string url)
	{
		if (!Util.IsInternetAvalaible ()) {
			yield break;
		}

		if (!string.IsNullOrEmpty (url)) {
			WWW www = new WWW (url);
			yield return www;
			Sprite sprite = Sprite.Create (www.texture, new Rect (0f, 0f, www.texture.width, www.texture.height), new Vector2 (0.5f, 0.5f));

			if (sprite == null) {
				yield break;
			}

			if (!tableLeaderboardUsers.ContainsKey (userID)) {
				yield break;
			}

			if (leaderboardUsers.Count - 1 < tableLeaderboardUsers [userID]) {
				yield break;
			}

			leaderboardUsers [tableLeaderboardUsers [userID]].UpdatePhotoRequested (sprite);
		} else {
			yield break;
		}
	}

	#endregion
	#region FACEBOOK_CALLBACKS

	/// <summary>
	/// Restores the analytics flag and records the callback whether or not login worked; a failed
	/// login changes nothing else.
	/// </summary>
	private void LoginCallback (FBResult result)
	{
		GoogleAnalytics.shouldGoBackground = true;
		SettingsManager.instance.SetFBCallback();

		if (FB.IsLoggedIn) {
			isLoggedIn = true;
			GoogleAnalytics.Client.SendEventHit ("Social", "Login", string.Empty);
			// Must come before GetUserData and SyncScores, which use socialService and
			// scoreBoardService.
			CallApp42Init();
			UIManager.UpdateFacebookConnected ();
			GetUserData ();
			SyncScores ();

			// unlock chicken as facebookset
			ShopManager.instance.tableCosmetics[PlayerController.character.PIERNAS + "_" + ShopManager.cosmetic.CHICKEN].owned = true;
			SettingsManager.SaveInventory("BuyCosmetic", true);
			UIManager.instance.UpdateCosmeticFB();
		}
	}

	/// <summary>
	/// Offline, it returns and leaves both service fields as they were.
	/// </summary>
	private void CallApp42Init()
	{
		if(!Util.IsInternetAvalaible()) {
			return;
		}

		ServiceAPI serviceAPI = new ServiceAPI("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");
		socialService = serviceAPI.BuildSocialService();
	    scoreBoardService = serviceAPI.BuildScoreBoardService();
	}

	/// <summary>
	/// No-op handler shared by Feed, FeedToId and UploadScreenshot.
	/// </summary>
	private void Callback (FBResult result)
	{
	}

	private void ShareCallback (FBResult result)
	{
		GoogleAnalytics.shouldGoBackground = true;

		if (string.IsNullOrEmpty (result.Error)) {
			GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.SHARE_FB_TW, 1);
			GoogleAnalytics.Client.SendEventHit ("Social", "Share", "Complete");
		}
	}

	private void AppRequestCallback (FBResult result)
	{
		if (string.IsNullOrEmpty (result.Error)) {
			GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.INVITE_FRIEND, 1);
			GoogleAnalytics.Client.SendEventHit ("Social", "Invite", "Complete");
		}
	}

	private void GetUserData ()
	{
		if (!isLoggedIn) {
			return;
		}

		if (!Util.IsInternetAvalaible ()) {
			return;
		}

		FB.API ("/me?fields=name", HttpMethod.GET, GetUserDataCallback);
	}

	/// <summary>
	/// On success the Facebook account is linked through the App42 social service; the fetched name
	/// itself is not read.
	/// </summary>
	private void GetUserDataCallback (FBResult result)
	{
		if (string.IsNullOrEmpty (result.Error)) {
			socialService.LinkUserFacebookAccount (FB.UserId, FB.AccessToken);
		}
	}

	/// <summary>
	/// For each entry flagged as the player, every board is compared with the local best. Higher
	/// local is sent, higher remote overwrites the local value, and equal does nothing. Example:
	/// local MaxScore 300, remote 250, so SendScore(300, TRIATHLON).
	/// </summary>
	private void SyncHighScores ()
	{
		for (int i = 0; i < leaderboardUsers.Count; i++) {
			if (leaderboardUsers [i].myself) {
				float remoteTriathlon = leaderboardUsers [i].scoreTriathlon;
				float remoteRun = leaderboardUsers [i].scoreRun;
				float remoteBike = leaderboardUsers [i].scoreBike;
				float remoteSwim = leaderboardUsers [i].scoreSwim;

				if (GameManager.SharedInstance ().MaxScore > remoteTriathlon) {
					Instance.SendScore (GameManager.SharedInstance ().MaxScore, Leaderboard.TRIATHLON);
				} else if (GameManager.SharedInstance ().MaxScore < remoteTriathlon) {
					GameManager.SharedInstance ().MaxScore = remoteTriathlon;
				}

				if (GameManager.SharedInstance ().MaxScoreMG1 > remoteRun) {
					Instance.SendScore (GameManager.SharedInstance ().MaxScoreMG1, Leaderboard.PRACTICE_RUN);
				} else if (GameManager.SharedInstance ().MaxScoreMG1 < remoteRun) {
					GameManager.SharedInstance ().MaxScoreMG1 = remoteRun;
				}

				if (GameManager.SharedInstance ().MaxScoreMG2 > remoteBike) {
					Instance.SendScore (GameManager.SharedInstance ().MaxScoreMG2, Leaderboard.PRACTICE_BIKE);
				} else if (GameManager.SharedInstance ().MaxScoreMG2 < remoteBike) {
					GameManager.SharedInstance ().MaxScoreMG2 = remoteBike;
				}

				if (GameManager.SharedInstance ().MaxScoreMG4 > remoteSwim) {
					Instance.SendScore (GameManager.SharedInstance ().MaxScoreMG4, Leaderboard.PRACTICE_SWIM);
				} else if (GameManager.SharedInstance ().MaxScoreMG4 < remoteSwim) {
					GameManager.SharedInstance ().MaxScoreMG4 = remoteSwim;
				}
			}
		}
	}

	#endregion
	#region APP42_CALLBACKS

	/// <summary>
	/// Stores the record ID of each returned row whose user name equals FB.UserId, then refreshes
	/// that board so the new score shows up.
	/// </summary>
	private class SendScoreCallback : App42CallBack
	{
		public void OnSuccess (object response)
		{
			Game game = (Game) response;
	        
			for (int i = 0; i < game.GetScoreList ().Count; i++) {
				if (game.GetScoreList ()[i].GetUserName ().Equals (FB.UserId)) {
					FacebookManager.Instance.SaveLeaderboardScoreID (game.GetName (), game.GetScoreList ()[i].GetScoreId ());
				}
			}

			FacebookManager.Instance.GetScores (game.GetName ());
		}

		public void OnException (System.Exception e)
		{
			GoogleAnalytics.Client.SendExceptionHit ("App42.SendScoreCallback - " + e.ToString(), false);
		}
	}

	/// <summary>
	/// Walks rows in server order, updating the score of known IDs or appending a new user and its
	/// index; sortedIds keeps that order for the end-level screen.
	/// </summary>
	private class GetScoresCallback : App42CallBack
	{
		public void OnSuccess (object response)
		{
			Game game = (Game)response;
			List<string> sortedIds = new List<string>();
			
			for (int i = 0; i < game.GetScoreList ().Count; i++) {
				string id = game.GetScoreList ()[i].GetFacebookProfile ().GetId ();
				string userName = game.GetScoreList ()[i].GetFacebookProfile ().GetName ();
				float score = Convert.ToSingle (game.GetScoreList ()[i].GetValue ());
				string url = game.GetScoreList ()[i].GetFacebookProfile ().GetPicture ();
				sortedIds.Add (id);

				if (FacebookManager.Instance.tableLeaderboardUsers.ContainsKey (id)) {
					FacebookManager.Instance.leaderboardUsers [FacebookManager.Instance.tableLeaderboardUsers [id]].SetScore (game.GetName (), score);
				} else {
					// The player's own row gets the myself flag by ID match; the picture URL is
					// stored with no sprite yet.
					FacebookLeaderboardUser newUser = new FacebookLeaderboardUser (id, Util.ParseFacebookUserName (userName), (id == FB.UserId), false, url, null);
					newUser.SetScore (game.GetName (), score);
					FacebookManager.Instance.leaderboardUsers.Add (newUser);
					FacebookManager.Instance.tableLeaderboardUsers.Add (id, FacebookManager.Instance.leaderboardUsers.Count - 1);
				}
			}

			UIManager.EndLevelFillFacebookFriends(sortedIds);
			// The leaderboards screen ranks everyone known on the triathlon board.
			UIManager.LeaderboardsFillFacebookFriends(FacebookManager.Instance.GenerateUsersForLeaderboard(Leaderboard.TRIATHLON));
		}

		public void OnException (System.Exception e)
		{
			GoogleAnalytics.Client.SendExceptionHit ("App42.GetScoresCallback - " + e.ToString(), false);
		}
	}

	/// <summary>
	/// Reconciles one board with the server: a higher local best is sent, a higher remote best
	/// replaces the local value, which is then saved and the board refreshed.
	/// </summary>
	private class GetHighScoreCallback : App42CallBack
	{
		public Leaderboard currentLeaderboard;

		public GetHighScoreCallback (Leaderboard leaderboard)
		{
			currentLeaderboard = leaderboard;
		}

		public void OnSuccess (object response)
		{
			Game game = (Game)response;
			
			for (int i = 0; i < game.GetScoreList ().Count; i++) {
				if (game.GetScoreList ()[i].GetUserName ().Equals (FB.UserId)) {
					float localScore = 0f;
					float remoteScore = Convert.ToSingle (game.GetScoreList () [i].GetValue ());

					if (game.GetName ().Equals (leaderboardTriathlon)) {
						localScore = GameManager.SharedInstance ().MaxScore;
					} else if (game.GetName ().Equals (leaderboardPracticeRun)) {
						localScore = GameManager.SharedInstance ().MaxScoreMG1;
					} else if (game.GetName ().Equals (leaderboardPracticeBike)) {
						localScore = GameManager.SharedInstance ().MaxScoreMG2;
					} else if (game.GetName ().Equals (leaderboardPracticeSwim)) {
						localScore = GameManager.SharedInstance ().MaxScoreMG4;
					}

					// Example: run board, local 80, remote 95, so MaxScoreMG1 becomes 95, stats
					// are saved and GetScores reloads; equal scores do nothing.
					if (localScore > remoteScore) {
						if (game.GetName ().Equals (leaderboardTriathlon)) {
							FacebookManager.Instance.SendScore (localScore, Leaderboard.TRIATHLON);
						} else if (game.GetName ().Equals (leaderboardPracticeRun)) {
							FacebookManager.Instance.SendScore (localScore, Leaderboard.PRACTICE_RUN);
						} else if (game.GetName ().Equals (leaderboardPracticeBike)) {
							FacebookManager.Instance.SendScore (localScore, Leaderboard.PRACTICE_BIKE);
						} else if (game.GetName ().Equals (leaderboardPracticeSwim)) {
							FacebookManager.Instance.SendScore (localScore, Leaderboard.PRACTICE_SWIM);
						}
					} else if (localScore < remoteScore) {
						if (game.GetName ().Equals (leaderboardTriathlon)) {
							GameManager.SharedInstance ().MaxScore = remoteScore;
						} else if (game.GetName ().Equals (leaderboardPracticeRun)) {
							GameManager.SharedInstance ().MaxScoreMG1 = remoteScore;
						} else if (game.GetName ().Equals (leaderboardPracticeBike)) {
							GameManager.SharedInstance ().MaxScoreMG2 = remoteScore;
						} else if (game.GetName ().Equals (leaderboardPracticeSwim)) {
							GameManager.SharedInstance ().MaxScoreMG4 = remoteScore;
						}

				        SettingsManager.SaveGameStats(true);
						FacebookManager.Instance.GetScores (game.GetName ());
					}
				}
			}
		}

		public void OnException (System.Exception e)
	    {
            App42Exception app42ex = (App42Exception)e;
            // With App42 error code 3010, a positive local best for this callback's board is
            // submitted; any other error goes to analytics.
            if (app42ex.GetAppErrorCode() == 3010)
            {
                float localScore = 0f;

                switch (currentLeaderboard)
                {
                    case Leaderboard.TRIATHLON:
                        localScore = GameManager.SharedInstance().MaxScore;
                        break;
                    case Leaderboard.PRACTICE_RUN:
                        localScore = GameManager.SharedInstance().MaxScoreMG1;
                        break;
                    case Leaderboard.PRACTICE_BIKE:
                        localScore = GameManager.SharedInstance().MaxScoreMG2;
                        break;
                    case Leaderboard.PRACTICE_SWIM:
                        localScore = GameManager.SharedInstance().MaxScoreMG4;
                        break;
                }

                if (localScore > 0)
                {
                    FacebookManager.Instance.SendScore(localScore, currentLeaderboard);
                }
            }
            else
            {
                GoogleAnalytics.Client.SendExceptionHit ("App42.GetHighScoreCallback - " + e.ToString(), false);
            }
	    }
	}

	#endregion

	private void OnApplicationQuit ()
	{
		// Logs out on quit only when the inspector flag is set.
		if (logoutOnApplicationQuit) {
			Logout ();
		}
	}

	#region WEBVIEW CRASH FIX
	/// <summary>
	/// True for a listed model; otherwise true only when a login intent was tried and no callback
	/// succeeded. Example: a model containing a listed substring returns true whatever the flags
	/// say.
	/// </summary>
	private bool shouldHaveWebView() { 
		// if blacklist device - then true
		string model = SystemInfo.deviceModel.ToUpper();
		foreach(string device in blacklistDevices ) {
			if(model.Contains(device.ToUpper())) {
				return true;
			}
		}

		if(FBIntentTried) {
			if(FBCallbackSuccess) {
				return false;
			} else {
				return true;
			}
		} else {
			return false; // no intent tried
		}
	}
	#endregion

	#region SCREENSHOT

	private IEnumerator TakeScreenshot(string message)
	{
		// Waiting for end of frame lets the frame finish rendering, so ReadPixels captures the
		// completed screen.
		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		byte[] screenshot = tex.EncodeToPNG();
		// The texture is destroyed once encoded, since only the PNG bytes are uploaded.
		Destroy(tex);
		UploadScreenshot(message, screenshot);
	}

	private void UploadScreenshot(string message, byte[] screen)
	{
		// Posts the PNG and message as a multipart form to the player's photos; the share stat is
		// counted right away, without waiting for Callback.
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", screen, "RidiculousTriathlon.png");
		wwwForm.AddField("message", message);

		FB.API("me/photos", HttpMethod.POST, Callback, wwwForm);
		GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.SHARE_FB_TW, 1);
	}

	#endregion
}
