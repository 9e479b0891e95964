/*
 * Initializes the Facebook SDK on start when the internet check passes, and once a logged-in user
 * is confirmed, builds the App42 social and scoreboard services, links the Facebook account to
 * App42, and requests the top 250 "Triathlon" rankers using the Facebook access token. The nested
 * callback merges each returned score into leaderboardUsers, using tableLeaderboardUsers to map a
 * Facebook id to its list index so repeated fetches update entries instead of duplicating them.
 * After success or failure it sets hasInit and calls FacebookManager.DoFacebookStart if that
 * manager has already started, so either side may finish first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.social;
using com.shephertz.app42.paas.sdk.csharp.game;

public class FacebookInitManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the nested callback class holds no reference to its owner and reaches all
    /// shared state through this field.
    /// </summary>
    public static FacebookInitManager Instance = null;
    [HideInInspector]
    public bool hasInit = false;

    internal SocialService socialService = null;
    internal ScoreBoardService scoreBoardService = null;

    /// <summary>
    /// Kept in step with tableLeaderboardUsers: users are only appended, so each stored index stays
    /// valid.
    /// </summary>
    internal List<FacebookLeaderboardUser> leaderboardUsers = new List<FacebookLeaderboardUser>(); 
    /// <summary>
    /// Maps a Facebook id to the index of that user in leaderboardUsers.
    /// </summary>
    internal Dictionary<string, int> tableLeaderboardUsers = new Dictionary<string, int>();
    /// <summary>
    /// Cleared and refilled with the ids of each successful score fetch, in response order.
    /// </summary>
    internal List<string> flusUI = new List<string>();

    void Awake()
    {
    	// Keeps this object, and the leaderboard it has gathered, alive across scene loads.
    	DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        CallFBInit();
    }

    private void CallFBInit()
    {
        if (!Util.IsInternetAvalaible())
            return;

        FB.Init(OnInitComplete, null);
    }

    private void OnInitComplete()
    {
        if (FB.IsLoggedIn)
        {
            // Must run before GetUserData and GetScores, whose callbacks use socialService and
            // scoreBoardService.
            CallApp42Init();
            GetUserData();

            GetScores("Triathlon");
        }
    }

    private void CallApp42Init()
    {
        if (!Util.IsInternetAvalaible())
            return;

        ServiceAPI api = new ServiceAPI("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");

        socialService = api.BuildSocialService();
        scoreBoardService = api.BuildScoreBoardService();
    }

    private void GetUserData()
    {
        if (!Util.IsInternetAvalaible())
            return;

        FB.API("/me?fields=name", Facebook.HttpMethod.GET, GetUserDataCallback);
    }

    private void GetUserDataCallback(FBResult result)
    {
        // The FB.API result is not read; its arrival only triggers linking with the SDK's current
        // user id and access token.
        socialService.LinkUserFacebookAccount(FB.UserId, FB.AccessToken);
    }

    public void GetScores(string gameName)
    {
        if (!Util.IsInternetAvalaible())
            return;

        // 250 is the number of top ranks requested for gameName.
        scoreBoardService.GetTopNRankersFromFacebook(gameName, FB.AccessToken, 250, new GetScoresCallback());
    }

    private class GetScoresCallback : App42CallBack
    {
        public void OnSuccess(object response)
        {
            Game gameResult = (Game)response;

            FacebookInitManager.Instance.flusUI.Clear();
            for (int i = 0; i < gameResult.GetScoreList().Count; i++)
            {
                string id = gameResult.GetScoreList()[i].GetFacebookProfile().GetId();
                string uName = gameResult.GetScoreList()[i].GetFacebookProfile().GetName();
                float score = System.Convert.ToSingle(gameResult.GetScoreList()[i].GetValue());
                string uProfilePicture = gameResult.GetScoreList()[i].GetFacebookProfile().GetPicture();

                FacebookInitManager.Instance.flusUI.Add(id);
                // Example: if a later fetch for "PracticeRun" returns an id already stored at
                // index 3, leaderboardUsers[3] gets its run score set in place.
                if (FacebookInitManager.Instance.tableLeaderboardUsers.ContainsKey(id))
                {
                    FacebookInitManager.Instance.leaderboardUsers[FacebookInitManager.Instance.tableLeaderboardUsers[id]].SetScore(gameResult.GetName(), score);
                }
                else
                {
                    // myself is true only for the logged-in user's id; fake is false because the
                    // entry comes from fetched data.
                    FacebookLeaderboardUser valor = new FacebookLeaderboardUser(id, Util.ParseFacebookUserName(uName), (id == FB.UserId), false, uProfilePicture);
                    valor.SetScore(gameResult.GetName(), score);

                    FacebookInitManager.Instance.leaderboardUsers.Add(valor);
                    // Count - 1 is the index of the user just appended.
                    FacebookInitManager.Instance.tableLeaderboardUsers.Add(id, FacebookInitManager.Instance.leaderboardUsers.Count - 1);
                }
            }

            FacebookInitManager.Instance.hasInit = true;
            if (FacebookManager.Instance != null && FacebookManager.Instance.didStart)
            {
                FacebookManager.Instance.DoFacebookStart();
            }
        }

        public void OnException(Exception e)
        {
            // Failure is reported to analytics, then handled like success, so hasInit means the
            // fetch attempt finished, not that data arrived.
            GoogleAnalytics.Client.SendExceptionHit("App42.GetScoresCallback - " + e.ToString(), false);

            FacebookInitManager.Instance.hasInit = true;
            if (FacebookManager.Instance != null && FacebookManager.Instance.didStart)
            {
                FacebookManager.Instance.DoFacebookStart();
            }
        }
    }
}
