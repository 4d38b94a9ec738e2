// Stand-in for the Smart Localization plug-in (SmartLocalization): the languages are the files
// Resources/Localization/<code>.txt beside the assemblies, one `key=value` a line (`\n` for a line break, lines
// starting with # are comments). en-US is the default and is loaded first. A key missing from the loaded
// language gives the key itself, so a gap shows on the screen.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public string languageCode;
		internal string englishName;

		internal SmartCultureInfo(string languageCode, string englishName)
		{
			this.languageCode = languageCode;
			this.englishName = englishName;
		}
	}

	public class LanguageManager
	{
		const string DefaultLanguage = "en-US";
		static LanguageManager instance;
		readonly List<SmartCultureInfo> languages = new List<SmartCultureInfo>();
		Dictionary<string, string> texts = new Dictionary<string, string>();

		public static LanguageManager Instance
		{
			get { return instance ?? (instance = new LanguageManager()); }
		}

		public int NumberOfSupportedLanguages
		{
			get { return languages.Count; }
		}

		static string Folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization"); }
		}

		LanguageManager()
		{
			if (Directory.Exists(Folder))
			{
				var files = Directory.GetFiles(Folder, "*.txt");
				Array.Sort(files, StringComparer.Ordinal);
				foreach (var f in files)
				{
					string code = Path.GetFileNameWithoutExtension(f);
					languages.Add(new SmartCultureInfo(code, EnglishName(code)));
				}
			}
			var first = languages.Find(l => l.languageCode == DefaultLanguage) ?? (languages.Count > 0 ? languages[0] : null);
			if (first != null) ChangeLanguage(first);
		}

		static string EnglishName(string code)
		{
			switch (code.Split('-')[0])
			{
				case "en": return "English";
				default: return code;
			}
		}

		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			return new List<SmartCultureInfo>(languages);
		}

		/// <summary>The supported language matching Application.systemLanguage, or null.</summary>
		public SmartCultureInfo GetSupportedSystemLanguage()
		{
			string system = Application.systemLanguage.ToString();
			return languages.Find(l => l.englishName == system);
		}

		public void ChangeLanguage(SmartCultureInfo culture)
		{
			if (culture == null) return;
			string path = Path.Combine(Folder, culture.languageCode + ".txt");
			if (!File.Exists(path)) return;
			var loaded = new Dictionary<string, string>();
			foreach (var line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq <= 0 || line.StartsWith("#")) continue;
				loaded[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			texts = loaded;
		}

		public string GetTextValue(string key)
		{
			string value;
			return key != null && texts.TryGetValue(key, out value) ? value : key;
		}
	}
}
