/*
 * Holds one- and two-player leaderboards for each game mode, keeps local best scores through
 * SaveManager, and hands submission and retrieval to handlers on its two static events. The static
 * constructor creates an entry for every GameType value and player counts 1 and 2, then assigns
 * social IDs. AddScore always forwards a score to the submit handler but saves it locally only
 * when it beats the stored best.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

public class LeaderboardsManager
{
	/// <summary>
	/// Filled with the GameType name and player count; Windows with 2 players gives
	/// leaderboard_Windows_2_best.
	/// </summary>
	private const string LEADERBOARD_BEST_SCORE_FORMAT = "leaderboard_{0}_{1}_best";
	
	public delegate void OnRequestScores(string leaderboardID, ScoreDomain domain, Action<IScore[]> scoresCallback);
	public delegate void OnSubmitScore(string leaderboardID, IScore score);
	
	public enum ScoreDomain
	{
		Local,
		Global,
		Friends,
	}
	
	[Serializable]
	public class SaveScore : IScore, IComparable<SaveScore>
	{
		public string name;
		public long score;
		public DateTime scoreDate;
		
		public SaveScore() { }
		public SaveScore(IScore score)
		{
			this.score = score.value;
			this.name = score.userID;
			this.scoreDate = score.date;
		}
		
		public string leaderboardID
		{
			get { return string.Empty; }
			set {}
		}
		
		public long value
		{
			get { return score; }
			set { score = value; }
		}
		
		public DateTime date
		{
			get { return scoreDate; }
		}
		
		public string formattedValue
		{
			get { return string.Format("{0}", score); }
		}
		
		public string userID
		{
			get { return name; }
		}
		
		public int rank
		{
			get { return 0; }
		}
		
		public void ReportScore(Action<bool> callback) {}
		
		/// <summary>
		/// Higher scores sort first. Equal scores put the earlier date first, and a null other
		/// sorts after this one.
		/// </summary>
		public int CompareTo(SaveScore other)
		{
			if (other == null)
			{
				return -1;
			}
			
			if (score > other.score)
			{
				return -1;
			}
			
			if (score < other.score)
			{
				return 1;
			}
			
			int compareTime = date.CompareTo(other.date);
			
			if (compareTime > 0)
			{
				return 1;
			}
			
			if (compareTime < 0)
			{
				return -1;
			}
			
			return 0;
		}
	}

	public static event OnSubmitScore onPerformSubmitScore;
	public static event OnRequestScores onPerformRequestScores;

	private class LeaderboardData
	{
		public GameType gameType;
		public int players;
		public string socialID;

		public LeaderboardData(GameType gameType, int players)
		{
			this.gameType = gameType;
			this.players = players;
		}
	}	

	static Dictionary<GameType, Dictionary<int, LeaderboardData>> leaderboards;
	
	static LeaderboardsManager()
	{
		leaderboards = new Dictionary<GameType, Dictionary<int, LeaderboardData>>();
		
		Array gameTypes = System.Enum.GetValues(typeof(GameType));

		foreach (object gameTypeObj in gameTypes)
		{
			Dictionary<int, LeaderboardData> playerLeaderboards = new Dictionary<int, LeaderboardData>();
			// Only counts 1 and 2 get entries; GetScores and AddScore treat any other count as
			// having no leaderboard.
			playerLeaderboards.Add(1, new LeaderboardData((GameType)gameTypeObj, 1));
			playerLeaderboards.Add(2, new LeaderboardData((GameType)gameTypeObj, 2));
			leaderboards.Add((GameType)gameTypeObj, playerLeaderboards);	
		}

		// A GameType not assigned below keeps a null socialID.
		leaderboards[GameType.Origin][1].socialID = "origin";
		leaderboards[GameType.Origin][2].socialID = "origin_2p";

		leaderboards[GameType.Windows][1].socialID = "windows";
		leaderboards[GameType.Windows][2].socialID = "windows_2p";

		leaderboards[GameType.Bombs][1].socialID = "bombs";
		leaderboards[GameType.Bombs][2].socialID = "bombs_2p";

		leaderboards[GameType.Pure][1].socialID = "pure";
		leaderboards[GameType.Pure][2].socialID = "pure_2p";

		leaderboards[GameType.Legs][1].socialID = "legs";
		leaderboards[GameType.Legs][2].socialID = "legs_2p";

		leaderboards[GameType.Collapse][1].socialID = "collapse";
		leaderboards[GameType.Collapse][2].socialID = "collapse_2p";

		leaderboards[GameType.Invisible][1].socialID = "invisible";
		leaderboards[GameType.Invisible][2].socialID = "invisible_2p";		
		
		leaderboards[GameType.Fast][1].socialID = "fast";
		leaderboards[GameType.Fast][2].socialID = "fast_2p";		
		
		leaderboards[GameType.Obstacles][1].socialID = "obstacles";
		leaderboards[GameType.Obstacles][2].socialID = "obstacles_2p";
	}
	
	public static IScore GetBestScore(GameType gameType, int players)
	{
		// null is the fallback passed to SaveManager.Get when nothing is stored under the key.
		return SaveManager.Get<SaveScore>(string.Format(LEADERBOARD_BEST_SCORE_FORMAT, gameType.ToString(), players), null);
	}
	
	public static void GetScores(GameType gameType, int players, ScoreDomain domain, Action<IScore[]> scoresCallback)
	{
		LeaderboardData leaderboard = null;
		
		if (leaderboards[gameType].ContainsKey(players))
			leaderboard = leaderboards[gameType][players];

		if (leaderboard != null) 
		{
			// With no request handler subscribed, or no leaderboard for this player count, the
			// callback receives null instead of scores.
			if (onPerformRequestScores != null)
			{
				onPerformRequestScores(leaderboard.socialID, domain, scoresCallback);
			}
			else if (scoresCallback != null)
			{
				scoresCallback(null);
			}
		}
		else if (scoresCallback != null)
		{
			scoresCallback(null);
		}
	}
	
	public static void AddScore(int distance, GameType gameType, int players)
	{
		LeaderboardData leaderboard = null;

		if (leaderboards[gameType].ContainsKey(players))
			leaderboard = leaderboards[gameType][players];

		if (leaderboard != null) 
		{
			SaveScore score = new SaveScore();
			
			score.score = distance;
			score.scoreDate = System.DateTime.Now;
			
			SaveScore oldScore = SaveManager.Get<SaveScore>(string.Format(LEADERBOARD_BEST_SCORE_FORMAT, gameType.ToString(), players), null);
			
			// The check is strictly greater, so a tie keeps the saved score and its earlier date.
			if (oldScore == null || oldScore.score < score.score)
			{
				SaveManager.Set<SaveScore>(string.Format(LEADERBOARD_BEST_SCORE_FORMAT, gameType.ToString(), players), score);
			}
			
			// Submitted even when it is not a new best.
			if (onPerformSubmitScore != null)
			{
				onPerformSubmitScore(leaderboard.socialID, score);
			}
		}
	}
	
	public static void ScoreReportComplete(string leaderboardID, bool success)
	{
	}
	
	public static void PrintLeaderboardScores(GameType gameType, int players)
	{
	}
}
