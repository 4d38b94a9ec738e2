/*
 * Settings screen bound to GameManager.Settings. Start fills the localized labels and copies the
 * stored volume, mute, music, sound and deck choice into the controls. Each control's handler
 * writes its new value straight back to GameManager.Settings, and the volume, mute and music
 * handlers also apply the change through GameManager.Instance at once. Values are written to
 * PlayerPrefs only when exit runs, whether from its button or from the Escape or back-quote key.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class Settings : ScreenManager {

	public GameObject helpScreen;
	private Slider Volume;
	private Toggle Mute;
	private Toggle Music;
	private Toggle Sound;
	private Toggle Deste1;
	private Toggle Deste2;
	private Toggle Deste3;
	private Toggle Deste4;
	

	void Start () {
	
		getLanguage();
		
		helpScreen.transform.Find("HelpImage").transform.Find("Text1").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("Help1");
		helpScreen.transform.Find("HelpImage").transform.Find("Text2").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("Help2");
		helpScreen.transform.Find("HelpImage").transform.Find("OKButton").transform.Find("Text").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("CSPCreateButton");
		
		gameObject.transform.Find("Başlık").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("SettingBaslik");

		gameObject.transform.Find("Sesler").gameObject.transform.Find("SliderText").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("SettingAlt2");
		Volume = gameObject.transform.Find("Sesler").gameObject.transform.Find("VolumeSlider").gameObject.GetComponent<Slider>();
		Mute = gameObject.transform.Find("Sesler").gameObject.transform.Find("SesToggle").gameObject.GetComponent<Toggle>();
		Mute.transform.Find("Label").GetComponent<Text>().text = languageManager.GetTextValue("SettingAlt1");
		Music = gameObject.transform.Find("Sesler").gameObject.transform.Find("MusicToggle").gameObject.GetComponent<Toggle>();
		Music.transform.Find("Label").GetComponent<Text>().text = languageManager.GetTextValue("SettingAlt4");
		Sound = gameObject.transform.Find("Sesler").gameObject.transform.Find("OyunSesi").gameObject.GetComponent<Toggle>();
		Sound.transform.Find("Label").GetComponent<Text>().text = languageManager.GetTextValue("SettingAlt5");
		
		gameObject.transform.Find("Desteler").gameObject.transform.Find("DestelerText").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("SettingAlt3");
		Deste1 = gameObject.transform.Find("Desteler").gameObject.transform.Find("Deste1").gameObject.GetComponent<Toggle>();
		Deste2 = gameObject.transform.Find("Desteler").gameObject.transform.Find("Deste2").gameObject.GetComponent<Toggle>();
		Deste3 = gameObject.transform.Find("Desteler").gameObject.transform.Find("Deste3").gameObject.GetComponent<Toggle>();
		Deste4 = gameObject.transform.Find("Desteler").gameObject.transform.Find("Deste4").gameObject.GetComponent<Toggle>();
		// The version label joins a localized caption with GameManager.Settings.VERSION.
		gameObject.transform.Find("Version").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("SettingAlt8") + " : " + GameManager.Settings.VERSION;
		
		Volume.value = GameManager.Settings.Volume;
		Mute.isOn = GameManager.Settings.Mute;
		Music.isOn = GameManager.Settings.Music;
		Sound.isOn = GameManager.Settings.Sound;
		
		// Only the values 1 to 4 turn a deck toggle on; any other stored value leaves every deck
		// toggle as the scene set it.
		switch (GameManager.Settings.Deste) {
		case 1 :
			Deste1.isOn=true;
			break;
		case 2 :
			Deste2.isOn=true;
			break;
		case 3 :
			Deste3.isOn=true;
			break;
		case 4 :
			Deste4.isOn=true;
			break;
			
		}

	}

	void Update () {

		if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Escape)) {
			exit();
		}
	}


	public void exit() {
		
		// Every setting is saved before the scene changes, so the values changed on this screen
		// persist.
		PlayerPrefs.SetFloat("Volume", GameManager.Settings.Volume);
		// Booleans are stored as strings: "E" for true and an empty string for false.
		PlayerPrefs.SetString("Mute", GameManager.Settings.Mute?"E":string.Empty);
		PlayerPrefs.SetString("Music", GameManager.Settings.Music?"E":string.Empty);
		PlayerPrefs.SetString("Sound", GameManager.Settings.Sound?"E":string.Empty);
		PlayerPrefs.SetInt("Deste", GameManager.Settings.Deste);
		PlayerPrefs.Save();
		
		GameManager.Instance.Scene = SCENES.INTRO;
		GameManager.Instance.changeScene();
		
	}
	
	public void HelpGame() {
		
		helpScreen.SetActive(true);
	}
	
	public void HelpExit() {
		helpScreen.SetActive(false);
	}

	/// <summary>
	/// Both stores the slider value and applies it immediately, so the change is heard before the
	/// screen is left.
	/// </summary>
	public void SetVolume() {
		GameManager.Settings.Volume = Volume.value;
		GameManager.Instance.SetVolume(Volume.value);
	}

	public void SetMusic() {
		GameManager.Settings.Music = Music.isOn;
		// Turning music on starts the intro music; turning it off stops it.
		if (Music.isOn)
			GameManager.Instance.PlayIntroMusic();
		else
			GameManager.Instance.StopMusic();
		
	}

	public void SetMute() {
		GameManager.Settings.Mute = Mute.isOn;
		// Mute is applied to the music at once as well as being stored.
		GameManager.Instance.MuteMusic(Mute.isOn);
	}

	/// <summary>
	/// Only the setting is updated here; no sound is started or stopped.
	/// </summary>
	public void SetSound() {
		GameManager.Settings.Sound = Sound.isOn;
	}

	/// <summary>
	/// index is stored as given, without a range check; Start recognizes only 1 to 4 when it
	/// restores the toggles.
	/// </summary>
	public void SetDeste(int index) {
		GameManager.Settings.Deste = index;
	}
}
