// Stand-in for Steamworks.NET: the Steam client running here with one signed-in local user, with the
// API calls the game makes. Achievements and leaderboards are kept in memory for the session (until
// SteamAPI.Shutdown); nothing leaves the machine. Callbacks and call results are queued and delivered
// by SteamAPI.RunCallbacks on a frame after the call, never inside it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	public static class SteamAPI
	{
		// The game's app id, and the signed-in user
		internal const uint AppId = 480;
		internal static readonly CSteamID User = new CSteamID { m_SteamID = 76561197960265729 };

		internal static readonly List<object> callbacks = new List<object>();
		internal static readonly Dictionary<ulong, object> callResults = new Dictionary<ulong, object>();
		static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
		static ulong lastCall;

		/// <summary>
		/// This stub always returns true. Steamworks.NET returns false when the Steam client is not
		/// running.
		/// </summary>
		public static bool Init()
		{
			return true;
		}

		// The session ends: everything it kept is gone
		public static void Shutdown()
		{
			callbacks.Clear();
			callResults.Clear();
			pending.Clear();
			SteamUserStats.Clear();
		}

		// Delivers what was queued on earlier frames, in order
		public static void RunCallbacks()
		{
			while (pending.Count > 0 && pending[0].Key < Time.frameCount)
			{
				Action deliver = pending[0].Value;
				pending.RemoveAt(0);
				deliver();
			}
		}

		internal static void Post<T>(T param) where T : struct
		{
			pending.Add(new KeyValuePair<int, Action>(Time.frameCount, () =>
			{
				foreach (object callback in callbacks.ToArray())
				{
					if (callback is Callback<T>)
					{
						((Callback<T>)callback).Dispatch(param);
					}
				}
			}));
		}

		internal static SteamAPICall_t Call<T>(T result) where T : struct
		{
			SteamAPICall_t call = new SteamAPICall_t { m_SteamAPICall = ++lastCall };
			pending.Add(new KeyValuePair<int, Action>(Time.frameCount, () =>
			{
				object callResult;
				if (callResults.TryGetValue(call.m_SteamAPICall, out callResult))
				{
					callResults.Remove(call.m_SteamAPICall);
					((CallResult<T>)callResult).Dispatch(call, result);
				}
			}));
			return call;
		}
	}

	public static class SteamApps
	{
		// Steam's language setting (Steam's names, such as "russian"); empty when unset
		public static string GetCurrentGameLanguage()
		{
			return Environment.GetEnvironmentVariable("STEAM_LANGUAGE") ?? string.Empty;
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID()
		{
			return new AppId_t(SteamAPI.AppId);
		}
	}

	public static class SteamFriends
	{
		// The signed-in user's name is the login name; other users are unknown
		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			if (steamIDFriend.m_SteamID != SteamAPI.User.m_SteamID)
			{
				return string.Empty;
			}
			return Environment.GetEnvironmentVariable("USER") ?? "Player";
		}
	}

	public static class SteamUserStats
	{
		static readonly Dictionary<string, uint> achieved = new Dictionary<string, uint>();
		static readonly List<string> setSinceStore = new List<string>();
		static readonly List<string> leaderboards = new List<string>();
		static readonly Dictionary<ulong, int> bestScores = new Dictionary<ulong, int>();
		static readonly List<LeaderboardEntry_t[]> downloads = new List<LeaderboardEntry_t[]>();

		internal static void Clear()
		{
			achieved.Clear();
			setSinceStore.Clear();
			leaderboards.Clear();
			bestScores.Clear();
			downloads.Clear();
		}

		public static bool RequestCurrentStats()
		{
			SteamAPI.Post(new UserStatsReceived_t { m_nGameID = SteamAPI.AppId, m_eResult = EResult.k_EResultOK });
			return true;
		}

		public static bool StoreStats()
		{
			SteamAPI.Post(new UserStatsStored_t { m_nGameID = SteamAPI.AppId, m_eResult = EResult.k_EResultOK });
			foreach (string name in setSinceStore)
			{
				SteamAPI.Post(new UserAchievementStored_t { m_nGameID = SteamAPI.AppId, m_rgchAchievementName = name });
			}
			setSinceStore.Clear();
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			if (!achieved.ContainsKey(pchName))
			{
				achieved[pchName] = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}
			setSinceStore.Add(pchName);
			return true;
		}

		public static bool GetAchievementAndUnlockTime(string pchName, out bool pbAchieved, out uint punUnlockTime)
		{
			pbAchieved = achieved.TryGetValue(pchName, out punUnlockTime);
			return true;
		}

		// Finds one of the app's leaderboards: those named in STEAM_LEADERBOARDS (comma-separated), or any
		// name when it is unset. A leaderboard is made on its first find; its handle is its place in the list, from 1
		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			string appLeaderboards = Environment.GetEnvironmentVariable("STEAM_LEADERBOARDS");
			if (appLeaderboards != null && Array.IndexOf(appLeaderboards.Split(','), pchLeaderboardName) < 0)
			{
				return SteamAPI.Call(new LeaderboardFindResult_t { m_bLeaderboardFound = 0 });
			}
			// Steam's FindLeaderboard never creates a board (FindOrCreateLeaderboard does); here
			// the first find registers it.
			if (!leaderboards.Contains(pchLeaderboardName))
			{
				leaderboards.Add(pchLeaderboardName);
			}
			SteamLeaderboard_t leaderboard = (SteamLeaderboard_t)(ulong)(leaderboards.IndexOf(pchLeaderboardName) + 1);
			return SteamAPI.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = leaderboard, m_bLeaderboardFound = 1 });
		}

		// Keeps the user's best (the highest) score
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			// The upload method and details are ignored. Steam's ForceUpdate would store a lower
			// score too; here only a higher one replaces the best.
			int best;
			if (!bestScores.TryGetValue((ulong)hSteamLeaderboard, out best) || nScore > best)
			{
				bestScores[(ulong)hSteamLeaderboard] = nScore;
			}
			return SteamAPI.Call(new LeaderboardScoreUploaded_t { m_bSuccess = 1 });
		}

		// The user is the only player: their entry, rank 1, is the whole global list (when the range
		// holds rank 1) and the whole friends list
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			int best;
			LeaderboardEntry_t[] entries = new LeaderboardEntry_t[0];
			// Every global request reads the range as absolute ranks. Steam reads it relative to
			// the user for GlobalAroundUser.
			bool inRange = eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends || (nRangeStart <= 1 && nRangeEnd >= 1);
			if (bestScores.TryGetValue((ulong)hSteamLeaderboard, out best) && inRange)
			{
				entries = new[] { new LeaderboardEntry_t { m_steamIDUser = SteamAPI.User, m_nGlobalRank = 1, m_nScore = best } };
			}
			downloads.Add(entries);
			SteamLeaderboardEntries_t handle = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong)downloads.Count };
			return SteamAPI.Call(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboardEntries = handle, m_cEntryCount = entries.Length });
		}

		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			pLeaderboardEntry = default(LeaderboardEntry_t);
			// pDetails is never filled. Steam copies up to cDetailsMax detail values into it.
			LeaderboardEntry_t[] entries = downloads[(int)hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1];
			if (index < 0 || index >= entries.Length)
			{
				return false;
			}
			pLeaderboardEntry = entries[index];
			return true;
		}
	}

	// A handler for one kind of callback; every one created is called until it is disposed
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
			Callback<T> callback = new Callback<T>(func);
			SteamAPI.callbacks.Add(callback);
			return callback;
		}

		internal void Dispatch(T param)
		{
			m_Func(param);
		}

		public void Dispose()
		{
			SteamAPI.callbacks.Remove(this);
		}
	}

	// The handler for the result of the call it was last set to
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
			SteamAPI.callResults[hAPICall.m_SteamAPICall] = this;
		}

		internal void Dispatch(SteamAPICall_t call, T result)
		{
			if (m_hAPICall.m_SteamAPICall == call.m_SteamAPICall && m_Func != null)
			{
				m_Func(result, false);
			}
		}
	}
}
