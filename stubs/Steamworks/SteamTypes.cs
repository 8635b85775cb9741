// Stand-in for Steamworks.NET (see SteamAPI.cs): the handle structs, enums and
// callback structs the game uses. Names, fields and enum values follow Steamworks.NET.

namespace Steamworks
{
	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultInvalidParam = 8,
	}

	public enum ELeaderboardUploadScoreMethod
	{
		k_ELeaderboardUploadScoreMethodKeepBest = 1,
	}

	public enum ELeaderboardDataRequest
	{
		k_ELeaderboardDataRequestGlobal = 0,
		k_ELeaderboardDataRequestFriends = 2,
	}

	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}

	public struct CGameID
	{
		public ulong m_GameID;

		public CGameID(AppId_t nAppID)
		{
			m_GameID = nAppID.m_AppId;
		}

		public static explicit operator ulong(CGameID gameID)
		{
			return gameID.m_GameID;
		}
	}

	public struct CSteamID
	{
		public ulong m_SteamID;
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;
	}

	public struct SteamLeaderboardEntries_t
	{
		public ulong m_SteamLeaderboardEntries;
	}

	public struct SteamLeaderboard_t : System.IEquatable<SteamLeaderboard_t>
	{
		public ulong m_SteamLeaderboard;

		public SteamLeaderboard_t(ulong value)
		{
			m_SteamLeaderboard = value;
		}

		public static explicit operator SteamLeaderboard_t(ulong value)
		{
			return new SteamLeaderboard_t(value);
		}

		public static explicit operator ulong(SteamLeaderboard_t that)
		{
			return that.m_SteamLeaderboard;
		}

		public static bool operator ==(SteamLeaderboard_t x, SteamLeaderboard_t y)
		{
			return x.m_SteamLeaderboard == y.m_SteamLeaderboard;
		}

		public static bool operator !=(SteamLeaderboard_t x, SteamLeaderboard_t y)
		{
			return !(x == y);
		}

		public bool Equals(SteamLeaderboard_t other)
		{
			return m_SteamLeaderboard == other.m_SteamLeaderboard;
		}

		public override bool Equals(object other)
		{
			return other is SteamLeaderboard_t && Equals((SteamLeaderboard_t)other);
		}

		public override int GetHashCode()
		{
			return m_SteamLeaderboard.GetHashCode();
		}

		public override string ToString()
		{
			return m_SteamLeaderboard.ToString();
		}
	}

	public struct LeaderboardEntry_t
	{
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
		public int m_nScore;
	}

	// Callback structs (delivered through Callback<T>)

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	// Call result structs (delivered through CallResult<T>)

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	/// <summary>
	/// Steamworks.NET's struct also carries the leaderboard handle, the score, whether the score
	/// changed, and the new and previous global ranks; this stub keeps only the success flag.
	/// </summary>
	public struct LeaderboardScoreUploaded_t
	{
		public byte m_bSuccess;
	}

	/// <summary>
	/// Steamworks.NET's struct also carries the leaderboard handle; this stub has only the entries
	/// handle and the count.
	/// </summary>
	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}
}
