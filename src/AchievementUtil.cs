/*
 * Holds fixed metadata for each registered achievement: a GUID, the social platform ID, a secret
 * flag and an icon that is loaded on first use. It also keeps reverse lookups from GUID and from
 * social ID. The static constructor fills the forward table first, then sets social IDs, and last
 * derives both reverse maps from that table. Extension methods read this metadata, while the
 * unlock queries pass through to AchievementManager. TryGet also maps a game type and player count
 * to its challenge achievement.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public static class AchievementUtil {
	
	/// <summary>
	/// Static, per-achievement description data, separate from the runtime unlock state that
	/// AchievementManager keeps in its own private class of the same name.
	/// </summary>
	private class AchievementData {

		public Achievement achievement;
		public Guid uuid;
		public string socialID;
		/// <summary>
		/// Stays false unless the three-argument constructor passes true; in the table below only
		/// the four run achievements do.
		/// </summary>
		public bool secret = false;
		/// <summary>
		/// Cache for Icon; null until the first successful load.
		/// </summary>
		private Texture2D icon;

		public AchievementData() {}

		public AchievementData(Achievement achievement, string uuid) {
			this.achievement = achievement;
			// new Guid throws FormatException on a malformed string, and inside the static
			// constructor that surfaces as a TypeInitializationException on the first use of
			// AchievementUtil.
			this.uuid = new Guid(uuid);
		}

		public AchievementData(Achievement achievement, string uuid, bool secret) {
			this.achievement = achievement;
			this.uuid = new Guid(uuid);
			this.secret = secret;
		}

		public Texture2D Icon {
			get {
				// The resource path comes from the lowercased enum name, so FIND_VOLCANO loads
				// "Achievements/icon_find_volcano". When the asset is missing or is not a
				// Texture2D, `as` yields null, the cache stays empty and the next read tries
				// again.
				if (icon == null) {
					icon = (Resources.Load("Achievements/icon_" + achievement.ToString().ToLowerInvariant()) as Texture2D);
				}
				return icon;
			}
		}
	}

	/// <summary>
	/// Forward table. The keyed lookups below throw KeyNotFoundException for an Achievement that
	/// the static constructor did not add.
	/// </summary>
	private static Dictionary<Achievement, AchievementData> achievementData = new Dictionary<Achievement, AchievementData>();
	/// <summary>
	/// Built from achievementData after it is complete. Dictionary.Add throws on a repeated key, so
	/// every GUID in the table must be distinct.
	/// </summary>
	private static Dictionary<Guid, Achievement> achievementMap = new Dictionary<Guid, Achievement>();
	/// <summary>
	/// Used by TryGet(string), which is how AchievementManager.LoadAchievements matches platform
	/// achievements to enum values.
	/// </summary>
	private static Dictionary<string, Achievement> achievementSocialMap = new Dictionary<string, Achievement>();

	/// <summary>
	/// Both arrays list the same eight challenges in the same order, so one index gives the
	/// one-player and two-player variant; CHALLENGE_ALL is in neither.
	/// </summary>
	public static readonly Achievement[] challengeAchievements1P = {Achievement.CHALLENGE_WINDOWS, Achievement.CHALLENGE_BOMBS, Achievement.CHALLENGE_PURE, Achievement.CHALLENGE_LEGS, Achievement.CHALLENGE_COLLAPSE, Achievement.CHALLENGE_INVISIBLE, Achievement.CHALLENGE_FAST, Achievement.CHALLENGE_OBSTACLES};
	public static readonly Achievement[] challengeAchievements2P = {Achievement.CHALLENGE_WINDOWS_2P, Achievement.CHALLENGE_BOMBS_2P, Achievement.CHALLENGE_PURE_2P, Achievement.CHALLENGE_LEGS_2P, Achievement.CHALLENGE_COLLAPSE_2P, Achievement.CHALLENGE_INVISIBLE_2P, Achievement.CHALLENGE_FAST_2P, Achievement.CHALLENGE_OBSTACLES_2P};

	/// <summary>
	/// The order of steps matters: register entries, assign social IDs, then build the reverse
	/// maps. The final loop reads socialID, so it has to run last.
	/// </summary>
	static AchievementUtil() {
		// Add throws if an achievement is registered twice, which would make the whole class fail
		// to initialise.
		achievementData.Add(Achievement.FIND_MOTHERSHIP, new AchievementData(Achievement.FIND_MOTHERSHIP, "2B84BA00-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.FIND_DARKTOWER, new AchievementData(Achievement.FIND_DARKTOWER, "2B84BA01-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.FIND_VOLCANO, new AchievementData(Achievement.FIND_VOLCANO, "2B84BA02-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.FIND_FORTRESS, new AchievementData(Achievement.FIND_FORTRESS, "2B84BA03-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.FIND_DOMECITY, new AchievementData(Achievement.FIND_DOMECITY, "2B84BA04-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.ENTERHALLWAY, new AchievementData(Achievement.ENTERHALLWAY, "2B84BA05-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.WALKER, new AchievementData(Achievement.WALKER, "2B84BA06-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.JUMPBUILDING, new AchievementData(Achievement.JUMPBUILDING, "2B84BA07-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.OBSTACLES, new AchievementData(Achievement.OBSTACLES, "2B84BA08-667D-11E2-BCFD-0800200C9A66"));
		// The third argument true marks the achievement as secret.
		achievementData.Add(Achievement.RUN_HALFMARATHON, new AchievementData(Achievement.RUN_HALFMARATHON, "2B84BA0A-667D-11E2-BCFD-0800200C9A66", true));
		achievementData.Add(Achievement.RUN_MARATHON, new AchievementData(Achievement.RUN_MARATHON, "2B84BA0B-667D-11E2-BCFD-0800200C9A66", true));
		achievementData.Add(Achievement.RUN_HALFMARATHON_2P, new AchievementData(Achievement.RUN_HALFMARATHON_2P, "32B4AC80-A224-11E2-9E96-0800200C9A66", true));
		achievementData.Add(Achievement.RUN_MARATHON_2P, new AchievementData(Achievement.RUN_MARATHON_2P, "32B4AC81-A224-11E2-9E96-0800200C9A66", true));
		achievementData.Add(Achievement.CHALLENGE_WINDOWS, new AchievementData(Achievement.CHALLENGE_WINDOWS, "2B84BA0C-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_WINDOWS_2P, new AchievementData(Achievement.CHALLENGE_WINDOWS_2P, "2B84BA0D-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_BOMBS, new AchievementData(Achievement.CHALLENGE_BOMBS, "2B84BA0E-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_BOMBS_2P, new AchievementData(Achievement.CHALLENGE_BOMBS_2P, "2B84BA0F-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_PURE, new AchievementData(Achievement.CHALLENGE_PURE, "2B84BA10-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_PURE_2P, new AchievementData(Achievement.CHALLENGE_PURE_2P, "2B84BA11-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_LEGS, new AchievementData(Achievement.CHALLENGE_LEGS, "2B84E110-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_LEGS_2P, new AchievementData(Achievement.CHALLENGE_LEGS_2P, "2B84E111-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_COLLAPSE, new AchievementData(Achievement.CHALLENGE_COLLAPSE, "2B84E112-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_COLLAPSE_2P, new AchievementData(Achievement.CHALLENGE_COLLAPSE_2P, "2B84E113-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_INVISIBLE, new AchievementData(Achievement.CHALLENGE_INVISIBLE, "2B84E114-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_INVISIBLE_2P, new AchievementData(Achievement.CHALLENGE_INVISIBLE_2P, "2B84E115-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_FAST, new AchievementData(Achievement.CHALLENGE_FAST, "2B84E116-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_FAST_2P, new AchievementData(Achievement.CHALLENGE_FAST_2P, "2B84E117-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_OBSTACLES, new AchievementData(Achievement.CHALLENGE_OBSTACLES, "2B84E118-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_OBSTACLES_2P, new AchievementData(Achievement.CHALLENGE_OBSTACLES_2P, "2B84E119-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_ALL, new AchievementData(Achievement.CHALLENGE_ALL, "2B84E11A-667D-11E2-BCFD-0800200C9A66"));
		achievementData.Add(Achievement.CHALLENGE_ALL_2P, new AchievementData(Achievement.CHALLENGE_ALL_2P, "2B84E11B-667D-11E2-BCFD-0800200C9A66"));

		// Each social ID here equals the lowercased enum name, for example RUN_HALFMARATHON_2P
		// becomes "run_halfmarathon_2p".
		achievementData[Achievement.FIND_MOTHERSHIP].socialID = "find_mothership";
		achievementData[Achievement.FIND_DARKTOWER].socialID = "find_darktower";
		achievementData[Achievement.FIND_VOLCANO].socialID = "find_volcano";
		achievementData[Achievement.FIND_FORTRESS].socialID = "find_fortress";
		achievementData[Achievement.FIND_DOMECITY].socialID = "find_domecity";
		achievementData[Achievement.ENTERHALLWAY].socialID = "enterhallway";
		achievementData[Achievement.WALKER].socialID = "walker";
		achievementData[Achievement.JUMPBUILDING].socialID = "jumpbuilding";
		achievementData[Achievement.OBSTACLES].socialID = "obstacles";
		achievementData[Achievement.RUN_HALFMARATHON].socialID = "run_halfmarathon";
		achievementData[Achievement.RUN_MARATHON].socialID = "run_marathon";
		achievementData[Achievement.RUN_HALFMARATHON_2P].socialID = "run_halfmarathon_2p";
		achievementData[Achievement.RUN_MARATHON_2P].socialID = "run_marathon_2p";
		achievementData[Achievement.CHALLENGE_WINDOWS].socialID = "challenge_windows";
		achievementData[Achievement.CHALLENGE_WINDOWS_2P].socialID = "challenge_windows_2p";
		achievementData[Achievement.CHALLENGE_BOMBS].socialID = "challenge_bombs";
		achievementData[Achievement.CHALLENGE_BOMBS_2P].socialID = "challenge_bombs_2p";
		achievementData[Achievement.CHALLENGE_PURE].socialID = "challenge_pure";
		achievementData[Achievement.CHALLENGE_PURE_2P].socialID = "challenge_pure_2p";
		achievementData[Achievement.CHALLENGE_LEGS].socialID = "challenge_legs";
		achievementData[Achievement.CHALLENGE_LEGS_2P].socialID = "challenge_legs_2p";
		achievementData[Achievement.CHALLENGE_COLLAPSE].socialID = "challenge_collapse";
		achievementData[Achievement.CHALLENGE_COLLAPSE_2P].socialID = "challenge_collapse_2p";
		achievementData[Achievement.CHALLENGE_INVISIBLE].socialID = "challenge_invisible";
		achievementData[Achievement.CHALLENGE_INVISIBLE_2P].socialID = "challenge_invisible_2p";
		achievementData[Achievement.CHALLENGE_FAST].socialID = "challenge_fast";
		achievementData[Achievement.CHALLENGE_FAST_2P].socialID = "challenge_fast_2p";
		achievementData[Achievement.CHALLENGE_OBSTACLES].socialID = "challenge_obstacles";
		achievementData[Achievement.CHALLENGE_OBSTACLES_2P].socialID = "challenge_obstacles_2p";
		achievementData[Achievement.CHALLENGE_ALL].socialID = "challenge_all";
		achievementData[Achievement.CHALLENGE_ALL_2P].socialID = "challenge_all_2p";

		// An entry with a null or empty socialID would get a GUID mapping but no social mapping;
		// every entry above has one.
		foreach (AchievementData achievementData in achievementData.Values) {
			achievementMap.Add(achievementData.uuid, achievementData.achievement);
			if (!string.IsNullOrEmpty(achievementData.socialID)) {
				achievementSocialMap.Add(achievementData.socialID, achievementData.achievement);
			}
		}
	}

	/// <summary>
	/// This and the other keyed getters throw KeyNotFoundException for an achievement missing from
	/// the table.
	/// </summary>
	public static Guid GetUUID(this Achievement self) {
		return achievementData[self].uuid;
	}

	public static string GetSocialID(this Achievement self) {
		return achievementData[self].socialID;
	}

	/// <summary>
	/// Builds the key from the lowercased enum name, so WALKER looks up "achievement_walker_name";
	/// the description getter below uses the "_desc" suffix the same way.
	/// </summary>
	public static string GetLocalizedName(this Achievement self) {
		return LocalizationManager.GetString("achievement_" + self.ToString().ToLowerInvariant() + "_name");
	}

	public static string GetLocalizedDescription(this Achievement self) {
		return LocalizationManager.GetString("achievement_" + self.ToString().ToLowerInvariant() + "_desc");
	}

	public static Texture2D GetIcon(this Achievement self) {
		return achievementData[self].Icon;
	}

	public static bool IsSecret(this Achievement self) {
		return achievementData[self].secret;
	}

	/// <summary>
	/// Delegates to AchievementManager, so an unlock that is still pending already reports true.
	/// </summary>
	public static bool IsUnlocked(this Achievement self) {
		return AchievementManager.IsAchievementUnlocked(self);
	}

	/// <summary>
	/// While an unlock is only pending, this returns whatever time was last stored, which is
	/// DateTime.MinValue if none was ever set.
	/// </summary>
	public static DateTime GetUnlockedTime(this Achievement self) {
		DateTime unlockTime;
		if (AchievementManager.IsAchievementUnlocked(self, out unlockTime)) {
			return unlockTime;
		}
		return DateTime.MinValue;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown GUID; unlike social IDs there is no Try variant.
	/// </summary>
	public static Achievement Get(Guid uuid) {
		return achievementMap[uuid];
	}

	/// <summary>
	/// On a miss the out value is set to CHALLENGE_ALL only to satisfy the out rule, so callers
	/// must check the return value. A null socialID makes ContainsKey throw ArgumentNullException.
	/// </summary>
	public static bool TryGet(string socialID, out Achievement achievement) {
		if (achievementSocialMap.ContainsKey(socialID)) {
			achievement = achievementSocialMap[socialID];
			return true;
		}
		achievement = Achievement.CHALLENGE_ALL;
		return false;
	}

	/// <summary>
	/// Picks the variant by player count, so (Bombs, true) gives CHALLENGE_BOMBS_2P. Any GameType
	/// not listed returns false with CHALLENGE_ALL as a placeholder.
	/// </summary>
	public static bool TryGet(GameType gameType, bool is2Player, out Achievement achievement) {
		switch (gameType) {
			case GameType.Windows: {
				achievement = is2Player ? Achievement.CHALLENGE_WINDOWS_2P : Achievement.CHALLENGE_WINDOWS;
				break;
			}
			case GameType.Bombs: {
				achievement = is2Player ? Achievement.CHALLENGE_BOMBS_2P : Achievement.CHALLENGE_BOMBS;
				break;
			}
			case GameType.Pure: {
				achievement = is2Player ? Achievement.CHALLENGE_PURE_2P : Achievement.CHALLENGE_PURE;
				break;
			}
			case GameType.Legs: {
				achievement = is2Player ? Achievement.CHALLENGE_LEGS_2P : Achievement.CHALLENGE_LEGS;
				break;
			}
			case GameType.Collapse: {
				achievement = is2Player ? Achievement.CHALLENGE_COLLAPSE_2P : Achievement.CHALLENGE_COLLAPSE;
				break;
			}
			case GameType.Invisible: {
				achievement = is2Player ? Achievement.CHALLENGE_INVISIBLE_2P : Achievement.CHALLENGE_INVISIBLE;
				break;
			}
			case GameType.Fast: {
				achievement = is2Player ? Achievement.CHALLENGE_FAST_2P : Achievement.CHALLENGE_FAST;
				break;
			}
			case GameType.Obstacles: {
				achievement = is2Player ? Achievement.CHALLENGE_OBSTACLES_2P : Achievement.CHALLENGE_OBSTACLES;
				break;
			}
			default: {
				achievement = Achievement.CHALLENGE_ALL;
				return false;
			}
		}
		return true;
	}
}
