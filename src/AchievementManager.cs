/*
 * Keeps runtime unlock state (completed flag, pending flag, unlock time) for every value of the
 * Achievement enum, with all entries created up front by the static constructor. LoadAchievements
 * copies state reported by the social platform, matching each entry by its social ID through
 * AchievementUtil.TryGet. UnlockAchievement marks an entry pending and hands the request to the
 * onPerformUnlockAchievement subscriber. AchievementUnlockComplete then clears pending, records
 * success and raises onAchievementUnlocked. Writes to the shared dictionary happen under a lock on
 * it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementManager {
	
	public delegate void OnAchievementUnlocked(Achievement achievement, bool needsPopupDisplay);

	private class AchievementData {

		public Achievement achievement;
		public bool completed;
		/// <summary>
		/// Set while an unlock request is in flight; it blocks repeat requests and already counts
		/// as unlocked in IsAchievementUnlocked.
		/// </summary>
		public bool pending;
		public DateTime unlockTime;

		public AchievementData() {
		}

		public AchievementData(Achievement achievement) {
			this.achievement = achievement;
		}
	}

	/// <summary>
	/// Entries are changed in place and never added or removed after the static constructor, so
	/// indexing with any declared Achievement value succeeds.
	/// </summary>
	private static Dictionary<Achievement, AchievementData> achievementData = new Dictionary<Achievement, AchievementData>();

	static AchievementManager() {
		Array achievements = Enum.GetValues(typeof(Achievement));
		foreach (object achievement in achievements) {
			achievementData.Add((Achievement)achievement, new AchievementData((Achievement)achievement));
		}
	}

	public static event OnAchievementUnlocked onAchievementUnlocked;
	public static event Action<Achievement> onPerformUnlockAchievement;

	public static void LoadAchievements(IAchievement[] achievements) {
		if (achievements != null) {
			lock (achievementData) {
				foreach (IAchievement achievement in achievements) {
					Achievement achievementType;
					// Platform IDs that map to no Achievement are skipped.
					if (AchievementUtil.TryGet(achievement.id, out achievementType)) {
						AchievementData achievementData = AchievementManager.achievementData[achievementType];
						achievementData.completed = achievement.completed;
						achievementData.unlockTime = achievement.lastReportedDate;
					}
				}
			}
		}
	}

	public static void UnlockAchievement(Achievement achievement) {

		bool performUnlock = false;
		lock (achievementData) {
			AchievementData achievementData = AchievementManager.achievementData[achievement];
			// A completed or in-flight achievement is ignored, so a second call before completion
			// does not raise the event again.
			if (!achievementData.completed && !achievementData.pending) {
				achievementData.pending = true;
				performUnlock = true;
			}
		}

		if (!performUnlock) {
			return;
		}

		if (onPerformUnlockAchievement != null) {
			onPerformUnlockAchievement(achievement);
		}
		else {
			lock (achievementData) {
				var achievementData = AchievementManager.achievementData[achievement];
				achievementData.pending = false;
			}
		}
	}

	public static bool IsAchievementUnlocked(Achievement achievement) {
		DateTime unlockTime;
		return IsAchievementUnlocked(achievement, out unlockTime);
	}

	/// <summary>
	/// Returns true as soon as UnlockAchievement starts, because pending counts as unlocked;
	/// unlockTime gets the stored value even when the result is false.
	/// </summary>
	public static bool IsAchievementUnlocked(Achievement achievement, out DateTime unlockTime) {
		AchievementData achievementData = AchievementManager.achievementData[achievement];
		unlockTime = achievementData.unlockTime;
		if (achievementData.completed) {
			return true;
		}
		if (achievementData.pending) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// On failure only pending is cleared, leaving completed and unlockTime as they were so the
	/// unlock can be requested again.
	/// </summary>
	public static void AchievementUnlockComplete(Achievement achievement, bool success, DateTime unlockTime, bool needsPopupDisplay) {
		lock (achievementData) {
			AchievementData achievementData = AchievementManager.achievementData[achievement];
			achievementData.pending = false;
			if (success) {
				achievementData.completed = true;
				achievementData.unlockTime = unlockTime;
			}
		}
		if (success && onAchievementUnlocked != null) {
			onAchievementUnlocked(achievement, needsPopupDisplay);
		}
	}
}
