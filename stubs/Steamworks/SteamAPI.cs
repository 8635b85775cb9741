// Stand-in for Steamworks.NET (Steam is not running here): the API calls the game makes,
// answering as they would with no Steam client (false, 0, empty string, default handles),
// and Callback<T> / CallResult<T>, which keep what they are given and never fire.

namespace Steamworks
{
	public static class SteamApps
	{
		public static string GetCurrentGameLanguage()
		{
			return string.Empty;
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID()
		{
			return default(AppId_t);
		}
	}

	public static class SteamFriends
	{
		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			return string.Empty;
		}
	}

	public static class SteamUserStats
	{
		public static bool RequestCurrentStats()
		{
			return false;
		}

		public static bool StoreStats()
		{
			return false;
		}

		public static bool SetAchievement(string pchName)
		{
			return false;
		}

		public static bool GetAchievementAndUnlockTime(string pchName, out bool pbAchieved, out uint punUnlockTime)
		{
			pbAchieved = false;
			punUnlockTime = 0;
			return false;
		}

		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			return default(SteamAPICall_t);
		}

		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			return default(SteamAPICall_t);
		}

		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			return default(SteamAPICall_t);
		}

		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			pLeaderboardEntry = default(LeaderboardEntry_t);
			return false;
		}
	}

	// Keeps the handler it is given; with no Steam it never fires.
	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private readonly DispatchDelegate m_Func;

		private Callback(DispatchDelegate func)
		{
			m_Func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}
	}

	// Keeps the handler and the call handle it is given; with no Steam it never fires.
	public sealed class CallResult<T> where T : struct
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		private APIDispatchDelegate m_Func;
		private SteamAPICall_t m_hAPICall;

		private CallResult(APIDispatchDelegate func)
		{
			m_Func = func;
		}

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T>(func);
		}

		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
			{
				m_Func = func;
			}
			m_hAPICall = hAPICall;
		}
	}
}
