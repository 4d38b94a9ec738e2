using System;
using System.IO;
using System.Linq;
using PishtiPlayer;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 2: the main menu (job 1), settings (job 2), the ad events (job 15) and the EventManager's rules,
// driven through the console player's commands.
public class StartTests : IDisposable
{
	readonly string prefs = Path.GetTempFileName();

	public StartTests()
	{
		File.Delete(prefs);
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
		Environment.SetEnvironmentVariable("http_proxy", null);
		Environment.SetEnvironmentVariable("PHOTON_SERVER", null);
		Runner.RealTime = false;
	}

	public void Dispose()
	{
		Engine.Reset();
		File.Delete(prefs);
	}

	/// <summary>The first active component T (on the object whose path ends with name).</summary>
	public static T Get<T>(string name = "") where T : Component =>
		Runner.Active().Where(o => o.path.EndsWith(name)).Select(o => o.go.GetComponent<T>()).FirstOrDefault(c => c != null);

	[Fact]
	public void MainMenuPlaysItsDemoDealToTheEndAndItsButtonsWork()
	{
		Runner.Boot();
		var menu = Get<MenuManager>();
		var lm = LanguageManager.Instance;
		Assert.Equal(lm.GetTextValue("Siralama1"), menu.ilan.transform.Find("Gunlukler").Find("GunlukBaslik").GetComponent<Text>().text);
		Assert.Equal(lm.GetTextValue("Siralama6"), menu.ilan.transform.Find("ActiveOnlines").Find("ActiveOnlineBaslik").GetComponent<Text>().text);
		Assert.False(menu.ilan.transform.Find("OnlinePlayers").gameObject.activeSelf); // no room server

		// The demo deal: 4 table cards, three deals to four hidden computer players, each play and capture
		// animated (about two minutes of game time). Captured cards are destroyed; nobody scores in the demo,
		// so nobody is the last taker and the cards left on the table stay there.
		var masa = Get<Masa>();
		var cards = Runner.Active().Select(o => o.go.GetComponent<Card>()).Where(c => c != null).ToList();
		Assert.Equal(52, cards.Select(c => c.CardSayi).Distinct().Count());
		for (int t = 0; t < 200 && masa.oynamaSayisi < 52; t++) Runner.Exec("wait 1");
		Runner.Exec("wait 5");
		Assert.Equal((0, 52, 16), (masa.cardDeck.Count, masa.oynamaSayisi, masa.CardSayi));
		Assert.All(masa.gamers, g => Assert.All(g.el, Assert.Null));
		Assert.Equal(52 - masa.masaDeck.Count, cards.Count(c => c == null));
		Assert.All(masa.masaDeck.Cast<Card>(), c => Assert.Contains(c, cards));

		Assert.Equal("", Runner.Exec("click SettingsButton"));
		Runner.Exec("wait 0.1");
		Assert.Equal(4, GameManager.Instance.Scene);
		Assert.NotNull(Get<Settings>());
		Runner.Exec("key Escape");
		Runner.Exec("wait 0.1");
		Assert.NotNull(Get<MenuManager>());
		Assert.False(Engine.QuitRequested);
		Runner.Exec("key Escape");
		Runner.Exec("wait 0.1");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void SettingsChangedOnTheScreenSurviveANewStart()
	{
		Runner.Boot();
		var music = GameManager.Instance.GetComponent<AudioSource>();
		Assert.False(music.isPlaying); // Music is off in fresh settings
		Runner.Exec("click SettingsButton");
		Runner.Exec("wait 0.1");
		foreach (var c in new[] { "slide VolumeSlider 0.3", "toggle SesToggle", "toggle MusicToggle", "toggle OyunSesi", "toggle Deste3", "click HelpButton" })
			Assert.Equal("", Runner.Exec(c));
		Assert.True(music.isPlaying);
		Assert.True(music.mute);
		Assert.Equal(LanguageManager.Instance.GetTextValue("Help1"), Get<Text>("HelpImage/Text1").text);
		Runner.Exec("click OKButton");
		Assert.Null(Get<Text>("HelpImage/Text1"));
		Assert.False(Get<Toggle>("Deste1").isOn);
		Runner.Exec("key Escape");
		Runner.Exec("wait 0.1");
		Assert.Equal(0, GameManager.Instance.Scene);

		Runner.Boot(); // a new GameManager reads the same PlayerPrefs file
		var s = GameManager.Settings;
		Assert.Equal((0.3f, true, true, true, 3), (s.Volume, s.Mute, s.Music, s.Sound, s.Deste));
		Assert.True(GameManager.Instance.GetComponent<AudioSource>().isPlaying);
		Runner.Exec("click SettingsButton");
		Runner.Exec("wait 0.1");
		Assert.Equal(0.3f, Get<Slider>("VolumeSlider").value);
		Assert.True(Get<Toggle>("Deste3").isOn);
		Runner.Exec("toggle MusicToggle");
		Assert.False(GameManager.Instance.GetComponent<AudioSource>().isPlaying);
	}
}
