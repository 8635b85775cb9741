// The host's part of the game, what Unity does for it: builds the objects of the game's scene
// (Scene.cs, blank placeholder art), then runs frames of 1/60 s with input from a script and
// prints what is on screen. All behaviour comes from src/ through the stand-ins in stubs/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TouchScript.InputSources;
using UnityEngine;
using XInputDotNetPure;

/// <summary>
/// Reads a script of commands line by line, from the file named by the first argument or else from
/// standard input, after building the scene once. Each command becomes a key, pointer, touch, pad,
/// window-size or frame action on the engine host, and the screen command prints what is visible.
/// Text after '#' is dropped and blank lines are skipped. A line that matches no command, or whose
/// numbers fail to parse, prints an error and the script goes on. Reading stops at end of input or
/// once the host reports a quit request, and the host's Quit runs before the program returns 0.
/// </summary>
static class Program
{
	static int Main(string[] args)
	{
		TextReader script = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		Scene.Build();
		string line;
		// The quit check comes first, so once a frame has asked to quit no further line is read
		// from the script.
		while (!EngineHost.QuitRequested && (line = script.ReadLine()) != null)
		{
			int comment = line.IndexOf('#');
			// A null separator splits on any whitespace, and RemoveEmptyEntries drops the gaps, so
			// "wait   3  # settle" becomes ["wait", "3"].
			string[] words = (comment >= 0 ? line.Substring(0, comment) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0 && !TryRun(words))
			{
				Console.WriteLine("error: cannot run '" + line.Trim() + "'");
			}
		}
		// Quits as Unity does: OnDisable and OnDestroy everywhere, so Main.OnDestroy saves
		EngineHost.Quit();
		return 0;
	}

	/// <summary>
	/// Parse failures and out-of-range numbers count as a line that cannot run, so the script
	/// continues. Any other exception still escapes and ends the program.
	/// </summary>
	static bool TryRun(string[] words)
	{
		try
		{
			return Run(words);
		}
		catch (FormatException)
		{
			return false;
		}
		catch (OverflowException)
		{
			return false;
		}
	}

	static bool Run(string[] words)
	{
		KeyCode key;
		int number;
		// The key joins the command word and the word count, so each command matches only with
		// exactly that many words. "touch" has two forms, told apart by count: 5 words for down
		// with a position, 3 words for up.
		switch (words[0] + " " + words.Length)
		{
			case "wait 2":
				// A count of zero or less runs no frame, and the loop ends early if a frame
				// requests a quit.
				for (int i = int.Parse(words[1], CultureInfo.InvariantCulture); i > 0 && !EngineHost.QuitRequested; i--)
				{
					EngineHost.RunFrame();
				}
				return true;
			case "down 2":
			case "up 2":
				// The key name must match a KeyCode member exactly, with case, for example
				// "Space"; a numeric string is also accepted by Enum.TryParse.
				if (!Enum.TryParse(words[1], out key))
				{
					return false;
				}
				EngineHost.SetKey(key, words[0] == "down");
				return true;
			case "press 2":
				if (!Enum.TryParse(words[1], out key))
				{
					return false;
				}
				// The key is down for exactly one RunFrame and up again before the next command.
				EngineHost.SetKey(key, true);
				EngineHost.RunFrame();
				EngineHost.SetKey(key, false);
				return true;
			case "mouse 3":
				if (!int.TryParse(words[2], out number) || (words[1] != "down" && words[1] != "up"))
				{
					return false;
				}
				// Mouse buttons are KeyCodes counted up from Mouse0, so "mouse down 1" sets Mouse0
				// + 1.
				EngineHost.SetKey(KeyCode.Mouse0 + number, words[1] == "down");
				return true;
			case "click 2":
				GameObject target = Find(words[1]);
				if (target != null)
				{
					UICamera.Click(target);
				}
				return target != null;
			case "slide 3":
				GameObject sliderObject = Find(words[1]);
				UISlider slider = sliderObject != null ? sliderObject.GetComponent<UISlider>() : null;
				if (slider != null)
				{
					slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
				}
				return slider != null;
			case "touch 5":
				if (words[1] != "down")
				{
					return false;
				}
				Win8TouchInput.TouchDown(int.Parse(words[2]), new Vector2(float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture)));
				return true;
			case "touch 3":
				if (words[1] != "up")
				{
					return false;
				}
				Win8TouchInput.TouchUp(int.Parse(words[2]));
				return true;
			case "pad 3":
				// Script pads are numbered 1 to 4 and PlayerIndex runs from 0 to 3, so "pad 2 on"
				// connects PlayerIndex 1.
				if (!int.TryParse(words[1], out number) || number < 1 || number > 4 || (words[2] != "on" && words[2] != "off"))
				{
					return false;
				}
				GamePad.SetConnected((PlayerIndex)(number - 1), words[2] == "on");
				return true;
			case "resize 3":
				EngineHost.Resize(int.Parse(words[1]), int.Parse(words[2]));
				return true;
			case "screen 1":
				PrintScreen();
				return true;
		}
		return false;
	}

	// The active object of that name, as the pointer would find it
	static GameObject Find(string name)
	{
		// Returns the first match, so with duplicate names the result is whichever object the
		// search lists first.
		foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (transform.name == name)
			{
				return transform.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Prints the frame number, the menu objects found, the window size, the labels that are
	/// enabled with alpha above zero, the clips now playing and the pads that are vibrating. The
	/// clip and pad lines are left out when their lists are empty.
	/// </summary>
	static void PrintScreen()
	{
		Console.WriteLine("-- screen frame " + Time.frameCount);
		foreach (Menu menu in UnityEngine.Object.FindObjectsOfType<Menu>())
		{
			Console.WriteLine("menu: " + menu.name);
		}
		Console.WriteLine("window: " + Screen.width + "x" + Screen.height);
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if (label.enabled && label.alpha > 0)
			{
				Console.WriteLine(label.name + ": " + label.text);
			}
		}
		List<string> clips = new List<string>();
		foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
		{
			if (source.isPlaying)
			{
				clips.Add(source.clip.name);
			}
		}
		if (clips.Count > 0)
		{
			Console.WriteLine("playing: " + string.Join(", ", clips));
		}
		List<string> pads = new List<string>();
		for (int pad = 0; pad < 4; pad++)
		{
			float left, right;
			GamePad.GetVibration((PlayerIndex)pad, out left, out right);
			if (left > 0 || right > 0)
			{
				// Reports the stronger motor to one decimal: for pad index 1 with left 0.25 and
				// right 0.7, this gives "P2 0.7".
				pads.Add(string.Format(CultureInfo.InvariantCulture, "P{0} {1:0.0}", pad + 1, Math.Max(left, right)));
			}
		}
		if (pads.Count > 0)
		{
			Console.WriteLine("vibration: " + string.Join(", ", pads));
		}
	}
}
