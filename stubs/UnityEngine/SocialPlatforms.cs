// Stand-in for UnityEngine.SocialPlatforms: the score and achievement interfaces the game implements
// and reads, Unity's plain Impl classes, and Social / GameCenterPlatform, which have no service here.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IScore
	{
		long value { get; }
		DateTime date { get; }
		string userID { get; }
	}

	public interface IAchievement
	{
		string id { get; }
		bool completed { get; }
		DateTime lastReportedDate { get; }
	}

	public static class Social
	{
		// No social platform is signed in here: no achievements come back
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(new IAchievement[0]);
		}
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class Achievement : IAchievement
	{
		bool completedValue;
		DateTime lastReportedDateValue;

		public string id { get; set; }
		public bool completed { get { return completedValue; } }
		public DateTime lastReportedDate { get { return lastReportedDateValue; } }

		public void SetCompleted(bool value)
		{
			completedValue = value;
		}

		public void SetLastReportedDate(DateTime date)
		{
			lastReportedDateValue = date;
		}
	}

	public class Score : IScore
	{
		string userIDValue = string.Empty;

		public Score(string leaderboardID, long value)
		{
			this.value = value;
			date = DateTime.Now;
		}

		public long value { get; set; }
		public DateTime date { get; private set; }
		public string userID { get { return userIDValue; } }

		public void SetUserID(string userID)
		{
			userIDValue = userID;
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	// Game Center is iOS only; its banner setting is ignored
	public static class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}
	}
}
