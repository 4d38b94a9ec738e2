// Stand-in for Unity's static services: Time, Input, Application, SystemInfo, Resources, PlayerPrefs, Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { Escape = 27, BackQuote = 96 }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
		/// <summary>True in the frame the key is pressed, not in the next ones while it is held.</summary>
		public static bool GetKeyDown(KeyCode k) => held.Contains(k) && !heldBefore.Contains(k);
		public static Vector3 mousePosition { get; internal set; }
	}

	/// <summary>Only the languages the scripts and SmartLocalization tell apart.</summary>
	public enum SystemLanguage { English, Turkish }

	public static class Application
	{
		/// <summary>This machine's culture language when it is one of SystemLanguage's names, else English.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				while (!c.IsNeutralCulture && !c.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
				return Enum.TryParse(c.EnglishName, out SystemLanguage l) ? l : SystemLanguage.English;
			}
		}
		public static void Quit() => Engine.QuitRequested = true;
		/// <summary>
		/// Only prints the URL; Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				try { if (File.Exists("/etc/machine-id")) return File.ReadAllText("/etc/machine-id").Trim(); } catch (Exception) { }
				return Convert.ToHexString(Encoding.UTF8.GetBytes(Environment.MachineName)).ToLowerInvariant();
			}
		}
		/// <summary>
		/// The machine name here; Unity reports the hardware model.
		/// </summary>
		public static string deviceModel => Environment.MachineName;
	}

	/// <summary>No art or sound files: blank placeholders named after what was asked for.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Sprite[]> sheets = new Dictionary<string, Sprite[]>();
		static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

		/// <summary>Sprites only (the game loads no other kind): GameItems has 64, the Cards sheets 13 each.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			if (!sheets.TryGetValue(path, out Sprite[] s))
				sheets[path] = s = Enumerable.Range(0, path == "GameItems" ? 64 : 13).Select(i => new Sprite(path + "_" + i)).ToArray();
			return (T[])s.Clone();
		}

		public static Object Load(string path)
		{
			if (!clips.TryGetValue(path, out AudioClip c)) clips[path] = c = new AudioClip(path);
			return c;
		}
	}

	/// <summary>Kept in the file named by PLAYERPREFS_PATH (default ./playerprefs.txt), one "type key value" line
	/// each (tab separated, escaped), written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p != "" ? p : "playerprefs.txt";

		internal static void Forget() { data = null; }

		static Dictionary<string, object> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, object>();
				try
				{
					if (File.Exists(Path))
						foreach (string line in File.ReadAllLines(Path))
						{
							string[] f = line.Split('\t');
							if (f.Length != 3) continue;
							string k = Unescape(f[1]), v = Unescape(f[2]);
							if (f[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) data[k] = i;
							else if (f[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float x)) data[k] = x;
							else if (f[0] == "s") data[k] = v;
						}
				}
				catch (Exception e) { Console.Error.WriteLine("PlayerPrefs: " + e.Message); }
				return data;
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		static void Set(string key, object v) { Data[key] = v; Save(); }
		public static void SetInt(string key, int v) => Set(key, v);
		public static void SetFloat(string key, float v) => Set(key, v);
		public static void SetString(string key, string v) => Set(key, v ?? "");
		public static int GetInt(string key) => Data.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static float GetFloat(string key) => Data.TryGetValue(key, out object v) && v is float f ? f : 0;
		public static string GetString(string key) => Data.TryGetValue(key, out object v) && v is string s ? s : "";

		public static void Save()
		{
			var b = new StringBuilder();
			foreach (var kv in Data)
			{
				string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			try
			{
				string tmp = Path + ".tmp";
				File.WriteAllText(tmp, b.ToString());
				File.Move(tmp, Path, true);
			}
			catch (Exception e) { Console.Error.WriteLine("PlayerPrefs: " + e.Message); }
		}
	}

	public sealed class ExitGUIException : Exception { }

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}
}
