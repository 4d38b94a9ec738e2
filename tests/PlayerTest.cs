using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PishtiPlayer;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What the test classes share: a PlayerPrefs file of their own, no servers unless a test starts them, frames
/// as fast as they go, all torn down after each test; and the looks at the screen the tests make.</summary>
public abstract class PlayerTest : IDisposable
{
	protected readonly string prefs = Path.GetTempFileName();

	protected PlayerTest()
	{
		File.Delete(prefs);
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
		Environment.SetEnvironmentVariable("http_proxy", null);
		Environment.SetEnvironmentVariable("PHOTON_SERVER", null);
		Runner.RealTime = false;
		Engine.Reset();
	}

	public virtual void Dispose()
	{
		PhotonNetwork.Disconnect();
		Engine.Reset();
		Environment.SetEnvironmentVariable("http_proxy", null);
		Environment.SetEnvironmentVariable("PHOTON_SERVER", null);
		File.Delete(prefs);
	}

	/// <summary>The first active component T on an object whose path is name or ends with "/name" (on any, without name).</summary>
	protected static T Get<T>(string name = null) where T : Component =>
		Runner.Active().Where(o => name == null || ("/" + o.path).EndsWith("/" + name)).Select(o => o.go.GetComponent<T>()).FirstOrDefault(c => c != null);

	protected static string Txt(string name) => Get<Text>(name)?.text;

	protected static string L(string key) => LanguageManager.Instance.GetTextValue(key);

	protected static int Scene => GameManager.Instance.Scene;

	/// <summary>Applies the player's commands; each must print nothing.</summary>
	protected static void Do(params string[] commands)
	{
		foreach (var c in commands) Assert.Equal("", Runner.Exec(c));
	}

	/// <summary>Runs frames (at least 1 ms each, so the servers' answers can arrive) until done holds, then one more (a
	/// scene just loaded has started, as before any user's input). Fails only once both `seconds` of game time and
	/// `seconds` of wall time have passed: a loaded machine makes it slower, not red.</summary>
	protected static void Until(Func<bool> done, float seconds = 60)
	{
		var wall = Stopwatch.StartNew();
		for (float t = 0; !done(); t += Runner.Dt)
		{
			Assert.True(t < seconds || wall.Elapsed.TotalSeconds < seconds, "timed out");
			Runner.Frame();
			if (!PhotonNetwork.connected) System.Threading.Thread.Sleep(1);
		}
		Runner.Frame();
	}
}
