/*
 * Wraps Google Play Games sign-in, sign-out and achievements behind static calls that route
 * through the single instance registered in Awake. Every entry point returns early when Util
 * reports no internet. Authentication hooks the success and failure events just before it starts,
 * and whichever event fires unhooks both, stores the outcome in CustomPlayerPrefs and refreshes
 * the UI status. Start reads that stored outcome to choose silent, interactive or no sign-in.
 */
using UnityEngine;

public class GameSocialManager : MonoBehaviour
{
	public static GameSocialManager Instance;
	bool showAchievementsAfterLogin;
	public bool authenticateOnStart = true;

	public static void Authenticate(bool attemptSilent = false)
	{
		if (!Util.IsInternetAvalaible())
			return;

		if (!PlayGameServices.isSignedIn())
		{
			GoogleAnalytics.shouldGoBackground = false;

			// Removing each handler before adding it keeps one subscription per handler when
			// Authenticate runs again before an earlier attempt has finished. Instance must
			// already be set by Awake.
			GPGManager.authenticationSucceededEvent -= Instance.LoginSucceededEvent;
			GPGManager.authenticationSucceededEvent += Instance.LoginSucceededEvent;
			GPGManager.authenticationFailedEvent -= Instance.LoginFailedEvent;
			GPGManager.authenticationFailedEvent += Instance.LoginFailedEvent;
			if (attemptSilent)
			{
				PlayGameServices.attemptSilentAuthentication();
			}else
			{
				PlayGameServices.authenticate();
			}
		}
	}

	public static void Logout()
	{
		if (!Util.IsInternetAvalaible())
			return;
		
		PlayGameServices.signOut();
		UIManager.UpdateGooglePlusStatus();
	}

	public static bool IsLogged()
	{
		return PlayGameServices.isSignedIn();
	}

	public static void ShowAchievements()
	{
		if (!Util.IsInternetAvalaible())
			return;
		
		if (PlayGameServices.isSignedIn())
		{
			PlayGameServices.showAchievements();
		} else
		{
			// The flag makes LoginSucceededEvent call ShowAchievements once sign-in succeeds, and
			// that call then opens the list because the player is signed in.
			Instance.showAchievementsAfterLogin = true;
			Authenticate();
		}
	}

	public static void CompleteAchievement(string id, bool showNotification = true)
	{
		if (!Util.IsInternetAvalaible())
			return;

		if (PlayGameServices.isSignedIn())
		{
			PlayGameServices.unlockAchievement(id, showNotification);
		}
	}
		
	void Awake()
	{
		DontDestroyOnLoad(this);

		Instance = this;
	}

	// Use this for initialization
	void Start() 
	{	
		if (!Util.IsInternetAvalaible())
			return;

		if (authenticateOnStart)
		{
			// The stored value is 1 after a success, 0 after a failure and -1 when sign-in was
			// never tried, so a stored 0 starts no sign-in at all.
			int isLogged = CustomPlayerPrefs.GetInt("isGooglePlayLoggedIn", -1);

			// if it has been logged before, attempt silent
			if (isLogged == 1)
			{
				Authenticate(true);
			}
			// otherwise, standard authentication
			else if (isLogged == -1)
			{
				Authenticate();
			}
		}
	}

	void LoginSucceededEvent(string result)
	{
		GoogleAnalytics.shouldGoBackground = true;
		
		if (showAchievementsAfterLogin)
		{
			ShowAchievements();
			showAchievementsAfterLogin = false;
		}

		GPGManager.authenticationSucceededEvent -= Instance.LoginSucceededEvent;
		GPGManager.authenticationFailedEvent -= Instance.LoginFailedEvent;

		// save the login into the prefs
		CustomPlayerPrefs.SetInt("isGooglePlayLoggedIn", 1);

		UIManager.UpdateGooglePlusStatus();
	}

	void LoginFailedEvent(string result)
	{
		GoogleAnalytics.shouldGoBackground = true;

		GPGManager.authenticationSucceededEvent -= Instance.LoginSucceededEvent;
		GPGManager.authenticationFailedEvent -= Instance.LoginFailedEvent;

		// save the login into the prefs
		CustomPlayerPrefs.SetInt("isGooglePlayLoggedIn", 0);

		UIManager.UpdateGooglePlusStatus();
	}
}
