// Stands in for the App42 cloud SDK (com.shephertz.app42.paas.sdk.csharp and .social): the service
// builder, the callback interface, the error type, and the account link that gives a Facebook user
// id its name. The scores themselves are in ScoreBoard.cs.
using System;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.social;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack
	{
		void OnSuccess(object response);
		void OnException(Exception e);
	}

	public class App42Exception : Exception
	{
		/// <summary>Error codes this stand-in gives.</summary>
		internal const int NoScores = 3010, NoSuchScore = 3011, BadToken = 3012;
		readonly int appErrorCode;

		internal App42Exception(string message, int appErrorCode) : base(message)
		{
			this.appErrorCode = appErrorCode;
		}

		public int GetAppErrorCode()
		{
			return appErrorCode;
		}
	}

	public class ServiceAPI
	{
		public ServiceAPI(string apiKey, string secretKey)
		{
		}

		public SocialService BuildSocialService()
		{
			return new SocialService();
		}

		public ScoreBoardService BuildScoreBoardService()
		{
			return new ScoreBoardService();
		}
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.social
{
	public class SocialService
	{
		internal SocialService()
		{
		}

		/// <summary>Links the score user name to the Facebook account behind the token, so the boards show
		/// its name. Throws App42Exception when the token is not the logged-in player's.</summary>
		public void LinkUserFacebookAccount(string userName, string accessToken)
		{
			string name = FB.NameOfToken(accessToken);
			if (name == null)
				throw new App42Exception("Facebook access token is not valid", App42Exception.BadToken);
			ScoreBoardService.Change(b => b.profiles[userName] = name);
		}
	}
}
