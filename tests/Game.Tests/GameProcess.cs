using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// Starts the game as a user does (the example program, in its own process, with its own save folder)
// and reads the screens it prints; its save folder goes when it is disposed
class GameProcess : IDisposable
{
	// From the start to the city map: splash, then title (any key)
	public const string ToCity = "wait 200\npress Return\nwait 30\n";

	/// <summary>
	/// A new folder for each instance, so runs never share saves.
	/// </summary>
	public readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-jobs-" + Guid.NewGuid().ToString("N"));
	public string language;
	// The leaderboards the app has on Steam (comma-separated); any name when null
	public string steamLeaderboards;
	// The one `error:` line the script is meant to print
	public string expectedError;
	public string output;

	// Runs a script to its end (at most two minutes); returns what each `screen` printed
	public List<string> Run(string script)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"));
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		start.Environment["PERSISTENT_DATA_PATH"] = dataPath;
		start.Environment["LANG"] = language ?? "en_US.UTF-8";
		start.Environment["USER"] = "Tester";
		start.Environment["STEAM_LANGUAGE"] = "";
		start.Environment["STEAM_LEADERBOARDS"] = steamLeaderboards;
		using (Process process = Process.Start(start))
		{
			// Reading starts before the script is written, so the game cannot block on a full
			// output pipe while input is still being sent.
			Task<string> read = process.StandardOutput.ReadToEndAsync();
			process.StandardInput.Write(script);
			// Closing stdin marks the end of the script for the game.
			process.StandardInput.Close();
			if (!process.WaitForExit(120000))
			{
				// Kills the whole process tree; Assert.Fail then ends the test.
				process.Kill(true);
				Assert.Fail("the game ran over 120 s");
			}
			output = read.Result;
			Assert.Equal(0, process.ExitCode);
		}
		Assert.DoesNotContain("EXCEPTION", output);
		// Only the expected error line may appear; when expectedError is null, no error line is
		// allowed at all.
		Assert.DoesNotContain(output.Split('\n'), line => line.StartsWith("error:") && line != expectedError);
		List<string> screens = new List<string>(output.Split("-- screen frame "));
		// The text before the first marker is not a screen, and each screen that remains starts
		// with its frame number.
		screens.RemoveAt(0);
		return screens;
	}

	public void Dispose()
	{
		if (Directory.Exists(dataPath))
		{
			Directory.Delete(dataPath, true);
		}
	}

	// The value a screen shows on a label's line, or null
	public static string Label(string screen, string name)
	{
		foreach (string line in screen.Split('\n'))
		{
			if (line.StartsWith(name + ": "))
			{
				// The +2 skips the ": " that follows the name.
				return line.Substring(name.Length + 2);
			}
		}
		return null;
	}

	// The metres a distance label shows ("123m", "P1 123m", "123m P2")
	public static int Metres(string screen, string name)
	{
		// For example, "P1 123m" gives 123.
		return int.Parse(Label(screen, name).Replace("P1", "").Replace("P2", "").Replace("m", "").Trim());
	}
}
