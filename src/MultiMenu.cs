/*
 * Drives the multiplayer menu screen. On start it closes any open Photon connection, fills the
 * localized labels, and either enables the card-help toggle or shows the award button in its
 * place. The button handlers switch GameManager scenes. showAward plays a rewarded ad through a
 * polling coroutine, and when the ad finishes its callback unlocks the toggle and saves the
 * unlocked count to PlayerPrefs. The card-help flag in GameManager.Settings is reset to false on
 * every Start and afterwards follows the toggle through SetCardHelpOnOff.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using SmartLocalization;
using UnityEngine.Advertisements;

public class MultiMenu : ScreenManager {

	public GameObject helpScreen;
	GameObject userButton;
	string userId;
	GameObject cardHelpToggle;
	GameObject award;
	GameObject Message;
	string result = null;

	void Start () {

		// getLanguage must run first, because every label below reads from the languageManager it
		// assigns.
		getLanguage();

		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect();

		}

		helpScreen.transform.Find("HelpImage").transform.Find("Text1").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("HelpGame1");

		helpScreen.transform.Find("HelpImage").transform.Find("OKButton").transform.Find("Text").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("CSPCreateButton");
		
		userButton = gameObject.transform.Find("UserButton").gameObject;
		userId = GameManager.Settings.UserId;
		// An empty id, or one longer than 12 characters, counts as not logged in and shows the
		// login caption; Login applies the same test to pick its target scene.
		userButton.transform.Find("Text").gameObject.GetComponent<Text>().text = (userId.Equals(string.Empty) || userId.Length > 12) ? languageManager.GetTextValue("CSPLoginButton") : userId;

		gameObject.transform.Find("CreateButton").gameObject.transform.Find("Text").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("MMMessage1");

		gameObject.transform.Find("JoinButton").gameObject.transform.Find("Text").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("MMMessage2");
		
		Message = gameObject.transform.Find("MessageText").gameObject;
		
		// The flag starts off each time this screen opens, whatever state the toggle is in.
		GameManager.Settings.cardHelpOdul = false;
		
		award = gameObject.transform.Find("Award").gameObject;
		cardHelpToggle = gameObject.transform.Find("HelpToggle").gameObject;
		cardHelpToggle.transform.Find("Label").GetComponent<Text>().text = languageManager.GetTextValue("CardHelp1");

		cardHelpToggle.SetActive(true);
		// With no stored unlocks (count 0 or below) the toggle is disabled and its label is drawn
		// at half alpha, and the award button is shown so an ad can unlock it.
		if (GameManager.Settings.cardHelpOdulCount<=0) {
			award.SetActive(true);
			cardHelpToggle.GetComponent<Toggle>().enabled = false;
			cardHelpToggle.transform.Find("Label").GetComponent<Text>().color = new Color(0,0,0,0.5f);
		}
		else {
			award.SetActive(false);
			cardHelpToggle.GetComponent<Toggle>().enabled = true;
			cardHelpToggle.transform.Find("Label").GetComponent<Text>().color = new Color(0,0,0,1);
		}

	}

	void Update () {

		if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Escape)) {
			exit();
		}

	}

	public void exit() {


		GameManager.Instance.Scene = SCENES.INTRO;
		GameManager.Instance.changeScene();
		
	}

	public void HelpGame() {
		
		helpScreen.SetActive(true);
	}

	public void HelpExit() {
		helpScreen.SetActive(false);
	}


	public void CreateGame() {

		GameManager.Instance.Scene = 8;
		GameManager.Instance.changeScene();

	}

	public void JoinGame() {

		GameManager.Instance.Scene = 9;
		GameManager.Instance.changeScene();
	}

	public void Login() {
		
		// Records scene 2 as the scene to return to before switching.
		GameManager.Instance.OldScene = 2;
		// Same rule as the label in Start: no usable id goes to scene 6, otherwise scene 7.
		GameManager.Instance.Scene = (userId.Equals(string.Empty) || userId.Length > 12) ? 6 : 7;
		GameManager.Instance.changeScene();
		
	}

	public void showAward() {
		Message.GetComponent<Text>().text = string.Empty;
		showAd();
	}

	void showAd() {

		StartCoroutine(showAdWhenReady("rewardedVideo"));

	}

	IEnumerator showAdWhenReady(string zone = "") {
		// An empty zone name becomes null before it is passed to Advertisement.IsReady and Show.
		if (string.Equals(zone,string.Empty)) zone = null;
		// Checks once per frame until an ad for the zone is ready; there is no time limit, so the
		// coroutine keeps waiting while no ad is available.
		while (!Advertisement.IsReady(zone))
			yield return null;

		ShowOptions options = new ShowOptions();
		options.resultCallback = AdCallBackHandler;

		Advertisement.Show(zone, options);
	}

	void AdCallBackHandler(ShowResult result)
	{
		switch(result)
		{
		case ShowResult.Finished:
			// A finished ad sets the count to 1 rather than adding to it and saves it, so the next
			// Start keeps the toggle enabled; the lines below undo what Start did when the count
			// was 0.
			GameManager.Settings.cardHelpOdulCount = 1;
			GameManager.Settings.unityAds = -1;
			
			PlayerPrefs.SetInt("CardHelpOdulCount", GameManager.Settings.cardHelpOdulCount);
			PlayerPrefs.Save();
			award.SetActive(false);
			cardHelpToggle.GetComponent<Toggle>().enabled = true;
			cardHelpToggle.transform.Find("Label").GetComponent<Text>().color = new Color(0,0,0,1);
			
			break;
			
		// A failed ad only shows the generic System1 message; a skipped ad changes nothing.
		case ShowResult.Failed:
			Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
			break;
			
		case ShowResult.Skipped:
			break;
		}
	}

	public void SetCardHelpOnOff() {


		if (cardHelpToggle.GetComponent<Toggle>().isOn) {
			GameManager.Settings.cardHelpOdul = true;
		}
		else {
			GameManager.Settings.cardHelpOdul = false;
		}

	}
	
}
