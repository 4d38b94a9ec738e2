/*
 * Runs the main menu. It connects to Photon on the first Update, refreshes the online player
 * counts every frame while connected, and fills a leaderboard panel from a web request. setupScene
 * localizes the panel headings, freezes the ilan panel's physics and starts the download. When the
 * response arrives without error, the panel is released and ParseScores fills up to four
 * leaderboard slots, then shows either a Unity ad or a StartApp banner. Quitting disconnects and
 * closes the application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using SmartLocalization;
using MiniJSON;
using UnityEngine.Advertisements;
using models;
using StartApp;
using Hashtable = ExitGames.Client.Photon.Hashtable;


public class MenuManager : MonoBehaviour {

	LanguageManager languageManager;
	List<SmartCultureInfo> availableLanguages;
	string culture;
	public GameObject masa;
	public GameObject ilan;
	private GameObject itemsHolder;
	Transform transItemsHolder;
	
	/// <summary>
	/// Holds the response text passed from WaitForRequest to ParseScores.
	/// </summary>
	string result;
	/// <summary>
	/// AutoConnect is set in Start, so Update connects exactly once, after which ConnectInUpdate
	/// stays false.
	/// </summary>
	bool AutoConnect;
	bool ConnectInUpdate = true;
	
	// Use this for initialization
	void Start () {
		getLanguage();
		PhotonNetwork.autoJoinLobby = true;
		AutoConnect=true;
		if (PhotonNetwork.connected){
			PhotonNetwork.Disconnect();
		}

		setupScene();
	}
	
	private void Update()
	{
		if (ConnectInUpdate && AutoConnect && !PhotonNetwork.connected)
		{
			ConnectInUpdate = false;
			Hashtable hash =new Hashtable();
			hash.Add("Avatar",GameManager.Settings.Avatar);
			hash.Add("System",GameManager.Settings.SYSTEM);
			PhotonNetwork.SetPlayerCustomProperties(hash);
			PhotonNetwork.ConnectUsingSettings(GameManager.Settings.VERSION.Substring(2,1));
			PhotonNetwork.playerName=GameManager.Settings.UserId;

		}
		if(PhotonNetwork.connected){
			ilan.transform.Find("OnlinePlayers").gameObject.SetActive(true);
			ilan.transform.Find("ActiveOnlines").gameObject.SetActive(true);
			// Both counts are read again every frame, so the labels follow the server totals while
			// connected.
			int currentOnlines = PhotonNetwork.countOfPlayers;
			ilan.transform.Find("OnlinePlayers").transform.Find("OnlineCount").GetComponent<Text>().text=currentOnlines.ToString();
			int currentActiveOnlines = PhotonNetwork.countOfPlayersInRooms;
			ilan.transform.Find("ActiveOnlines").transform.Find("ActiveOnlineCount").GetComponent<Text>().text=currentActiveOnlines.ToString();
		}
		if (Input.GetKeyDown (KeyCode.BackQuote) || Input.GetKeyDown (KeyCode.Escape)) {
			
			exit ();
		}
	}

	public void exit(){
		PhotonNetwork.Disconnect();
		Application.Quit ();
	}
	private void setupScene(){
		try {
			// The panel stays kinematic until the scores load; WaitForRequest turns physics back
			// on.
			ilan.GetComponent<Rigidbody2D>().isKinematic=true;
			ilan.transform.Find("Gunlukler").transform.Find("GunlukBaslik").GetComponent<Text>().text = languageManager.GetTextValue("Siralama1");
			ilan.transform.Find("Ayliklar").transform.Find("AylikBaslik").GetComponent<Text>().text = languageManager.GetTextValue("Siralama2");
			ilan.transform.Find("Yilliklar").transform.Find("YillikBaslik").GetComponent<Text>().text = languageManager.GetTextValue("Siralama3");
			ilan.transform.Find("Onlines").transform.Find("OnlineBaslik").GetComponent<Text>().text = languageManager.GetTextValue("Siralama4");
			ilan.transform.Find("OnlinePlayers").transform.Find("OnlinePlayerBaslik").GetComponent<Text>().text = languageManager.GetTextValue("Siralama5");
			ilan.transform.Find("ActiveOnlines").transform.Find("ActiveOnlineBaslik").GetComponent<Text>().text = languageManager.GetTextValue("Siralama6");

			// Creates a root object tagged Items that holds a hidden masa instance at the origin.
			itemsHolder = new GameObject ("Items");
			itemsHolder.tag = "Items";
			transItemsHolder = itemsHolder.transform;
			GameObject card = (GameObject)Instantiate (masa, new Vector3(0.0f,0.0f,0.0f),  Quaternion.identity);
			Transform cardTransform = card.transform;
			cardTransform.SetParent (transItemsHolder);
			card.GetComponent<SpriteRenderer>().enabled=false;

			StartCoroutine(ScorOku());
		} catch (ExitGUIException)
		{
			
		}
	}

	private IEnumerator ScorOku()
	{
		// GetScores starts the request coroutine and returns at once, so this coroutine does not
		// wait for the result.
		WWW www = GetScores(GameManager.WebUrl.SIRALAMA_GET, onComplete);
		yield return null;
	}
	
	public WWW GetScores(string url, Action onComplete)
	{
		var w = new WWW(url);
		StartCoroutine(WaitForRequest(w, onComplete));
		return w;
	}
	
	private IEnumerator WaitForRequest(WWW www, Action onComplete)
	{
		// Yielding a WWW resumes the coroutine once the download finishes.
		yield return www;
		
		// check for errors
		if (www.error == null)
		{
			// Only a successful response reaches here. On error the panel stays frozen, and
			// neither scores nor ads follow.
			ilan.GetComponent<Rigidbody2D>().isKinematic=false;
			result = www.text;
			onComplete();
		}

		yield break;
	}
	
	
	private void onComplete()
	{
		ParseScores();
	}
	
	private void ParseScores()
	{
		
		// MiniJSON returns integers as long, hence the long casts below. A response that is not a
		// JSON object gives null, which skips all four slots but still reaches the ad step.
		Dictionary<string,object> dict = Json.Deserialize(result) as Dictionary<string, object>;
		
		if (dict != null) 
		{
			// Each of the four blocks reads a value, an optional name, a system and an avatar, and
			// shows its slot only when the value is not the text "null". The displayed name is the
			// value itself when it has at most 12 characters, else the name field, else the
			// localized "User" text. For example, a 5-character value is shown directly, while a
			// 20-character value with a name shows the name.
			string Siralama1  =  (string)dict["gunluk"];
			string Siralama1Name  =  (string)dict["gunlukName"];
			// A null system or avatar value falls back to 0.
			long Siralama1System = dict["gunlukSystem"]!=null? (long)dict["gunlukSystem"]:0;
			long Siralama1Avatar = dict["gunlukAvatar"]!=null? (long)dict["gunlukAvatar"]:0;

			if(!Siralama1.Equals("null")){
				string finalUserName=string.Empty;
				if(Siralama1.Length<=12){
					finalUserName=Siralama1;
				}else if(Siralama1Name!=null){
					finalUserName=Siralama1Name;
				}else{
					finalUserName=languageManager.GetTextValue("User");
				}

				ilan.transform.Find("Gunlukler").gameObject.SetActive(true);
				ilan.transform.Find("Gunlukler").transform.Find("Gunluk").GetComponent<Text>().text = finalUserName;
				ilan.transform.Find("Gunlukler").transform.Find("GunlukAvatar").GetComponent<Image>().sprite = Gamer.SpriteSec((int)Siralama1Avatar);
				// The flag sprite is picked by index from all the sprites in the GameItems
				// resource, using findBayrakNo.
				ilan.transform.Find("Gunlukler").transform.Find("GunlukBayrak").GetComponent<Image>().sprite=Resources.LoadAll<Sprite>("GameItems")[findBayrakNo((int)Siralama1System)];
			}

			string Siralama2 = (string)dict["aylik"] ;
			string Siralama2Name  =  (string)dict["aylikName"];
			long Siralama2System = dict["aylikSystem"]!=null? (long)dict["aylikSystem"]:0;
			long Siralama2Avatar = dict["aylikAvatar"]!=null? (long)dict["aylikAvatar"]:0;
			
			if(!Siralama2.Equals("null")){
				string finalUserName=string.Empty;
				if(Siralama2.Length<=12){
					finalUserName=Siralama2;
				}else if(Siralama2Name!=null){
					finalUserName=Siralama2Name;
				}else{
					finalUserName=languageManager.GetTextValue("User");
				}
				
				ilan.transform.Find("Ayliklar").gameObject.SetActive(true);
				ilan.transform.Find("Ayliklar").transform.Find("Aylik").GetComponent<Text>().text = finalUserName;
				ilan.transform.Find("Ayliklar").transform.Find("AylikAvatar").GetComponent<Image>().sprite = Gamer.SpriteSec((int)Siralama2Avatar);
				ilan.transform.Find("Ayliklar").transform.Find("AylikBayrak").GetComponent<Image>().sprite=Resources.LoadAll<Sprite>("GameItems")[findBayrakNo((int)Siralama2System)];
			}
			
			string Siralama3 = (string)dict["score"] ;
			string Siralama3Name  =  (string)dict["name"];
			long Siralama3System = dict["system"]!=null? (long)dict["system"]:0;
			long Siralama3Avatar = dict["avatar"]!=null? (long)dict["avatar"]:0;
			
			if(!Siralama3.Equals("null")){
				string finalUserName=string.Empty;
				if(Siralama3.Length<=12){
					finalUserName=Siralama3;
				}else if(Siralama3Name!=null){
					finalUserName=Siralama3Name;
				}else{
					finalUserName=languageManager.GetTextValue("User");
				}
				
				ilan.transform.Find("Yilliklar").gameObject.SetActive(true);
				ilan.transform.Find("Yilliklar").transform.Find("Yillik").GetComponent<Text>().text = finalUserName;
				ilan.transform.Find("Yilliklar").transform.Find("YillikAvatar").GetComponent<Image>().sprite = Gamer.SpriteSec((int)Siralama3Avatar);
				ilan.transform.Find("Yilliklar").transform.Find("YillikBayrak").GetComponent<Image>().sprite=Resources.LoadAll<Sprite>("GameItems")[findBayrakNo((int)Siralama3System)];
			}
			
			
			string Siralama4 = (string)dict["online"] ;
			string Siralama4Name  =  (string)dict["onlineName"];
			long Siralama4System = dict["onlineSystem"]!=null? (long)dict["onlineSystem"]:0;
			long Siralama4Avatar = dict["onlineAvatar"]!=null? (long)dict["onlineAvatar"]:0;
			
			if(!Siralama4.Equals("null")){
				string finalUserName=string.Empty;
				if(Siralama4.Length<=12){
					finalUserName=Siralama4;
				}else if(Siralama4Name!=null){
					finalUserName=Siralama4Name;
				}else{
					finalUserName=languageManager.GetTextValue("User");
				}
				
				ilan.transform.Find("Onlines").gameObject.SetActive(true);
				ilan.transform.Find("Onlines").transform.Find("Online").GetComponent<Text>().text = finalUserName;
				ilan.transform.Find("Onlines").transform.Find("OnlineAvatar").GetComponent<Image>().sprite =Gamer.SpriteSec((int)Siralama4Avatar);
				ilan.transform.Find("Onlines").transform.Find("OnlineBayrak").GetComponent<Image>().sprite=Resources.LoadAll<Sprite>("GameItems")[findBayrakNo((int)Siralama4System)];
			}

			 

		}
		
		// A positive unityAds setting shows one Unity ad; otherwise a StartApp banner is added at
		// the top.
		if(GameManager.Settings.unityAds>0){
			StartCoroutine(showAdWhenReady());
		}else{
			StartAppWrapper.addBanner(StartAppWrapper.BannerType.AUTOMATIC,StartAppWrapper.BannerPosition.TOP);
		}
		
	}
	
	IEnumerator showAdWhenReady() {
		while (!Advertisement.IsReady())
			yield return null;
		// Resetting unityAds to 0 means a later ParseScores shows the banner instead of another
		// ad.
		GameManager.Settings.unityAds=0;
		Advertisement.Show();
	}
	private int findBayrakNo(int _bayrak){
		// Maps system values 1, 2 and 3 to sprite indices 61, 62 and 63; any other value,
		// including the default 0, gives 60.
		int bayrak=60;
		switch (_bayrak) {
		case 1:
			bayrak=61;
			break;
		case 2:
			bayrak=62;
			break;
		case 3:
			bayrak=63;
			break;
		}
		return bayrak;
	}

	private void getLanguage(){
		languageManager = LanguageManager.Instance;
		// A supported system language is used directly. Otherwise only Turkish devices switch, to
		// tr-TR if it is among the supported languages, and all others keep the current language.
		SmartCultureInfo systemFirstLanguage = languageManager.GetSupportedSystemLanguage();
		if(systemFirstLanguage!=null){
			languageManager.ChangeLanguage(systemFirstLanguage);
		}else{
		if(languageManager.NumberOfSupportedLanguages > 0)
		{
			availableLanguages = languageManager.GetSupportedLanguages();
		}
		
		culture = Application.systemLanguage.ToString();

			string defaultLanguage = "en-US";
			if(culture!=null && culture.Equals("Turkish")){
				defaultLanguage="tr-TR";
			}
			
			// en-US needs no search, so the loop runs only for tr-TR.
			if(!defaultLanguage.Equals("en-US")){
				foreach(SmartCultureInfo cultureInfo in availableLanguages){
					if(cultureInfo.languageCode.Equals(defaultLanguage)){
						languageManager.ChangeLanguage(cultureInfo);
						break;
					}
				}
			}
		}
	}

}
