// Stand-in for UnityEngine's player services: Application (a desktop player; systemLanguage from LANG;
// persistentDataPath from PERSISTENT_DATA_PATH), PlayerPrefs (a file in persistentDataPath),
// Resources.Load (text files from the Resources folder beside this assembly), QualitySettings,
// Screen (a 1280x720 window on a 1920x1080 display), Cursor and Debug (standard output).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown,
	}

	public static class Application
	{
		static readonly Dictionary<string, SystemLanguage> languageCodes = new Dictionary<string, SystemLanguage>
		{
			{ "af", SystemLanguage.Afrikaans }, { "ar", SystemLanguage.Arabic }, { "eu", SystemLanguage.Basque },
			{ "be", SystemLanguage.Belarusian }, { "bg", SystemLanguage.Bulgarian }, { "ca", SystemLanguage.Catalan },
			{ "zh", SystemLanguage.Chinese }, { "cs", SystemLanguage.Czech }, { "da", SystemLanguage.Danish },
			{ "nl", SystemLanguage.Dutch }, { "en", SystemLanguage.English }, { "et", SystemLanguage.Estonian },
			{ "fo", SystemLanguage.Faroese }, { "fi", SystemLanguage.Finnish }, { "fr", SystemLanguage.French },
			{ "de", SystemLanguage.German }, { "el", SystemLanguage.Greek }, { "he", SystemLanguage.Hebrew },
			{ "hu", SystemLanguage.Hugarian }, { "is", SystemLanguage.Icelandic }, { "id", SystemLanguage.Indonesian },
			{ "it", SystemLanguage.Italian }, { "ja", SystemLanguage.Japanese }, { "ko", SystemLanguage.Korean },
			{ "lv", SystemLanguage.Latvian }, { "lt", SystemLanguage.Lithuanian }, { "nb", SystemLanguage.Norwegian },
			{ "nn", SystemLanguage.Norwegian }, { "no", SystemLanguage.Norwegian }, { "pl", SystemLanguage.Polish },
			{ "pt", SystemLanguage.Portuguese }, { "ro", SystemLanguage.Romanian }, { "ru", SystemLanguage.Russian },
			{ "sh", SystemLanguage.SerboCroatian }, { "sr", SystemLanguage.SerboCroatian }, { "hr", SystemLanguage.SerboCroatian },
			{ "sk", SystemLanguage.Slovak }, { "sl", SystemLanguage.Slovenian }, { "es", SystemLanguage.Spanish },
			{ "sv", SystemLanguage.Swedish }, { "th", SystemLanguage.Thai }, { "tr", SystemLanguage.Turkish },
			{ "uk", SystemLanguage.Ukrainian }, { "vi", SystemLanguage.Vietnamese },
		};

		/// <summary>
		/// This stub always returns LinuxPlayer, whatever the host system, unlike Unity, which
		/// reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		// From LANG (e.g. ru_RU.UTF-8); English when unset or unknown
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
				string code = lang.Split('_', '.', '@')[0].ToLowerInvariant();
				SystemLanguage language;
				return languageCodes.TryGetValue(code, out language) ? language : SystemLanguage.English;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Game");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Asks the host to stop after the frame
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Values
		{
			get
			{
				string path = FilePath;
				if (values == null || loadedFrom != path)
				{
					values = new Dictionary<string, int>();
					loadedFrom = path;
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path))
						{
							int split = line.LastIndexOf('=');
							int value;
							if (split > 0 && int.TryParse(line.Substring(split + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
							{
								values[line.Substring(0, split)] = value;
							}
						}
					}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in values)
			{
				lines.Add(pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture));
			}
			// This stub rewrites the whole file on every SetInt, while Unity keeps changes in
			// memory until PlayerPrefs.Save or quitting.
			File.WriteAllLines(FilePath, lines);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		public TextAsset(string text)
		{
			this.text = text;
		}
	}

	// An image (the cursor's); nothing is drawn here
	public class Texture2D : Object
	{
		/// <summary>
		/// This stub drops width and height, while Unity's Texture2D keeps them as its size.
		/// </summary>
		public Texture2D(int width, int height)
		{
		}
	}

	public static class Resources
	{
		internal static string Folder(string name)
		{
			return Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location), name);
		}

		// A TextAsset from Resources/<path>.<any extension>; null if missing
		public static Object Load(string path)
		{
			string file = Path.Combine(Folder("Resources"), path);
			string directory = Path.GetDirectoryName(file);
			if (!Directory.Exists(directory))
			{
				return null;
			}
			foreach (string candidate in Directory.GetFiles(directory, Path.GetFileName(file) + ".*"))
			{
				TextAsset asset = new TextAsset(File.ReadAllText(candidate));
				asset.name = Path.GetFileNameWithoutExtension(candidate);
				return asset;
			}
			return null;
		}
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }

		static Screen()
		{
			width = 1280;
			height = 720;
		}

		public static Resolution currentResolution
		{
			get
			{
				Resolution resolution;
				resolution.width = 1920;
				resolution.height = 1080;
				return resolution;
			}
		}

		// The window (or the display, fullscreen) takes that size
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// Here the size changes at once and fullscreen is ignored, whereas Unity applies the
			// switch when the current frame ends and honours the flag.
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum CursorMode
	{
		Auto,
	}

	// Nothing is drawn here: the cursor is ignored
	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("ERROR: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("EXCEPTION: " + exception);
		}
	}
}
