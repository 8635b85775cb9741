/*
 * Drives the whole game through GameProcess with a script of newline-separated commands: wait N
 * frames, press a key, click a named button, mouse and pad actions, and screen. Each screen
 * command adds one text dump to the list Run returns, in order. Tests read those dumps with Label,
 * which takes a named label's text, and Metres, which takes its number of metres.
 * GameProcess.ToCity is the script prefix for tests that start at the city map. Each test disposes
 * its GameProcess through using.
 */
using System.Collections.Generic;
using Xunit;

// The game from its start to a run and back, as a user drives it (jobs 1 to 6)
public class PlayJobTests
{
	[Fact]
	public void BootShowsSplashTitleThenTheCityMap()
	{
		using GameProcess game = new GameProcess();
		// The three screen commands give screens[0..2]. The first comes after 100 frames, the
		// second after 200, and the third 30 frames after pressing Space.
		List<string> screens = game.Run("wait 100\nscreen\nwait 100\nscreen\npress Space\nwait 30\nscreen\n");

		Assert.Contains("menu: MenuSplash", screens[0]);
		// During the splash, the playing label carries " (menu)".
		Assert.Contains(" (menu)", GameProcess.Label(screens[0], "playing"));
		Assert.Contains("menu: MenuTitle", screens[1]);
		Assert.DoesNotContain("MenuCity", screens[1]);
		Assert.Contains("menu: MenuCity", screens[2]);
		// The city map opens on Origin with a best score of 0m.
		Assert.Equal("Origin", GameProcess.Label(screens[2], "GameTypeName"));
		Assert.Equal("0m", GameProcess.Label(screens[2], "GameTypeScore"));
	}

	[Fact]
	public void CityMapPicksModesAndPlayersAndExits()
	{
		using GameProcess game = new GameProcess();
		// After Bombs is picked, clicking 2P is refused, and this script is expected to produce
		// that error. Clicking 1P then works, as the next command shows.
		game.expectedError = "error: cannot run 'click 2P'";
		List<string> screens = game.Run(GameProcess.ToCity + "click Bombs\nscreen\nclick 2P\nclick 1P\nclick Pure\nscreen\nclick Exit\nscreen\n");

		Assert.Equal("Bombs", GameProcess.Label(screens[0], "GameTypeName"));
		Assert.Equal("2000m", GameProcess.Label(screens[0], "GameTypeGoal"));
		Assert.Equal("0m", GameProcess.Label(screens[0], "GameTypeScore"));
		Assert.Contains("error: cannot run 'click 2P'", game.output);
		Assert.Equal("Pure", GameProcess.Label(screens[1], "GameTypeName"));
		Assert.Equal("3000m", GameProcess.Label(screens[1], "GameTypeGoal"));
		// The screen command after Exit gives no dump, so only two come back.
		Assert.Equal(2, screens.Count);
	}

	[Fact]
	public void ARunInEveryModeWithEveryWayToJump()
	{
		// The pad is switched on first, for the Joystick1Button0 press at the end of the script.
		string script = GameProcess.ToCity + "pad 1 on\n";
		string[] modes = { "Origin", "Windows", "Bombs", "Pure", "Legs", "Collapse", "Invisible", "Fast", "Obstacles" };
		foreach (string mode in modes)
		{
			// Each mode adds two dumps, taken 60 and 200 frames into the run, before Escape pauses
			// and Quit returns to the map. Mode i's dumps are therefore screens[2i] and
			// screens[2i+1].
			script += "click " + mode + "\nclick Play\nwait 60\nscreen\nwait 140\nscreen\npress Escape\nwait 30\nclick Quit\nwait 40\n";
		}
		// After the 18 mode dumps, a last Origin run adds screens[18..21]. These follow Space,
		// LeftControl, mouse button 0 held for one frame, and Joystick1Button0.
		script += "click Origin\nclick Play\nwait 60\npress Space\nscreen\nwait 40\npress LeftControl\nscreen\nwait 40\n" +
			"mouse down 0\nwait 1\nscreen\nmouse up 0\nwait 40\npress Joystick1Button0\nscreen\n";
		using GameProcess game = new GameProcess();
		List<string> screens = game.Run(script);

		for (int i = 0; i < modes.Length; i++)
		{
			Assert.Contains("menu: MenuInGame", screens[2 * i]);
			// In each mode, the score must grow by more than 30 m between the two dumps.
			Assert.True(GameProcess.Metres(screens[2 * i + 1], "Score") > GameProcess.Metres(screens[2 * i], "Score") + 30, modes[i]);
		}
		// The first hallway has obstacles to trip over, except without obstacles (Pure) and in Legs;
		// Fast keeps speeding up
		Assert.Contains("Player1 tumble", screens[1]);
		// screens[7] is Pure's second dump (mode 3) and screens[9] is Legs' second dump (mode 4).
		Assert.DoesNotContain("tumble", screens[7]);
		Assert.DoesNotContain("tumble", screens[9]);
		// screens[15] is Fast's second dump (mode 7), and it must beat Origin's second dump,
		// screens[1], by more than 5 m.
		Assert.True(GameProcess.Metres(screens[15], "Score") > GameProcess.Metres(screens[1], "Score") + 5);
		for (int i = 18; i < 22; i++)
		{
			Assert.Contains("Player1 jump", GameProcess.Label(screens[i], "playing"));
		}
	}

