/*
 * Each test runs the example program in its own process through GameProcess and feeds it a script
 * of waits, presses, clicks, slides, touches and screen commands. It then reads the labels printed
 * on each screen. Settings, bindings and scores stay in the instance's save folder, so a second
 * Run on the same GameProcess acts as a restart. Covered areas: audio and graphics options, input
 * rebinding, local and Steam leaderboards, achievements, About, music and sounds, window size,
 * controller vibration, touch and language fallback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Options, scores, achievements, about, sound, window, controllers, touch and language (jobs 7 to 15)
public class MenuJobTests
{
	/// <summary>
	/// Each menu step waits for its transition to end before the next click.
	/// </summary>
	const string ToAudio = GameProcess.ToCity + "click Options\nwait 30\nclick Audio\nwait 5\n";
	const string ToGraphics = GameProcess.ToCity + "click Options\nwait 30\nclick Graphics\nwait 5\n";
	const string ToInput = GameProcess.ToCity + "click Options\nwait 30\nclick Input\nwait 5\n";
	/// <summary>
	/// The first Escape leaves the options submenu, the second leaves Options for the city.
	/// </summary>
	const string BackToCity = "press Escape\nwait 5\npress Escape\nwait 30\n";
	// A date and time as the game writes it in English ("M/d/yy h:mm tt")
	const string Date = @"\d+/\d+/\d+ \d+:\d+ [AP]M";

	[Fact]
	public void AudioOptionsCycleTheMusicAndSetVolumesThatStay()
	{
		using GameProcess game = new GameProcess();
		List<string> screens = game.Run(ToAudio + "screen\nclick Music\nwait 60\nscreen\nclick Music\nclick Music\nwait 60\nscreen\n" +
			"slide SoundVolume 0.5\nwait 1\nscreen\nslide MusicVolume 0\nslide SoundVolume 0\nwait 60\nscreen\n");

		// Each Music click moves to the next track, starting from Run, and "(menu)" marks the
		// version played in menus.
		Assert.Equal("Now playing: Run", GameProcess.Label(screens[0], "NowPlaying"));
		Assert.Equal("Run (menu)", GameProcess.Label(screens[0], "playing"));
		Assert.Equal("Now playing: Daring Escape", GameProcess.Label(screens[1], "NowPlaying"));
		Assert.Equal("Daring Escape (menu)", GameProcess.Label(screens[1], "playing"));
		Assert.Equal("Now playing: Mach Runner", GameProcess.Label(screens[2], "NowPlaying"));
		Assert.Equal("Mach Runner (menu)", GameProcess.Label(screens[2], "playing"));
		// Moving the sound slider plays a sample sound whose name contains window1.
		Assert.Contains("window1", GameProcess.Label(screens[3], "playing"));
		// With both volumes at zero, nothing plays.
		Assert.Null(GameProcess.Label(screens[4], "playing"));

		// After a restart: no music, no sounds, until the music is turned up again during a run
		screens = game.Run(GameProcess.ToCity + "click Play\nwait 60\npress Space\nscreen\npress Escape\nwait 30\nclick PauseOptions\nwait 30\n" +
			"click Audio\nwait 5\nslide MusicVolume 1\nclick Music\nwait 60\nscreen\nclick Music\nwait 5\n");
		// The zero volumes were stored, so the run after the restart starts silent.
		Assert.Contains("menu: MenuInGame", screens[0]);
		Assert.Null(GameProcess.Label(screens[0], "playing"));
		Assert.Equal("Now playing: Run", GameProcess.Label(screens[1], "NowPlaying"));
		// Turned up during a run, the music plays the in-run version, without "(menu)".
		Assert.Equal("Run", GameProcess.Label(screens[1], "playing"));

		// The chosen track plays from the start
		screens = game.Run("wait 100\nscreen\n");
		// The last Music click chose Daring Escape, and that choice is kept across the restart.
		Assert.Equal("Daring Escape (menu)", GameProcess.Label(screens[0], "playing"));
	}

	[Fact]
	public void GraphicsOptionsCycleAntiAliasingSwitchModeAndStay()
	{
		using GameProcess game = new GameProcess();
		List<string> screens = game.Run(ToGraphics + "screen\nclick AntiAliasing\nwait 1\nscreen\nclick AntiAliasing\nwait 1\nscreen\n" +
			"click AntiAliasing\nwait 1\nscreen\nclick AntiAliasing\nwait 1\nscreen\nclick AntiAliasing\nclick GraphicsMode\nclick Fullscreen\nwait 1\nscreen\n");

		// Anti-aliasing cycles off (empty), 2x, 4x, 8x, then off again. The final click wraps to
		// 2x, together with the switch from 2D to 3D and fullscreen off.
		Assert.Equal("", GameProcess.Label(screens[0], "AntiAliasingLevel"));
		Assert.Equal("2D", GameProcess.Label(screens[0], "GraphicsModeLabel"));
		Assert.Equal("2x", GameProcess.Label(screens[1], "AntiAliasingLevel"));
		Assert.Equal("4x", GameProcess.Label(screens[2], "AntiAliasingLevel"));
		Assert.Equal("8x", GameProcess.Label(screens[3], "AntiAliasingLevel"));
		Assert.Equal("", GameProcess.Label(screens[4], "AntiAliasingLevel"));
		Assert.Equal("3D", GameProcess.Label(screens[5], "GraphicsModeLabel"));
		// The fullscreen choice is written as 0 to PlayerPrefs.txt in the save folder.
		Assert.Contains("pref_fullscreen=0", File.ReadAllText(Path.Combine(game.dataPath, "PlayerPrefs.txt")));

		screens = game.Run(ToGraphics + "screen\n");
		Assert.Equal("2x", GameProcess.Label(screens[0], "AntiAliasingLevel"));
		Assert.Equal("3D", GameProcess.Label(screens[0], "GraphicsModeLabel"));
	}

	[Fact]
	public void InputOptionsRebindEachPlayersKeysAndTheNewKeyJumps()
	{
		using GameProcess game = new GameProcess();
		List<string> screens = game.Run(ToInput + "click SelectPlayer1\nwait 1\nscreen\npress K\nwait 1\nscreen\n" +
			"click SelectPlayer2\nwait 1\npress K\nwait 1\nscreen\nclick SelectPlayer1\nwait 1\nmouse down 1\nwait 1\nmouse up 1\nwait 1\nscreen\n" +
			"click SelectPlayer2\nwait 1\npress Joystick2Button3\nwait 1\nclick SelectPlayer1\nwait 1\npress Escape\nwait 1\nscreen\n" +
			"click Reset\nwait 1\nscreen\nclick SelectPlayer1\nwait 1\npress L\nwait 1\n" + BackToCity + "click Play\nwait 60\npress L\nscreen\n");

		// Selecting a player prompts for a key; the prompt closes once a key is pressed.
		Assert.Equal("Press a key for Player 1 jump", GameProcess.Label(screens[0], "SelectLabel"));
		Assert.Equal("K", GameProcess.Label(screens[1], "P1Keyboard"));
		Assert.Null(GameProcess.Label(screens[1], "SelectLabel"));
		Assert.Equal("K", GameProcess.Label(screens[2], "P2Keyboard"));
		// K, bound to player 2, is taken from player 1, who now shows None.
		Assert.Equal("None", GameProcess.Label(screens[2], "P1Keyboard"));
		Assert.Equal("M1", GameProcess.Label(screens[3], "P1Mouse"));
		// The same holds for mouse buttons: M1 goes to player 1 and leaves player 2.
		Assert.Equal("None", GameProcess.Label(screens[3], "P2Mouse"));
		Assert.Equal("Joy2 B3", GameProcess.Label(screens[4], "P2Controller"));
		// Escape while waiting for player 1's key cancels the rebinding, keeps player 1's
		// controller button, and stays in the input menu.
		Assert.Equal("Joy1 B0", GameProcess.Label(screens[4], "P1Controller"));
		Assert.Contains("menu: MenuInputOptions", screens[4]);
		Assert.Null(GameProcess.Label(screens[4], "SelectLabel"));
		// Reset restores these bindings.
		string[] defaults = { "P1Keyboard: Space", "P2Keyboard: Return", "P1Mouse: M0", "P2Mouse: M1", "P1Controller: Joy1 B0", "P2Controller: Joy2 B0" };
		foreach (string line in defaults)
		{
			Assert.Contains(line, screens[5]);
		}
		// L, bound after the reset, makes player 1 jump during the run.
		Assert.Contains("Player1 jump", GameProcess.Label(screens[6], "playing"));

		screens = game.Run(ToInput + "screen\n");
		// The binding is kept after a restart.
		Assert.Equal("L", GameProcess.Label(screens[0], "P1Keyboard"));
	}

	[Fact]
	public void LeaderboardsListLocalRunsAndTheUsersBestOnSteam()
	{
		// Windows runs: 104m without a jump; onto the second roof, and further, with one
		const string ToGlobal = "click GameOverLeaderboards\nwait 30\nclick Global\nwait 10\nscreen\npress Escape\nwait 30\n";
		using GameProcess game = new GameProcess();
		List<string> screens = game.Run(GameProcess.ToCity + "click Leaderboards\nwait 5\nscreen\nclick Friends\nwait 10\nscreen\n" +
			"click Global\nwait 10\nscreen\npress Escape\nwait 30\nclick Windows\nclick Play\nwait 500\n" + ToGlobal +
			"click Retry\nwait 278\ndown Space\nwait 20\nup Space\nwait 1000\n" + ToGlobal +
			"click Retry\nwait 500\nclick GameOverLeaderboards\nwait 30\nscreen\nclick Global\nwait 10\nscreen\nclick Friends\nwait 10\nscreen\n");

		Assert.Contains("menu: MenuLeaderboards", screens[0]);
		Assert.Equal("Local scores Origin", GameProcess.Label(screens[0], "Title"));
		// Before any run, Origin's local list is empty, and the global list shows neither a
		// Loading line nor entries.
		Assert.Null(GameProcess.Label(screens[0], "Rank"));
		Assert.Equal("Friends' scores Origin", GameProcess.Label(screens[1], "Title"));
		Assert.Equal("All-time scores Origin", GameProcess.Label(screens[2], "Title"));
		Assert.Null(GameProcess.Label(screens[2], "Loading"));
		Assert.Null(GameProcess.Label(screens[2], "Rank"));

		Assert.Equal("All-time scores Windows", GameProcess.Label(screens[3], "Title"));
		Assert.Equal("1.", GameProcess.Label(screens[3], "Rank"));
		// The global entry carries the USER value that GameProcess sets.
		Assert.Equal("Tester", GameProcess.Label(screens[3], "UserName"));
		Assert.Equal(104, GameProcess.Metres(screens[3], "Distance"));
		int best = GameProcess.Metres(screens[4], "Distance");
		// The second run jumps onto the second roof and goes past 104m.
		Assert.True(best > 104);

		Assert.Equal("Local scores Windows", GameProcess.Label(screens[5], "Title"));
		string[] lines = screens[5].Split('\n');
		// The local list holds all three runs, best first, and each shows its date in place of a
		// user name.
		Assert.Equal(new[] { "Distance: " + best + "m", "Distance: 104m", "Distance: 104m" }, System.Array.FindAll(lines, line => line.StartsWith("Distance: ")));
		Assert.Equal(3, System.Array.FindAll(lines, line => Regex.IsMatch(line, "^UserName: " + Date + "$")).Length);
		foreach (string screen in new[] { screens[6], screens[7] })
		{
			Assert.Equal("1.", GameProcess.Label(screen, "Rank"));
			Assert.Equal("Tester", GameProcess.Label(screen, "UserName"));
			// Global and friends' lists show only the user's best, which the third run at 104m
			// didn't replace.
			Assert.Equal(best, GameProcess.Metres(screen, "Distance"));
		}
		Assert.Equal("Friends' scores Windows", GameProcess.Label(screens[7], "Title"));
	}

	[Fact]
	public void LeaderboardsThatSteamLacksFailAndTheOthersStillLoad()
	{
		// Steam has Origin's leaderboard and not Windows': a Windows run, then an Origin run
		using GameProcess game = new GameProcess { steamLeaderboards = "origin" };
		// With only "origin" on Steam, the Windows board fails and the Origin board still loads.
		List<string> screens = game.Run(GameProcess.ToCity + "click Windows\nclick Play\nwait 500\nclick GameOverLeaderboards\nwait 30\nclick Global\nwait 10\nscreen\n" +
			"press Escape\nwait 30\nclick GameOverQuit\nwait 60\nclick Origin\nclick Play\nwait 60\npress Space\nwait 440\nclick GameOverLeaderboards\nwait 30\nclick Global\nwait 10\nscreen\n");

		Assert.Equal("All-time scores Windows", GameProcess.Label(screens[0], "Title"));
		Assert.Null(GameProcess.Label(screens[0], "Loading"));
		// The failed board drops its Loading line and shows no entries.
		Assert.Null(GameProcess.Label(screens[0], "Rank"));
		Assert.Equal("All-time scores Origin", GameProcess.Label(screens[1], "Title"));
		Assert.Null(GameProcess.Label(screens[1], "Loading"));
		Assert.Equal("1.", GameProcess.Label(screens[1], "Rank"));
		// The Origin run's score and its distance show the same metres.
		Assert.Equal(GameProcess.Metres(screens[1], "Score"), GameProcess.Metres(screens[1], "Distance"));
	}

	[Fact]
	public void AchievementsScreenShowsARunIntoAHallwayUnlocked()
	{
		// Windows puts a hallway after the second roof. Two players hop off that roof at two times; the
		// roof's obstacles and the hallway's height are random, so half the runs miss it and a few may be needed
		string[] lines = null;
		string status = null;
		// Stops at the first run that shows the achievement unlocked, or after 16 runs.
		for (int run = 0; run < 16 && (status == null || !status.StartsWith("Status: Unlocked")); run++)
		{
			using GameProcess game = new GameProcess();
			lines = game.Run(GameProcess.ToCity + "click Windows\nclick 1P\nclick Play\nwait 318\ndown Space\ndown Return\nwait 20\nup Space\nup Return\n" +
				"wait 176\ndown Return\nwait 4\nup Return\nwait 8\ndown Space\nwait 4\nup Space\nwait 1000\nclick GameOverAchievements\nwait 30\nscreen\n")[0].Split('\n');
			// The status line comes two lines after the achievement's name.
			status = lines[System.Array.IndexOf(lines, "Name: Come On In") + 2];
		}

		Assert.Contains("menu: MenuAchievements", lines);
		Assert.Matches("^Status: Unlocked " + Date + "$", status);
		// Every other achievement reads as locked, and four of them hide their names as Secret.
		Assert.Equal(30, System.Array.FindAll(lines, line => line == "Status: Locked").Length);
		Assert.Equal(4, System.Array.FindAll(lines, line => line == "Name: Secret").Length);
		Assert.Contains("Name: Windows", lines);
		Assert.Contains("Description: Run 1000m in Windows.", lines);
	}

	[Fact]
	public void AboutShowsItsStringsAndDropsTheMissingOne()
	{
		using GameProcess game = new GameProcess();
		List<string> screens = game.Run(GameProcess.ToCity + "click About\nwait 5\nscreen\n");

		Assert.Contains("menu: MenuAbout", screens[0]);
		// Keys with '@' are shown as labels, each with its string.
		Assert.Equal("About", GameProcess.Label(screens[0], "@about_title"));
		Assert.NotNull(GameProcess.Label(screens[0], "@about_credits"));
		// A key with no string gets no line on the screen.
		Assert.DoesNotContain("@about_special_thanks", screens[0]);
	}

	[Fact]
	public void MusicFollowsTheMenusAndTheRunPlaysItsSounds()
	{
		using GameProcess game = new GameProcess();
		List<string> screens = game.Run("wait 100\nscreen\n" + GameProcess.ToCity + "click Play\nwait 60\nscreen\n" +
			"wait 5\nscreen\nwait 5\nscreen\nwait 5\nscreen\nwait 5\nscreen\nwait 120\nscreen\npress Escape\nwait 30\nclick Quit\nwait 60\nscreen\n");

		Assert.Contains("Run (menu)", GameProcess.Label(screens[0], "playing"));
		Assert.StartsWith("Run", GameProcess.Label(screens[1], "playing"));
		Assert.DoesNotContain("(menu)", GameProcess.Label(screens[1], "playing"));
		// A step sound plays on at least one of the four screens taken five frames apart.
		Assert.Contains(screens.GetRange(2, 4), screen => GameProcess.Label(screen, "playing").Contains("Player1 step"));
		Assert.Contains("obstacle hit", GameProcess.Label(screens[6], "playing"));
		// Falling over an obstacle plays both the hit and the player's tumble.
		Assert.Contains("Player1 tumble", GameProcess.Label(screens[6], "playing"));
		Assert.Contains("menu: MenuCity", screens[7]);
		// After Quit, the city menu goes back to the menu version of the track.
		Assert.Equal("Run (menu)", GameProcess.Label(screens[7], "playing"));
	}

	[Fact]
	public void WindowedSizeIsRememberedAndFullscreenUsesTheDisplay()
	{
		using GameProcess game = new GameProcess();
		List<string> screens = game.Run(ToGraphics + "screen\nclick Fullscreen\nwait 2\nscreen\nresize 1000 600\nwait 2\nscreen\nresize 2000 500\nwait 2\nscreen\n");
		screens.AddRange(game.Run(ToGraphics + "screen\nclick Fullscreen\nwait 2\nscreen\nclick Fullscreen\nwait 2\nscreen\n"));

		// Sizes seen: fullscreen display size, then the windowed default, then the 1000x600
		// resize. The 2000x500 resize leaves 1000x600 in place. After the restart, windowed mode
		// keeps 1000x600, fullscreen uses 1920x1080 again, and windowed returns to 1000x600.
		string[] sizes = { "1920x1080", "1280x720", "1000x600", "1000x600", "1000x600", "1920x1080", "1000x600" };
		Assert.Equal(sizes, screens.ConvertAll(screen => GameProcess.Label(screen, "window")));
	}

	[Fact]
	public void ControllerFollowsItsJumpButtonAndVibratesWhenAllowed()
	{
		using GameProcess game = new GameProcess();
		// Pad 2 is connected, and player 1's jump is bound to a joystick-2 button.
		List<string> screens = game.Run("pad 2 on\n" + ToInput + "click SelectPlayer1\nwait 1\npress Joystick2Button5\nwait 1\n" +
			"click Vibration\nwait 1\nscreen\nclick Vibration\nwait 1\nscreen\nwait 10\nscreen\nclick Vibration\nwait 1\nscreen\n" +
			BackToCity + "click Play\nwait 60\npress Joystick2Button5\nscreen\n");

		// The first Vibration click turns vibration off, so nothing rumbles.
		Assert.Null(GameProcess.Label(screens[0], "vibration"));
		// Turned on, it rumbles the connected pad 2 at full strength; ten frames later the rumble
		// has stopped.
		Assert.Equal("P2 1.0", GameProcess.Label(screens[1], "vibration"));
		Assert.Null(GameProcess.Label(screens[2], "vibration"));
		Assert.Null(GameProcess.Label(screens[3], "vibration"));
		// The joystick-2 button now bound to player 1 makes player 1 jump in the run.
		Assert.Contains("Player1 jump", GameProcess.Label(screens[4], "playing"));

		// Vibration stays off after a restart: turning it on again vibrates
		screens = game.Run("pad 2 on\n" + ToInput + "click Vibration\nwait 1\nscreen\n");
		Assert.Equal("P2 1.0", GameProcess.Label(screens[0], "vibration"));
	}

	[Fact]
	public void TouchesJumpByScreenHalfOutsideThePauseButton()
	{
		using GameProcess game = new GameProcess();
		List<string> screens = game.Run(GameProcess.ToCity + "click 1P\nclick Play\nwait 60\n" +
			"touch down 1 200 300\nwait 1\nscreen\ntouch up 1\nwait 30\ntouch down 2 1400 300\nwait 1\nscreen\ntouch up 2\nwait 30\n" +
			"touch down 3 1860 1020\nwait 1\nscreen\ntouch up 3\n");

		// A touch on the left half jumps player 1, and one on the right half jumps player 2.
		Assert.Contains("Player1 jump", screens[0]);
		Assert.DoesNotContain("Player2 jump", screens[0]);
		Assert.Contains("Player2 jump", screens[1]);
		Assert.DoesNotContain("Player1 jump", screens[1]);
		// A touch at the bottom-right corner, on the pause button, makes no one jump.
		Assert.DoesNotContain(" jump", screens[2]);
	}

	[Fact]
	public void LanguagesWithoutStringsFallBackToTheDefaultOnes()
	{
		using GameProcess game = new GameProcess();
		game.language = "ru_RU.UTF-8";
		List<string> screens = game.Run(GameProcess.ToCity + "click Legs\nscreen\nclick Options\nwait 30\nclick Graphics\nwait 5\nscreen\n");
		Assert.Equal("Legs", GameProcess.Label(screens[0], "GameTypeName"));
		// Russian has no strings file, so the default English strings show.
		Assert.Equal("Fullscreen", GameProcess.Label(screens[1], "FullscreenLabel"));

		// A strings file that holds no strings is no language either
		string french = Path.Combine(AppContext.BaseDirectory, "Resources", "Strings", "French");
		// The empty French file is created in the build output and deleted in finally, so other
		// tests never find it.
		Directory.CreateDirectory(french);
		File.WriteAllText(Path.Combine(french, "strings.xml"), "<strings/>");
		try
		{
			game.language = "fr_FR.UTF-8";
			screens = game.Run(GameProcess.ToCity + "click Legs\nscreen\n");
		}
		finally
		{
			Directory.Delete(french, true);
		}
		// The strings file without strings counts as no language, so English is used again.
		Assert.Equal("Legs", GameProcess.Label(screens[0], "GameTypeName"));
	}
}
