/*
 * Checks AchievementManager's unlock cycle. UnlockAchievement raises onPerformUnlockAchievement,
 * which the constructor routes into the requested list. The unlock becomes final only when
 * AchievementUnlockComplete reports success, which raises onAchievementUnlocked and stores the
 * unlock time. The manager's state is static and lasts for the whole process, so each test removes
 * the handlers it adds, and the GameManager test relocks everything before and after it runs.
 * Further tests step GameManager frames through EngineHost, load social achievements by social id,
 * and drive SocialManager through Steam's stats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

/// <summary>
/// xUnit creates a new instance for each test, so the constructor and Dispose subscribe and
/// unsubscribe once per test.
/// </summary>
public class AchievementTests : IDisposable
{
	/// <summary>
	/// Every achievement passed to onPerformUnlockAchievement during the current test, in call
	/// order.
	/// </summary>
	readonly List<Achievement> requested = new List<Achievement>();

	public AchievementTests()
	{
		// The method group becomes a delegate for this instance's list; removing it in Dispose
		// works because delegates with the same method and target compare equal.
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
		// The second call comes while WALKER is still pending, so nothing more is requested.
		AchievementManager.UnlockAchievement(Achievement.WALKER);
		Assert.Equal(new[] { Achievement.WALKER }, requested);
		// A pending achievement already counts as unlocked here.
		Assert.True(AchievementManager.IsAchievementUnlocked(Achievement.WALKER));

		DateTime time = new DateTime(2021, 1, 2);
		AchievementManager.AchievementUnlockComplete(Achievement.WALKER, true, time, false);
		AchievementManager.onAchievementUnlocked -= onUnlocked;
		Assert.Equal(new[] { Achievement.WALKER }, unlocked);
		Assert.Equal(time, Achievement.WALKER.GetUnlockedTime());

		// Once WALKER is completed, another unlock requests nothing: requested still holds one
		// entry.
		AchievementManager.UnlockAchievement(Achievement.WALKER);
		Assert.Single(requested);
	}

	[Fact]
	public void FailedUnlockLeavesItLockedAndCanBeRetried()
	{
		AchievementManager.UnlockAchievement(Achievement.OBSTACLES);
		// A failed completion clears the pending state, so the retry below is requested again, for
		// two entries in all.
		AchievementManager.AchievementUnlockComplete(Achievement.OBSTACLES, false, DateTime.MinValue, false);

		Assert.False(Achievement.OBSTACLES.IsUnlocked());
		AchievementManager.UnlockAchievement(Achievement.OBSTACLES);
		Assert.Equal(2, requested.Count);
	}

	// Locks every achievement again, none pending: the manager keeps their state for the whole process
	static void LockAll()
	{
		List<IAchievement> locked = new List<IAchievement>();
		foreach (Achievement achievement in Enum.GetValues(typeof(Achievement)))
		{
			AchievementManager.AchievementUnlockComplete(achievement, false, DateTime.MinValue, false);
			// New Impl achievements are not completed, so loading them under each social id
			// reports every achievement as locked.
			locked.Add(new UnityEngine.SocialPlatforms.Impl.Achievement { id = achievement.GetSocialID() });
		}
		AchievementManager.LoadAchievements(locked.ToArray());
	}

	// One frame of a run in the mode, the players having come this far together; returns what GameManager requested in it
	List<Achievement> Frame(GameType mode, int players, int metres)
	{
		// GameManager reads these static fields during the frame; Frame moves player 1 ten units
		// per metre.
		GameGlobal.gameType = mode;
		GameGlobal.playersCount = players;
		GameGlobal.player1.SetPosition(new Vector3(metres * 10, 0, 0));
		// Cleared before the frame so the result holds only this frame's requests. The same list
		// object is returned, so callers must check it before the next Frame.
		requested.Clear();
		EngineHost.RunFrame();
		return requested;
	}

	[Fact]
	public void GoalsAndMarathonsRequestTheirAchievementsAsTheRunGoesOn()
	{
		// GameManager in a run (enabled, as OnEnter does), its players standing still where Frame puts them
		GameObject game = new GameObject("game");
		// The objects are inactive while the fields are set, so no component's setup runs before
		// girder, bar and players are assigned. assets stays inactive, so the scrollers never run.
		game.SetActive(false);
		GameManager manager = game.AddComponent<GameManager>();
		GameObject assets = new GameObject("assets");
		assets.SetActive(false);
		manager.girder = assets.AddComponent<GameParallaxScroller>();
		manager.bar = assets.AddComponent<GameParallaxScroller>();
		manager.player1 = GameGlobal.player1 = new GameObject("player 1").AddComponent<GamePlayer>();
		manager.player2 = GameGlobal.player2 = new GameObject("player 2").AddComponent<GamePlayer>();
		manager.player1.enabled = false;
		manager.player2.enabled = false;
		game.SetActive(true);
		manager.enabled = true;
		// Relocks everything first, so achievements unlocked by other tests in this process don't
		// suppress the requests checked here.
		LockAll();
		try
		{
			// 2P, then 1P: each mode's goal requests its challenge, and the last one CHALLENGE_ALL too
			for (int players = 2; players > 0; players--)
			{
				string suffix = players == 2 ? "_2P" : "";
				// Relies on Windows through Obstacles being consecutive GameType values with
				// Obstacles last; for Windows with two players the name is CHALLENGE_WINDOWS_2P,
				// and Enum.Parse throws if no such value exists.
				for (GameType mode = GameType.Windows; mode <= GameType.Obstacles; mode++)
				{
					Achievement challenge = Enum.Parse<Achievement>("CHALLENGE_" + mode.ToString().ToUpperInvariant() + suffix);
					Assert.Empty(Frame(mode, players, mode.GetGoal() - 1));
					// By Obstacles, every other challenge for this player count was requested
					// earlier in the loop, so its goal brings CHALLENGE_ALL as well.
					Assert.Equal(mode < GameType.Obstacles ? new[] { challenge } : new[] { challenge, Enum.Parse<Achievement>("CHALLENGE_ALL" + suffix) },
						Frame(mode, players, mode.GetGoal()));
				}

				// Origin has no goal: with CHALLENGE_ALL refused, a run there doesn't ask for it again
				AchievementManager.AchievementUnlockComplete(Enum.Parse<Achievement>("CHALLENGE_ALL" + suffix), false, DateTime.MinValue, false);
				// Each distance is checked one metre below its threshold and at it; at 42194 the
				// already pending RUN_HALFMARATHON is not requested again.
				Assert.Empty(Frame(GameType.Origin, players, 21096));
				Assert.Equal(new[] { Enum.Parse<Achievement>("RUN_HALFMARATHON" + suffix) }, Frame(GameType.Origin, players, 21097));
				Assert.Empty(Frame(GameType.Origin, players, 42194));
				Assert.Equal(new[] { Enum.Parse<Achievement>("RUN_MARATHON" + suffix) }, Frame(GameType.Origin, players, 42195));
			}
		}
		finally
		{
			// Runs even when an assertion fails, so later tests start with every achievement
			// locked.
			LockAll();
			EngineHost.Quit();
		}
	}

	[Fact]
	public void LoadedAchievementsAreMatchedBySocialId()
	{
		UnityEngine.SocialPlatforms.Impl.Achievement loaded = new UnityEngine.SocialPlatforms.Impl.Achievement();
		// Only CHALLENGE_FAST_2P has this social id; the id that matches nothing is skipped
		// without an error, and loading requests no unlock.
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
		// Switched off and on again, it still handles each Steam callback once
		social.enabled = false;
		// If re-enabling registered the Steam callbacks a second time, unlocked would receive
		// ENTERHALLWAY twice.
		social.enabled = true;

		AchievementManager.UnlockAchievement(Achievement.ENTERHALLWAY);
		// Read before any frame, while Steam has no stats yet.
		bool unlockedBeforeStats = Achievement.ENTERHALLWAY.IsUnlocked();
		EngineHost.RunFrame();
		// Requested again, which shows the first unlock failed and did not stay pending.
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
