/*
 * Shows one of four leaderboards as rows under this object's RectTransform. ScorOku removes the
 * existing rows, shows KumSaati and requests SCORES_GET with the current scoreMode appended.
 * WaitForRequest1 stores the body in result, and ParseScores decodes it with MiniJSON as a list of
 * dictionaries, creating one ScoreEntry per item. OnSagButtonPressed cycles scoreMode through 1,
 * 2, 3, 4 and back to 1, and does nothing while a request is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;
using SmartLocalization;

public class ScoreManager : ScreenManager {

	public GameObject scoreBackgroundPanel;
	public GameObject KumSaati;
	public GameObject ScoreEntry;
	GameObject Message;
	GameObject baslik;
	GameObject altBaslik;


	int scoreMode;
	bool showed;
	string result = string.Empty;

	void Start () {

		getLanguage();
		
		// Mode 1 is the board shown first each time the screen opens.
		scoreMode = 1;
		baslik = scoreBackgroundPanel.transform.Find("Baslik").gameObject;
		baslik.GetComponent<Text>().text = languageManager.GetTextValue("ScoreBaslik");
		altBaslik = scoreBackgroundPanel.transform.Find("AltBaslik").gameObject;
		Message = scoreBackgroundPanel.transform.Find("MessageText").gameObject;
		
		StartCoroutine(ScorOku());
		
		
	}
	
	
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Escape))
		{
			exit();
		}

	}
	
	public void exit() {

		
		GameManager.Instance.Scene=SCENES.INTRO;
		GameManager.Instance.changeScene();
		
		
	}

	public void OnSagButtonPressed() {
		if (!KumSaati.activeSelf) {
			scoreMode++;
			// Example: from mode 4 the next press wraps to mode 1.
			if (scoreMode>4) scoreMode=1;
			StartCoroutine(ScorOku());
		}
	}

	IEnumerator ScorOku() {
		KumSaati.SetActive(true);
		
		altBaslik.GetComponent<Text>().text = string.Empty;
		// Every current row is destroyed before the new request is made; Unity carries out Destroy
		// at the end of the frame.
		foreach (Transform children in transform) {
			Destroy(children.gameObject);
		}
		
		WWW www = GetScores1(GameManager.WebUrl.SCORES_GET+scoreMode, onComplete);
		yield return null;		
	}
	
	public WWW GetScores1(string url, System.Action onComplete) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest1(www, onComplete));
		return www;
	}
	
	IEnumerator WaitForRequest1(WWW www, System.Action onComplete) {
		yield return www;
		KumSaati.SetActive(false);
		if (www.error == null) {
			Message.GetComponent<Text>().text = string.Empty;
			result = www.text;
			onComplete();
		} else {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
		}
	}
	
	void onComplete() {
		ParseScores();
	}
	
	void ParseScores() {

		var jsonObj = Json.Deserialize(result) as List<object>;
		if (jsonObj != null)
		{
		
			RectTransform rt = transform.GetComponent<RectTransform>();
			
			int count = jsonObj.Count;
			
			// With fewer than 250 rows only modes 1 and 4 get a subtitle (ScoreAltBaslik5 or
			// ScoreAltBaslik6); modes 2 and 3 keep the empty text set in ScorOku. With 250 or more
			// rows the key is built from the mode, so mode 3 gives ScoreAltBaslik3.
			if (count<250) {
				if (scoreMode==1) {
					altBaslik.GetComponent<Text>().text = languageManager.GetTextValue("ScoreAltBaslik5");
				}
				else if (scoreMode==4) {
					altBaslik.GetComponent<Text>().text = languageManager.GetTextValue("ScoreAltBaslik6");
				}
			}
			else {
				altBaslik.GetComponent<Text>().text = languageManager.GetTextValue("ScoreAltBaslik" + scoreMode);
			}
			
			// Each row takes 21 units of height, so 40 rows make the content 840 tall; the width
			// is kept.
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, 21*count);
			
			int i =0;
			foreach (Dictionary<string, System.Object> obj in jsonObj) {
				
				string userId = (string) obj["userId"];
				string name = (string) obj["name"];
				string score1 = (string) obj["score1"];
				// MiniJSON returns whole numbers as long, so system is cast to long while the
				// other three fields are cast to string.
				long system = (long) obj["system"];
				string x = string.Empty;
				// Ids of up to 12 characters are shown as they are. Longer ids fall back to the
				// name field, or to the localized "User" text when the name is null.
				if (userId.Length<=12) {
					x = userId;
				}
				else {
					if (name!=null) {
						x = name;
					}
					else {
						x = languageManager.GetTextValue("User");
					}
				}
				
				GameObject t = Instantiate(ScoreEntry);
				t.transform.SetParent(transform,false);				
				
				// Rows are numbered from 1 in the order the server sent them.
				t.transform.Find("No").GetComponent<Text>().text = (++i).ToString();
				int rs = 18;
				// system selects a sprite index in the GameItems sheet: 0, 1, 2 and 3 give 18, 19,
				// 21 and 22, and any other value keeps 18.
				switch (system) {
				case 0: rs = 18; break;
				case 1: rs = 19; break;
				case 2: rs = 21; break;
				case 3: rs = 22; break;
				}
				
				Sprite[] allSprites = Resources.LoadAll<Sprite> ("GameItems");
				t.transform.Find("Bayrak").GetComponent<Image>().sprite = allSprites [rs];
				t.transform.Find("Name").GetComponent<Text>().text = x;
				t.transform.Find("Score").GetComponent<Text>().text = score1;
				
				// Rows belonging to the current user are drawn in blue.
				if (userId.Equals(GameManager.Settings.UserId)) {
					t.transform.Find("No").GetComponent<Text>().color = Color.blue;
					t.transform.Find("Name").GetComponent<Text>().color = Color.blue;
					t.transform.Find("Score").GetComponent<Text>().color = Color.blue;
				}
			}
		}
		
	}



}
