// Stands in for the Facebook Unity SDK (FB, FBResult, Facebook.FacebookDelegate, Facebook.HttpMethod):
// a plain sign-in for the one local player (the account that runs the game), no network. The session
// is kept in the save folder like the SDK keeps its token; shares, requests and posts are reported.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Facebook;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isGameShown);
	public delegate void FacebookDelegate(FBResult result);
	public enum HttpMethod { GET, POST }
}

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	internal FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}
}

public static class FB
{
	/// <summary>The one local player's name; the start or a test may set it before login.</summary>
	internal static string playerName = Environment.UserName;
	static int posts;

	/// <summary>The logged-in player's name, kept in the save folder like the SDK keeps its token; null when
	/// logged out.</summary>
	static string Session {
		get {
			string name = File.Exists(SessionFile) ? File.ReadAllText(SessionFile).Trim() : string.Empty;
			return name.Length > 0 ? name : null;
		}
	}

	static string SessionFile { get { return Path.Combine(Application.persistentDataPath, "facebook_session.txt"); } }

	public static bool IsLoggedIn { get { return Session != null; } }
	public static string UserId { get { return Session == null ? string.Empty : IdOf(Session); } }
	public static string AccessToken { get { return Session == null ? string.Empty : "token-" + IdOf(Session); } }

	/// <summary>A stable numeric id worked out from the player's name (FNV-1a).</summary>
	internal static string IdOf(string name)
	{
		ulong h = 14695981039346656037UL;
		foreach (char c in name) { h ^= c; h *= 1099511628211UL; }
		return (100000000000000UL + h % 900000000000000UL).ToString();
	}

	/// <summary>The name behind an access token, as the Facebook graph would answer App42.</summary>
	internal static string NameOfToken(string token)
	{
		return Session != null && token == AccessToken ? Session : null;
	}

	/// <summary>The Session kept from an earlier run is already in place; init just answers.</summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		File.WriteAllText(SessionFile, playerName);
		EngineHost.Report("Facebook: logged in as " + Session + " (id " + UserId + ", permissions " + scope + ")");
		if (callback != null)
			callback(new FBResult(JsonSerializer.Serialize(new Dictionary<string, string> { { "user_id", UserId }, { "access_token", AccessToken } })));
	}

	public static void Logout()
	{
		if (Session != null)
			EngineHost.Report("Facebook: " + Session + " logged out");
		File.Delete(SessionFile);
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData = null)
	{
		FBResult result;
		string path = query.TrimStart('/');
		int q = path.IndexOf('?');
		if (q >= 0)
			path = path.Substring(0, q);
		if (Session == null)
			result = new FBResult(string.Empty, "Not logged in");
		else if (method == HttpMethod.GET && path == "me") {
			// The fields asked for, among the ones the local player has.
			var me = new Dictionary<string, string> { { "id", UserId }, { "name", Session } };
			var answer = new Dictionary<string, string> { { "id", UserId } };
			int f = query.IndexOf("fields=");
			if (f >= 0)
				foreach (string field in query.Substring(f + 7).Split('&')[0].Split(','))
					if (me.ContainsKey(field))
						answer[field] = me[field];
			result = new FBResult(JsonSerializer.Serialize(answer));
		} else if (method == HttpMethod.POST && path == "me/photos") {
			string id = UserId + "_" + (++posts);
			string what = string.Empty;
			if (formData != null)
				foreach (var field in formData.fields)
					what += field.Value is byte[] ? " " + formData.fileNames[field.Key] + " (" + ((byte[])field.Value).Length + " bytes)" : " \"" + field.Value + "\"";
			EngineHost.Report("Facebook: photo posted to " + Session + "'s timeline:" + what + " (post " + id + ")");
			result = new FBResult("{\"id\":\"" + id + "\"}");
		} else
			result = new FBResult(string.Empty, "Unsupported request " + method + " " + query);
		if (callback != null)
			callback(result);
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		FBResult result;
		if (Session == null)
			result = new FBResult(string.Empty, "Not logged in");
		else {
			string id = UserId + "_" + (++posts);
			EngineHost.Report("Facebook: shared \"" + linkName + "\" " + linkCaption + " - " + linkDescription + " (" + link + ")"
				+ (string.IsNullOrEmpty(toId) ? string.Empty : " on " + toId + "'s wall"));
			result = new FBResult("{\"post_id\":\"" + id + "\"}");
		}
		if (callback != null)
			callback(result);
	}

	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		FBResult result;
		if (Session == null)
			result = new FBResult(string.Empty, "Not logged in");
		else {
			string who = to != null ? string.Join(", ", to) : filters != null ? "friends (" + string.Join(", ", filters) + ")" : "friends";
			EngineHost.Report("Facebook: request \"" + title + "\" sent to " + who + ": " + message);
			result = new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "request", UserId + "_r" + (++posts) }, { "to", to ?? new string[0] } }));
		}
		if (callback != null)
			callback(result);
	}
}
