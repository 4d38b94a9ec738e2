using System.Linq;
using PishtiPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The main menu and settings, driven through the console player's commands.
public class StartTests : PlayerTest
{
	[Fact]
	public void MainMenuPlaysItsDemoDealToTheEndAndItsButtonsWork()
	{
		Runner.Boot();
		var menu = Get<MenuManager>();
		Assert.Equal(L("Siralama1"), menu.ilan.transform.Find("Gunlukler").Find("GunlukBaslik").GetComponent<Text>().text);
		Assert.Equal(L("Siralama6"), menu.ilan.transform.Find("ActiveOnlines").Find("ActiveOnlineBaslik").GetComponent<Text>().text);
		Assert.False(menu.ilan.transform.Find("OnlinePlayers").gameObject.activeSelf); // no room server

		// The demo deal: 4 table cards, three deals to four hidden computer players, each play and capture
		// animated (about two minutes of game time). Captured cards are destroyed; nobody scores in the demo,
		// so nobody is the last taker and the cards left on the table stay there.
		var masa = Get<Masa>();
		var cards = Runner.Active().Select(o => o.go.GetComponent<Card>()).Where(c => c != null).ToList();
		Assert.Equal(52, cards.Select(c => c.CardSayi).Distinct().Count());
		for (int t = 0; t < 200 && masa.oynamaSayisi < 52; t++) Runner.Run(1);
		Runner.Run(5);
		Assert.Equal((0, 52, 16), (masa.cardDeck.Count, masa.oynamaSayisi, masa.CardSayi));
		Assert.All(masa.gamers, g => Assert.All(g.el, Assert.Null));
		Assert.Equal(52 - masa.masaDeck.Count, cards.Count(c => c == null));
		Assert.All(masa.masaDeck.Cast<Card>(), c => Assert.Contains(c, cards));

		// The buttons to scenes 1-3 are followed by the tests of those scenes.
		Do("click SettingsButton", "wait 0.1");
		Assert.Equal(4, Scene);
		Assert.NotNull(Get<Settings>());
		Do("key Escape", "wait 0.1");
		Assert.NotNull(Get<MenuManager>());
		Assert.False(Engine.QuitRequested);
		Do("key Escape", "wait 0.1");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void SettingsChangedOnTheScreenSurviveANewStart()
	{
		Runner.Boot();
		var music = GameManager.Instance.GetComponent<AudioSource>();
		Assert.False(music.isPlaying); // Music is off in fresh settings
		Do("click SettingsButton", "wait 0.1", "slide VolumeSlider 0.3", "toggle SesToggle", "toggle MusicToggle", "toggle OyunSesi",
			"toggle Deste3", "click HelpButton");
		Assert.True(music.isPlaying);
		Assert.True(music.mute);
		Assert.Equal(L("Help1"), Txt("HelpImage/Text1"));
		Do("click OKButton");
		Assert.Null(Get<Text>("HelpImage/Text1"));
		Assert.False(Get<Toggle>("Deste1").isOn);
		Do("key Escape", "wait 0.1");
		Assert.Equal(0, Scene);

		Runner.Boot(); // a new GameManager reads the same PlayerPrefs file
		var s = GameManager.Settings;
		Assert.Equal((0.3f, true, true, true, 3), (s.Volume, s.Mute, s.Music, s.Sound, s.Deste));
		Assert.True(GameManager.Instance.GetComponent<AudioSource>().isPlaying);
		Assert.Equal("GameItems_24", ((GameObject)Get<Masa>().cardDeck.Peek()).GetComponent<SpriteRenderer>().sprite.name); // back 3
		Do("click SettingsButton", "wait 0.1");
		Assert.Equal(0.3f, Get<Slider>("VolumeSlider").value);
		Assert.True(Get<Toggle>("Deste3").isOn);
		Do("toggle MusicToggle");
		Assert.False(GameManager.Instance.GetComponent<AudioSource>().isPlaying);
	}
}
