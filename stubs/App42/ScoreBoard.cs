// Stands in for the App42 leaderboard server (com.shephertz.app42.paas.sdk.csharp.game): scores are
// kept and ranked per game in leaderboard.json in the save folder (Application.persistentDataPath), so a
// file made by hand can hold other players' scores:
//   { "profiles": { "<user>": "<Facebook name>" },
//     "scores": [ { "id": "1", "game": "Triathlon", "user": "<user>", "value": 1200 } ] }
// Every player in the file counts as the player's friend. Callbacks run at once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	/// <summary>A board with the score rows an answer carries, in rank order.</summary>
	public class Game
	{
		readonly string name;
		readonly List<Score> scores;

		internal Game(string name, List<Score> scores)
		{
			this.name = name;
			this.scores = scores;
		}

		public string GetName() { return name; }
		public IList<Score> GetScoreList() { return scores; }

		public class Score
		{
			readonly string id, userName;
			readonly double value;
			readonly FacebookProfile profile;

			internal Score(string id, string userName, double value, FacebookProfile profile)
			{
				this.id = id;
				this.userName = userName;
				this.value = value;
				this.profile = profile;
			}

			public string GetScoreId() { return id; }
			public string GetUserName() { return userName; }
			public double GetValue() { return value; }
			public FacebookProfile GetFacebookProfile() { return profile; }
		}

		/// <summary>The Facebook account linked to a score's user; no picture is kept here.</summary>
		public class FacebookProfile
		{
			readonly string id, name;

			internal FacebookProfile(string id, string name)
			{
				this.id = id;
				this.name = name;
			}

			public string GetId() { return id; }
			public string GetName() { return name; }
			public string GetPicture() { return string.Empty; }
		}
	}

	public class ScoreBoardService
	{
		internal class Board
		{
			public Dictionary<string, string> profiles = new Dictionary<string, string>();
			public List<Row> scores = new List<Row>();
		}

		internal class Row
		{
			public string id, game, user;
			public double value;
		}

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, PropertyNameCaseInsensitive = true };

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "leaderboard.json"); } }

		internal ScoreBoardService()
		{
		}

		/// <summary>The file as it is now (read on every call, so edits by hand are seen).</summary>
		internal static Board Read()
		{
			Board b = File.Exists(FilePath) ? JsonSerializer.Deserialize<Board>(File.ReadAllText(FilePath), options) : null;
			b = b ?? new Board();
			b.profiles = b.profiles ?? new Dictionary<string, string>();
			b.scores = b.scores ?? new List<Row>();
			return b;
		}

		internal static void Change(Action<Board> change)
		{
			Board b = Read();
			change(b);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(b, options));
		}

		static Game.Score ScoreOf(Board b, Row r)
		{
			string name;
			if (!b.profiles.TryGetValue(r.user, out name))
				name = r.user;
			return new Game.Score(r.id, r.user, r.value, new Game.FacebookProfile(r.user, name));
		}

		public void SaveUserScore(string gameName, string userName, double score, App42CallBack callBack)
		{
			Row row = new Row { game = gameName, user = userName, value = score };
			Board saved = null;
			Change(b => {
				long id;
				row.id = (b.scores.Select(r => long.TryParse(r.id, out id) ? id : 0).DefaultIfEmpty(0).Max() + 1).ToString();
				b.scores.Add(row);
				saved = b;
			});
			EngineHost.Report("Leaderboard: " + score + " saved for " + ScoreOf(saved, row).GetFacebookProfile().GetName() + " on " + gameName);
			callBack.OnSuccess(new Game(gameName, new List<Game.Score> { ScoreOf(saved, row) }));
		}

		public void EditScoreValueById(string scoreId, double score, App42CallBack callBack)
		{
			Row row = null;
			Board saved = null;
			Change(b => {
				row = b.scores.Find(r => r.id == scoreId);
				if (row != null)
					row.value = score;
				saved = b;
			});
			if (row == null) {
				callBack.OnException(new App42Exception("Score id " + scoreId + " does not exist", App42Exception.NoSuchScore));
				return;
			}
			EngineHost.Report("Leaderboard: score " + scoreId + " of " + ScoreOf(saved, row).GetFacebookProfile().GetName() + " on " + row.game + " set to " + score);
			callBack.OnSuccess(new Game(row.game, new List<Game.Score> { ScoreOf(saved, row) }));
		}

		public void GetHighestScoreByUser(string gameName, string userName, App42CallBack callBack)
		{
			Board b = Read();
			Row best = b.scores.Where(r => r.game == gameName && r.user == userName).OrderByDescending(r => r.value).FirstOrDefault();
			if (best == null)
				callBack.OnException(new App42Exception("Scores for the user " + userName + " do not exist in " + gameName, App42Exception.NoScores));
			else
				callBack.OnSuccess(new Game(gameName, new List<Game.Score> { ScoreOf(b, best) }));
		}

		/// <summary>Each player's best score on the game, highest first, at most max of them.</summary>
		public void GetTopNRankersFromFacebook(string gameName, string fbAccessToken, int max, App42CallBack callBack)
		{
			if (FB.NameOfToken(fbAccessToken) == null) {
				callBack.OnException(new App42Exception("Facebook access token is not valid", App42Exception.BadToken));
				return;
			}
			Board b = Read();
			List<Game.Score> ranked = b.scores.Where(r => r.game == gameName).GroupBy(r => r.user)
				.Select(g => g.OrderByDescending(r => r.value).First()).OrderByDescending(r => r.value)
				.Take(max).Select(r => ScoreOf(b, r)).ToList();
			callBack.OnSuccess(new Game(gameName, ranked));
		}
	}
}
