// Console player: the typed commands, shared by Program (real time) and the tests (fast).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;

namespace PishtiPlayer
{
	public static class Runner
	{
		/// <summary>
		/// Each frame advances game time by exactly this step, even when real frames run late. The
		/// Unity player differs: it measures each frame's time from the clock.
		/// </summary>
		public const float Dt = 1f / 60f;
		public static bool RealTime;
		public static bool Quit;
		static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
		static double due;
		const string Help = "commands: show | click NAME [N] (N: 1-based, among several) | type NAME TEXT | toggle NAME | slide NAME VALUE | tap X Y | hold X Y | key NAME (Escape, BackQuote) | wait SECONDS | quit";
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>Starts afresh: everything destroyed, scene 0 built (at the end of a first frame) and started (second frame).</summary>
		public static void Boot()
		{
			Engine.Reset();
			Prefabs.Clear();
			Quit = false;
			Engine.SceneBuilder = Scenes.Build;
			Engine.LoadScene(0);
			Frame();
			Frame();
		}

		/// <summary>One frame of Dt seconds; paced to the wall clock in real time, else ~1 ms of sleep while Photon is connected.</summary>
		public static void Frame()
		{
			Engine.Frame(Dt);
			if (RealTime)
			{
				if (!clock.IsRunning) { clock.Start(); due = 0; }
				due += Dt * 1000;
				double ahead = due - clock.Elapsed.TotalMilliseconds;
				if (ahead > 0) System.Threading.Thread.Sleep((int)ahead);
				else if (ahead < -250) due = clock.Elapsed.TotalMilliseconds;
			}
			else if (PhotonNetwork.connected) System.Threading.Thread.Sleep(1);
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / Dt); i > 0 && !Engine.QuitRequested; i--) Frame();
		}

		/// <summary>Applies one command line; returns what it prints (may be empty).</summary>
		public static string Exec(string line)
		{
			var a = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0) return "";
			try
			{
				switch (a[0].ToLowerInvariant())
				{
					case "show": return Show();
					case "wait": Run(F(a, 1)); return "";
					case "quit": Quit = true; return "";
					case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); return "";
					case "tap":
					case "hold":
						var p = new Vector2(F(a, 1), F(a, 2));
						LeanTouch.Simulate(p, a[0].ToLowerInvariant() == "hold");
						Engine.MouseDown(p);
						return "";
					case "click":
						var b = Pick<Button>(a[1], a.Length > 2 ? int.Parse(a[2]) : 1, out string err);
						if (b == null) return err;
						if (!b.enabled) return "button " + a[1] + " is not interactable";
						b.onClick.Invoke();
						return "";
					case "type":
						var f = Pick<InputField>(a[1], 1, out err);
						if (f == null) return err;
						string text = string.Join(" ", a.Skip(2));
						f.text = text;
						f.onEndEdit.Invoke(text);
						return "";
					case "toggle":
						var t = Pick<Toggle>(a[1], 1, out err);
						if (t == null) return err;
						if (!t.enabled) return "toggle " + a[1] + " is locked";
						t.isOn = !t.isOn;
						return "";
					case "slide":
						var s = Pick<Slider>(a[1], 1, out err);
						if (s == null) return err;
						s.value = F(a, 2);
						return "";
				}
			}
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
			{
				return "bad arguments: " + line + "\n" + Help;
			}
			catch (Exception e)
			{
				return "Exception in " + line + ": " + e; // as Unity logs an exception in an event handler
			}
			return Help;
		}

		static float F(string[] a, int i) { return float.Parse(a[i], Inv); }

		/// <summary>Every active object (active in hierarchy), depth first, with its path.</summary>
		public static IEnumerable<(GameObject go, string path)> Active()
		{
			var stack = new Stack<(Transform, string)>();
			foreach (var r in Engine.Roots.Reverse()) if (r.activeSelf) stack.Push((r.transform, r.name));
			while (stack.Count > 0)
			{
				var (t, path) = stack.Pop();
				yield return (t.gameObject, path);
				var kids = new List<Transform>();
				foreach (Transform c in t) if (c.gameObject.activeSelf) kids.Add(c);
				for (int i = kids.Count - 1; i >= 0; i--) stack.Push((kids[i], path + "/" + kids[i].name));
			}
		}

		/// <summary>The n-th (1-based) active component T whose object's name or path ends with name.</summary>
		static T Pick<T>(string name, int n, out string err) where T : Component
		{
			var found = Active().Where(o => o.path == name || o.path.EndsWith("/" + name))
				.Select(o => o.go.GetComponent<T>()).Where(c => c != null).ToList();
			err = null;
			if (n >= 1 && n <= found.Count) return found[n - 1];
			err = found.Count == 0 ? "no " + typeof(T).Name + " named " + name : "only " + found.Count + " " + typeof(T).Name + " named " + name;
			return null;
		}

		static string Show()
		{
			var sb = new StringBuilder();
			// a placeholder shows only while its field is empty
			var hide = Active().Select(o => o.go.GetComponent<InputField>()).Where(f => f != null && f.text != "").Select(f => f.placeholder).ToHashSet();
			foreach (var (go, path) in Active())
			{
				var d = new StringBuilder();
				var tx = go.GetComponent<Text>();
				if (tx != null && hide.Contains(tx)) tx = null;
				if (tx != null && tx.enabled && !string.IsNullOrEmpty(tx.text)) d.Append(" text=\"" + tx.text.Replace("\n", "\\n") + "\"" + Col(tx.color));
				var im = go.GetComponent<Image>();
				if (im != null && im.enabled && im.sprite != null) d.Append(" sprite=" + im.sprite.name + Col(im.color));
				var sr = go.GetComponent<SpriteRenderer>();
				if (sr != null && sr.enabled && sr.sprite != null) d.Append(" sprite=" + sr.sprite.name + " order=" + sr.sortingOrder + Col(sr.color));
				var tg = go.GetComponent<Toggle>();
				if (tg != null) d.Append(" toggle=" + (tg.isOn ? "on" : "off") + (tg.enabled ? "" : " locked"));
				var f = go.GetComponent<InputField>();
				if (f != null) d.Append(" input=\"" + f.text + "\"");
				var sl = go.GetComponent<Slider>();
				if (sl != null) d.Append(" slider=" + sl.value.ToString("0.##", Inv));
				if (go.GetComponent<Button>() != null) d.Append(" button");
				var au = go.GetComponent<AudioSource>();
				if (au != null && au.isPlaying && au.clip != null) d.Append(" playing=" + au.clip.name + (au.mute ? " muted" : "") + " volume=" + au.volume.ToString("0.##", Inv));
				if (go.GetComponent<Card>() != null && (sr == null || !sr.enabled)) d.Append(" card(hidden)");
				if (d.Length == 0) continue;
				var p = go.transform.position;
				sb.Append(path).Append(d).Append(" pos=(").Append(p.x.ToString("0.##", Inv)).Append(',').Append(p.y.ToString("0.##", Inv)).Append(")\n");
			}
			return sb.ToString().TrimEnd('\n');
		}

		static string Col(Color c)
		{
			if (c.r == 0 && c.g == 0 && c.b == 1) return " blue";
			return c.a < 1 ? " alpha=" + c.a.ToString("0.##", Inv) : "";
		}
	}
}
