/*
 * Loads every available string table from XML resources once and picks one from the system
 * language, or from the Steam game language when Steam is running. IDs are then resolved against
 * that table. The static constructor runs Initialize, and the initialized flag turns later calls
 * into no-ops. IDs may carry the @ prefix, which is stripped before lookup. English, or a language
 * without a non-empty table, falls back to the Default table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;

public class LocalizationManager
{
	public const string LOCALIZATION_PREFIX = "@";
	public const string DEFAULT_LANGUAGE = "Default";
	
	/// <summary>
	/// Keyed by Default or a SystemLanguage name. A language has an entry only if its resource
	/// exists, and that entry is empty when parsing failed.
	/// </summary>
	static Dictionary<string, Dictionary<string, string> > languageStrings = new Dictionary<string, Dictionary<string, string> >();
	
	static bool initialized = false;
	/// <summary>
	/// Starts as English, so a detected English leaves currentLanguage at Default without entering
	/// the branch in Initialize.
	/// </summary>
	static SystemLanguage currentSystemLanguage = SystemLanguage.English;
	static string currentLanguage = DEFAULT_LANGUAGE;
	
	public static string CurrentLanguage
	{
		get { return currentLanguage; }
	}
	
	public static bool CurrentLanguageNeedsUnicode
	{
		// Follows the detected system language even when that language had no table and Default
		// text is shown.
		get { return (currentSystemLanguage == SystemLanguage.Russian || currentSystemLanguage == SystemLanguage.Japanese || currentSystemLanguage == SystemLanguage.Korean || currentSystemLanguage == SystemLanguage.Chinese); }
	}
	
	static LocalizationManager()
	{
		Initialize();
	}
	
	public static bool NeedsLocalization(string s)
	{
		return (!string.IsNullOrEmpty(s) && s.StartsWith(LOCALIZATION_PREFIX));
	}
	
	public static bool HasString(string id)
	{
		//remove prefix
		if (NeedsLocalization(id))
		{
			id = id.Substring(LOCALIZATION_PREFIX.Length);
		}
		
		// Indexes the current table directly, so lookups depend on the Default table having
		// loaded.
		return languageStrings[currentLanguage].ContainsKey(id);
	}
	
	public static string GetString(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return id;
		}
		
		//remove prefix
		if (NeedsLocalization(id))
		{
			id = id.Substring(LOCALIZATION_PREFIX.Length);
		}
	
		if (HasString(id))
		{
			return languageStrings[currentLanguage][id];
		}
		
		// A missing ID comes back without its prefix; @menu_play with no entry returns menu_play.
		return id;
	}
	
	public static void Initialize()
	{
		if (initialized)
		{
			return;
		}
		
		initialized = true;
		
		LoadStringsForLanguage(DEFAULT_LANGUAGE);
		
		System.Array supportedLanguages = System.Enum.GetValues(typeof(SystemLanguage));
		
		foreach (object language in supportedLanguages)
		{
			// Tries a Strings/<Name>/strings resource for every SystemLanguage value; absent ones
			// add no entry.
			LoadStringsForLanguage(((SystemLanguage)language).ToString());
		}
		
		SystemLanguage system = Application.systemLanguage;
		
		if (SteamManager.Initialized)
		{
			string steamLanguage = Steamworks.SteamApps.GetCurrentGameLanguage();
			
			SystemLanguage steamSystem;
			// A Steam language the mapping does not know leaves the Application language in place.
			if (TryGetSystemLanguageFromSteamLanguage(steamLanguage, out steamSystem))
			{
				system = steamSystem;
			}
		}
		
		if (system != currentSystemLanguage)
		{
			currentSystemLanguage = system;
			
			if (currentSystemLanguage == SystemLanguage.English)
			{
				currentLanguage = DEFAULT_LANGUAGE;
			}
			else
			{
				string language = currentSystemLanguage.ToString();
				
				// Count > 0 rejects a language whose file was found but produced no strings.
				if (languageStrings.ContainsKey(language) && languageStrings[language].Count > 0)
				{
					currentLanguage = language;
				}
				else
				{
					currentLanguage = DEFAULT_LANGUAGE;
				}
			}
		}
	}
	
	/**** PRivate Methods ****/
	private static void LoadStringsForLanguage(string language)
	{
		string path = @"Strings/";
		
		if (language != DEFAULT_LANGUAGE)
		{
			// French resolves to Strings/French/strings, Default to Strings/strings.
			path += language + @"/";
		}
			
		path += "strings";
	
		TextAsset textAsset = Resources.Load(path) as TextAsset;
		
		if (textAsset == null)
		{
			return;
		}
		
		Dictionary<string, string> strings = new Dictionary<string, string>();
		
		// Registered before parsing, so a failed parse still leaves an entry, emptied in the
		// catch.
		languageStrings.Add(language, strings);
		
		try
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, external DTDs or entities referenced by the file are not fetched.
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(textAsset.text);
			// The last top-level node must be resources, so an XML declaration or comment may come
			// before it.
			XmlNode root = xmlDocument.LastChild;
			
			if (root.Name != "resources")
			{
				Debug.Log("Error loading strings for [" + language + "], no strings in file");
				return;
			}
			
			foreach (XmlNode node in root.ChildNodes)
			{
				if (node.Name == "string")
				{
					XmlAttribute nameAttribute = node.Attributes["name"];
					
					if (nameAttribute != null)
					{
						string name = nameAttribute.Value;
						
						if (!string.IsNullOrEmpty(name))
						{
							if (!strings.ContainsKey(name))
							{
								// Regex.Unescape turns escape sequences written in the file, such
								// as \n, into the characters they name.
								string value = Regex.Unescape(node.InnerText);

								strings.Add(name, value);
							}
							else
							{
								// The first definition of a duplicated ID is kept.
								Debug.LogError("Found duplicate string ID [" + name + "]!");
							}
						}
					}
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.Log("Error loading strings for [" + language + "], [" + e.Message + "]\n" + e.StackTrace);
			strings.Clear();
		}
	}
	
	private static bool TryGetSystemLanguageFromSteamLanguage(string steamLanguage, out SystemLanguage systemLanguage)
	{
		systemLanguage = SystemLanguage.Unknown;
		
		if (!string.IsNullOrEmpty(steamLanguage))
		{
			steamLanguage = steamLanguage.ToLowerInvariant();
		}
		else
		{
			// Null becomes empty, so no case matches and the result is Unknown.
			steamLanguage = string.Empty;
		}
		switch (steamLanguage)
		{
			case "arabic":
				systemLanguage = SystemLanguage.Arabic;
				break;
			// Names map many-to-one: brazilian and portuguese both give Portuguese, and schinese
			// and tchinese both give Chinese.
			case "brazilian":
				systemLanguage = SystemLanguage.Portuguese;
				break;
			case "bulgarian":
				systemLanguage = SystemLanguage.Bulgarian;
				break;
			case "czech":
				systemLanguage = SystemLanguage.Czech;
				break;
			case "danish":
				systemLanguage = SystemLanguage.Danish;
				break;
			case "dutch":
				systemLanguage = SystemLanguage.Dutch;
				break;
			case "english":
				systemLanguage = SystemLanguage.English;
				break;
			case "finnish":
				systemLanguage = SystemLanguage.Finnish;
				break;
			case "french":
				systemLanguage = SystemLanguage.French;
				break;
			case "german":
				systemLanguage = SystemLanguage.German;
				break;
			case "greek":
				systemLanguage = SystemLanguage.Greek;
				break;
			case "hungarian":
				systemLanguage = SystemLanguage.Hugarian;
				break;
			case "italian":
				systemLanguage = SystemLanguage.Italian;
				break;
			case "japanese":
				systemLanguage = SystemLanguage.Japanese;
				break;
			case "koreana":
				systemLanguage = SystemLanguage.Korean;
				break;
			case "norwegian":
				systemLanguage = SystemLanguage.Norwegian;
				break;
			case "polish":
				systemLanguage = SystemLanguage.Polish;
				break;
			case "portuguese":
				systemLanguage = SystemLanguage.Portuguese;
				break;
			case "romanian":
				systemLanguage = SystemLanguage.Romanian;
				break;
			case "russian":
				systemLanguage = SystemLanguage.Russian;
				break;
			case "schinese":
				systemLanguage = SystemLanguage.Chinese;
				break;
			case "spanish":
				systemLanguage = SystemLanguage.Spanish;
				break;
			case "swedish":
				systemLanguage = SystemLanguage.Swedish;
				break;
			case "tchinese":
				systemLanguage = SystemLanguage.Chinese;
				break;
			case "thai":
				systemLanguage = SystemLanguage.Thai;
				break;
			case "turkish":
				systemLanguage = SystemLanguage.Turkish;
				break;
			case "ukrainian":
				systemLanguage = SystemLanguage.Ukrainian;
				break;
		}
		
		return systemLanguage != SystemLanguage.Unknown;
	}
}