	[Fact]
	public void TwoPlayersJumpWithTheirOwnKeys()
	{
		using GameProcess game = new GameProcess();
		// Clicking 1P brings up the two-player run screen. The death test's dumps also show
		// clicking 1P switching to the two-player best and 2P switching back.
		List<string> screens = game.Run(GameProcess.ToCity + "click 1P\nclick Play\nwait 60\nscreen\npress Space\nscreen\nwait 40\npress Return\nscreen\n");

		Assert.Contains("menu: MenuInGame2P", screens[0]);
		// In two-player runs, the scores sit in labels P1Score and P2Score, with "P1 " before the
		// first and "m P2" ending the second.
		Assert.StartsWith("P1 ", GameProcess.Label(screens[0], "P1Score"));
		Assert.EndsWith("m P2", GameProcess.Label(screens[0], "P2Score"));
		// Space makes only player 1 jump, and Return makes only player 2 jump.
		Assert.Contains("Player1 jump", screens[1]);
		Assert.DoesNotContain("Player2 jump", screens[1]);
		Assert.Contains("Player2 jump", screens[2]);
		Assert.DoesNotContain("Player1 jump", screens[2]);
	}

	[Fact]
	public void DeathShowsTheEpitaphRetryRestartsAndTheBestScoreStays()
	{
		using GameProcess game = new GameProcess();
		// Left alone for 500 frames, the run ends in death. Retry starts a fresh run, which is
		// left to die as well, and GameOverQuit returns to the map.
		List<string> screens = game.Run(GameProcess.ToCity + "click Play\nwait 500\nscreen\nclick Retry\nwait 40\nscreen\nwait 500\n" +
			"click GameOverQuit\nwait 40\nscreen\nclick 1P\nscreen\nclick 2P\nscreen\n");

		Assert.Contains("menu: MenuGameOver", screens[0]);
		int distance = GameProcess.Metres(screens[0], "Score");
		// The epitaph repeats the distance shown in the Score label.
		Assert.Equal("You ran " + distance + "m before realising the game had already started.", GameProcess.Label(screens[0], "Epitaph"));
		Assert.DoesNotContain("MenuGameOver", screens[1]);
		// Under 10 m after 40 frames shows that Retry restarted the run rather than continuing it.
		Assert.True(GameProcess.Metres(screens[1], "Score") < 10);
		Assert.Contains("menu: MenuCity", screens[2]);
		// After the second death, the map still shows the first run's distance as the best.
		Assert.Equal(distance + "m", GameProcess.Label(screens[2], "GameTypeScore"));
		// Two players keep their own best, still 0m, and clicking 2P goes back to the one-player
		// best.
		Assert.Equal("0m", GameProcess.Label(screens[3], "GameTypeScore"));
		Assert.Equal(distance + "m", GameProcess.Label(screens[4], "GameTypeScore"));

		// A further script on the same GameProcess still shows the stored best.
		screens = game.Run(GameProcess.ToCity + "screen\n");
		Assert.Equal(distance + "m", GameProcess.Label(screens[0], "GameTypeScore"));
	}

	[Fact]
	public void PauseStopsTheRunAndQuittingFromItSavesTheScore()
	{
		// screens[0] is taken 30 frames after Escape, and screens[1] is taken 60 frames later with
		// the same score. Resume brings screens[2] with a higher score. Joystick1Button7 pauses
		// for screens[3] and resumes for screens[4]. A final Escape leaves the run paused.
		string script = GameProcess.ToCity + "click Play\nwait 60\npress Escape\nwait 30\nscreen\nwait 60\nscreen\n" +
			"click Resume\nwait 60\nscreen\npress Joystick1Button7\nwait 30\nscreen\npress Joystick1Button7\nwait 60\nscreen\npress Escape\nwait 30\n";
		foreach (string key in new string[] { "Escape", "Pause", "Joystick1Button7" })
		{
			// Resumed with Escape, the run pauses again
			script += "press Escape\nwait 30\npress " + key + "\nwait 30\nscreen\n";
		}
		using GameProcess game = new GameProcess();
		// The loop adds screens[5..7], each paused by Escape, Pause and Joystick1Button7 in turn.
		// Quit then gives screens[8] on the map.
		List<string> screens = game.Run(script + "click Quit\nwait 40\nscreen\n");

		Assert.Contains("menu: MenuGamePause", screens[0]);
		Assert.Equal(GameProcess.Label(screens[0], "Score"), GameProcess.Label(screens[1], "Score"));
		Assert.DoesNotContain("MenuGamePause", screens[2]);
		Assert.True(GameProcess.Metres(screens[2], "Score") > GameProcess.Metres(screens[1], "Score"));
		Assert.Contains("menu: MenuGamePause", screens[3]);
		Assert.DoesNotContain("MenuGamePause", screens[4]);
		for (int i = 5; i < 8; i++)
		{
			Assert.Contains("menu: MenuGamePause", screens[i]);
		}
		Assert.Contains("menu: MenuCity", screens[8]);
		// Quitting from pause stores the score shown in the last pause as the mode's best.
		Assert.Equal(GameProcess.Label(screens[7], "Score"), GameProcess.Label(screens[8], "GameTypeScore"));
	}
}
