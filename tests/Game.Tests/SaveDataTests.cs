/*
 * Checks SaveManager's save file and LeaderboardsManager's best scores, with PERSISTENT_DATA_PATH
 * pointing each test at a fresh temp folder. The assembly attribute turns off parallel test runs,
 * so the process-wide variable and the static managers serve one test at a time. Each test class
 * instance initializes SaveManager and loads from its empty folder before the test body runs.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Saves and PlayerPrefs of the tests in this process go to a temp folder, never the user's own
static class TestDataPath
{
	/// <summary>
	/// Runs once when the test module loads and before any test, so tests that never set the path
	/// still write under a temp folder.
	/// </summary>
	[ModuleInitializer]
	internal static void Set()
	{
		// The "N" format gives 32 hex digits with no hyphens, which keeps the folder name plain.
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
	}
}

// Save data: SaveManager's file, and the best scores LeaderboardsManager keeps in it
public class SaveDataTests
{
	public SaveDataTests()
	{
		// xUnit builds a new instance for each test, so each test gets its own folder and never
		// reads another test's save.
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
		SaveManager.Initialize(System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"), new byte[20], new byte[20]);
		SaveManager.LoadLocal();
	}

	[Fact]
	public void ValuesSurviveShutdownAndLoad()
	{
		LeaderboardsManager.SaveScore score = new LeaderboardsManager.SaveScore();
		score.score = 1234;
		score.scoreDate = new DateTime(2020, 5, 6, 7, 8, 9);
		SaveManager.Set("count", 42);
		SaveManager.Set("key", KeyCode.Joystick2Button3);
		SaveManager.Set("score", score);
		// Shutdown writes the file. The later Set of 7 exists only in memory, and LoadLocal
		// replaces it with the saved 42.
		SaveManager.Shutdown();

		SaveManager.Set("count", 7);
		SaveManager.LoadLocal();

		Assert.Equal(42, SaveManager.Get("count", 0));
		Assert.Equal(KeyCode.Joystick2Button3, SaveManager.Get("key", KeyCode.None));
		LeaderboardsManager.SaveScore loaded = SaveManager.Get<LeaderboardsManager.SaveScore>("score", null);
		// A stored SaveScore comes back with its score readable as value and its date as date.
		Assert.Equal(1234, loaded.value);
		Assert.Equal(score.scoreDate, loaded.date);
		// The written file does not contain the score as plain text.
		Assert.DoesNotContain("1234", File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.dat")));
	}

	[Fact]
	public void MissingKeyOrOtherTypeGivesTheDefault()
	{
		SaveManager.Set("flag", true);

		Assert.Equal(5, SaveManager.Get("missing", 5));
		// "flag" holds a bool, so asking for an int gives the default 3, just as a missing key
		// gives its default 5.
		Assert.Equal(3, SaveManager.Get("flag", 3));
	}

	[Fact]
	public void LoadingRaisesCompletionWithTheResult()
	{
		// Nullable, so the assertions can tell a completion result apart from no callback at all.
		SaveManager.SaveLoadResult? result = null;
		Action<SaveManager.SaveLoadResult> onLoad = r => result = r;
		SaveManager.onLoadComplete += onLoad;
		SaveManager.LoadLocal();
		// With no file yet the result is NoData. After Shutdown writes a file it is Success, and a
		// file of 40 zero bytes gives Failed.
		Assert.Equal(SaveManager.SaveLoadResult.NoData, result);

		SaveManager.Shutdown();
		SaveManager.LoadLocal();
		Assert.Equal(SaveManager.SaveLoadResult.Success, result);

		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "save.dat"), new byte[40]);
		SaveManager.LoadLocal();
		SaveManager.onLoadComplete -= onLoad;
		Assert.Equal(SaveManager.SaveLoadResult.Failed, result);
	}

	[Fact]
	public void BestScoreIsKeptPerModeAndPlayerCount()
	{
		// Bests are kept per mode and player count. Bombs with 1 player keeps 500 over a later
		// 300, and 2 players keep their own 200. Legs has no entry, so its best is null, and 800
		// replaces 500.
		LeaderboardsManager.AddScore(500, GameType.Bombs, 1);
		LeaderboardsManager.AddScore(300, GameType.Bombs, 1);
		LeaderboardsManager.AddScore(200, GameType.Bombs, 2);

		Assert.Equal(500, LeaderboardsManager.GetBestScore(GameType.Bombs, 1).value);
		Assert.Equal(200, LeaderboardsManager.GetBestScore(GameType.Bombs, 2).value);
		Assert.Null(LeaderboardsManager.GetBestScore(GameType.Legs, 1));

		LeaderboardsManager.AddScore(800, GameType.Bombs, 1);
		Assert.Equal(800, LeaderboardsManager.GetBestScore(GameType.Bombs, 1).value);
	}
}
