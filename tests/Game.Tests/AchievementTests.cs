using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class AchievementTests : IDisposable
{
	readonly List<Achievement> requested = new List<Achievement>();

	public AchievementTests()
	{
		AchievementManager.onPerformUnlockAchievement += requested.Add;
	}

	public void Dispose()
	{
		AchievementManager.onPerformUnlockAchievement -= requested.Add;
	}

	[Fact]
	public void UnlockIsPendingUntilTheHandlerCompletes()
	{
		List<Achievement> unlocked = new List<Achievement>();
		AchievementManager.OnAchievementUnlocked onUnlocked = (achievement, popup) => unlocked.Add(achievement);
		AchievementManager.onAchievementUnlocked += onUnlocked;

		AchievementManager.UnlockAchievement(Achievement.WALKER);
		AchievementManager.UnlockAchievement(Achievement.WALKER);
		Assert.Equal(new[] { Achievement.WALKER }, requested);
		Assert.True(AchievementManager.IsAchievementUnlocked(Achievement.WALKER));

		DateTime time = new DateTime(2021, 1, 2);
		AchievementManager.AchievementUnlockComplete(Achievement.WALKER, true, time, false);
		AchievementManager.onAchievementUnlocked -= onUnlocked;
		Assert.Equal(new[] { Achievement.WALKER }, unlocked);
		Assert.Equal(time, Achievement.WALKER.GetUnlockedTime());

		AchievementManager.UnlockAchievement(Achievement.WALKER);
		Assert.Single(requested);
	}

	[Fact]
	public void FailedUnlockLeavesItLockedAndCanBeRetried()
	{
		AchievementManager.UnlockAchievement(Achievement.OBSTACLES);
		AchievementManager.AchievementUnlockComplete(Achievement.OBSTACLES, false, DateTime.MinValue, false);

		Assert.False(Achievement.OBSTACLES.IsUnlocked());
		AchievementManager.UnlockAchievement(Achievement.OBSTACLES);
		Assert.Equal(2, requested.Count);
	}

	[Fact]
	public void LoadedAchievementsAreMatchedBySocialId()
	{
		UnityEngine.SocialPlatforms.Impl.Achievement loaded = new UnityEngine.SocialPlatforms.Impl.Achievement();
		loaded.id = "challenge_fast_2p";
		loaded.SetCompleted(true);
		UnityEngine.SocialPlatforms.Impl.Achievement unknown = new UnityEngine.SocialPlatforms.Impl.Achievement();
		unknown.id = "no_such_achievement";
		unknown.SetCompleted(true);

		AchievementManager.LoadAchievements(new IAchievement[] { loaded, unknown });

		Assert.True(Achievement.CHALLENGE_FAST_2P.IsUnlocked());
		Assert.False(Achievement.CHALLENGE_FAST.IsUnlocked());
		Assert.Empty(requested);
	}

	[Fact]
	public void SocialManagerFailsUnlocksUntilSteamHasTheStatsThenUnlocksThroughSteam()
	{
		List<Achievement> unlocked = new List<Achievement>();
		AchievementManager.OnAchievementUnlocked onUnlocked = (achievement, popup) => unlocked.Add(achievement);
		AchievementManager.onAchievementUnlocked += onUnlocked;
		SocialManager social = new GameObject("social").AddComponent<SocialManager>();

		AchievementManager.UnlockAchievement(Achievement.ENTERHALLWAY);
		bool unlockedBeforeStats = Achievement.ENTERHALLWAY.IsUnlocked();
		EngineHost.RunFrame();
		AchievementManager.UnlockAchievement(Achievement.ENTERHALLWAY);
		EngineHost.RunFrame();
		EngineHost.RunFrame();
		AchievementManager.onAchievementUnlocked -= onUnlocked;
		EngineHost.Quit();

		Assert.False(unlockedBeforeStats);
		Assert.Equal(new[] { Achievement.ENTERHALLWAY, Achievement.ENTERHALLWAY }, requested);
		Assert.Equal(new[] { Achievement.ENTERHALLWAY }, unlocked);
		Assert.True(Achievement.ENTERHALLWAY.IsUnlocked());
	}
}
