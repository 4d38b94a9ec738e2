/*
 * Runs the single-player game screen. On start it localises the pause dialog, spawns the table
 * prefab under a new "Items" holder, and subscribes to score-change and game-end events. Score
 * events refresh the two score labels and, with four players, move them according to the table's
 * sonAlan value. At game end it lays out the result panel, advances the rate-prompt counter, and
 * chains web requests: a score upload (or a plain score fetch when the net result is zero), then
 * ratings. Each response handler stores the body in the shared result field, and its callback
 * parses that field at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MiniJSON;
using SmartLocalization;
using System.Collections.Generic;
using StartApp;

public class SingleGameManager : MonoBehaviour,IListener {

	/// <summary>
	/// Set by getLanguage at the top of Start. Every localised text below reads through it, so
	/// getLanguage must run before any other setup step.
	/// </summary>
	private LanguageManager languageManager = null;
	/// <summary>
	/// Filled only when the system language is not directly supported. It is then walked by the
	/// fallback loop in getLanguage.
	/// </summary>
	private List<SmartCultureInfo> availableLanguages;
	private string culture;

	public GameObject masa;

	/// <summary>
	/// Overwritten in setupScene with the "ScoreLimit" child's Text, so any inspector value is
	/// replaced.
	/// </summary>
	[HideInInspector]
	public Text scoreLimit;
	/// <summary>
	/// Hidden in Start and shown in setGameEnd. Its "SonucImage" children receive the title, the
	/// total score and the rating texts.
	/// </summary>
	public GameObject sonucScreen;
	public GameObject pauseScreen;

	/// <summary>
	/// Shown just before the score upload starts. It is hidden when that upload or the score fetch
	/// answers.
	/// </summary>
	public GameObject KumSaati;

	GameObject  sesButton;

	GameObject singleMasa = null;
	Masa masaBehavior;

	GameObject itemsHolder = null;
	Transform transItemsHolder;

	/// <summary>
	/// Chooses what exit does: open the pause dialog while false, or leave the scene once true.
	/// </summary>
	bool gameEnd;

	Transform kupa;
	Transform maca;

	Text kupaScore;
	Text macaScore;

	/// <summary>
	/// Net result sent with the score upload. If the upload fails, it is kept in offlineSonuc and
	/// counted toward the next upload.
	/// </summary>
	int winLose;
	/// <summary>
	/// Raw body of the most recent successful response. The requests run one after another, so each
	/// parser reads the body its own request wrote.
	/// </summary>
	string result;

	// Use this for initialization
	void Start () {
		// Must come first because the pause texts and setupScene look strings up through
		// languageManager.
		getLanguage ();

		sesButton = gameObject.transform.Find ("SesButton").gameObject;
		// The icon index into the "GameItems" sprite sheet is chosen by the mute flag. setVolume
		// repeats this after toggling.
		sesButton.GetComponent<Image> ().sprite = GameManager.Settings.Mute ? Resources.LoadAll<Sprite> ("GameItems") [28] : Resources.LoadAll<Sprite> ("GameItems") [27];
		pauseScreen.transform.Find ("PauseImage").transform.Find ("Baslik").GetComponent<Text> ().text = languageManager.GetTextValue ("QuitBaslik"); 
		pauseScreen.transform.Find ("PauseImage").transform.Find ("OKButton").transform.Find ("Text").GetComponent<Text> ().text = languageManager.GetTextValue ("QuitYes"); 
		pauseScreen.transform.Find ("PauseImage").transform.Find ("CancelButton").transform.Find ("Text").GetComponent<Text> ().text = languageManager.GetTextValue ("QuitNo"); 
		sonucScreen.SetActive (false);
		pauseScreen.SetActive (false);

		setupScene ();

		// The banner stays off during play. exit and setGameEnd add it back.
		StartAppWrapper.removeBanner (StartAppWrapper.BannerPosition.TOP);
	}

	public void setVolume(){
		// Flips mute, persists it as "E" for muted or an empty string for sound on, saves, then
		// refreshes the icon and the music.
		GameManager.Settings.Mute = ! GameManager.Settings.Mute;

		if (GameManager.Settings.Mute) {
			PlayerPrefs.SetString ("Mute", "E");
		} else {
			PlayerPrefs.SetString ("Mute", string.Empty);
		}
		PlayerPrefs.Save ();

		sesButton.GetComponent<Image> ().sprite = GameManager.Settings.Mute ? Resources.LoadAll<Sprite> ("GameItems") [28] : Resources.LoadAll<Sprite> ("GameItems") [27];
		GameManager.Instance.MuteMusic (GameManager.Settings.Mute);
	}

	void Update () {
		// Escape key on Android or `
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.BackQuote))
		{
			// Same path as the on-screen exit button.
			exit();
		}

	}

    public void exit()
    {
        // The banner is added on every exit. While the game is running, the pause dialog opens;
        // its Cancel removes the banner again, and its OK leaves the scene.
        StartAppWrapper.addBanner(StartAppWrapper.BannerType.AUTOMATIC, StartAppWrapper.BannerPosition.TOP);
        if (!gameEnd)
        {
            pauseScreen.SetActive(true);
            GameManager.Instance.Pause = true;
        }
        else
        {
            GameManager.Instance.Scene = 1;
            GameManager.Instance.changeScene();
        }
    }

	void setupScene(){

		gameEnd = false;
		// Charging a loss up front and saving it means an abandoned game leaves offlineSonuc one
		// lower. setGameEnd adds the 1 back before computing the result.
		GameManager.Settings.offlineSonuc--;
		PlayerPrefs.SetInt ("offlineSonuc",GameManager.Settings.offlineSonuc);
		PlayerPrefs.Save ();

		winLose = 0;

		GameManager.Settings.isMultiplayer = false;

		scoreLimit = transform.Find ("ScoreLimit").GetComponent<Text> ();
		scoreLimit.text = languageManager.GetTextValue ("CSPScoreLimit") + " : " + GameManager.Settings.scoreLimit;
		kupa = transform.Find ("Kupa").transform;
		kupaScore = kupa.Find ("KupaScore").GetComponent<Text> ();
		maca = transform.Find ("Maca").transform;
		macaScore = maca.Find ("MacaScore").GetComponent<Text> ();
		// The second label's start position depends on whether the table has 2 or 4 players. In
		// 4-player games OnEvent moves it later.
		if (GameManager.Settings.MaxPlayer == 2) {
			maca.position = new Vector3 (0.03f, 2.51f, 0f);
		} else {
			maca.position = new Vector3 (1.53f, 0f, 0f);
		}

		itemsHolder = new GameObject ("Items");
		itemsHolder.tag = "Items";
		transItemsHolder = itemsHolder.transform;

		// The table is parented under the fresh "Items" holder. Its Masa component is the source
		// for every score, seat and count read later.
		singleMasa = Instantiate(masa,new Vector3(0,0,0), Quaternion.identity) as GameObject;
		Transform tMasa = singleMasa.transform;
		tMasa.SetParent (transItemsHolder);
		masaBehavior = singleMasa.GetComponent<Masa> ();
		kupaScore.text = masaBehavior.KupaPuan.ToString ();
		macaScore.text = masaBehavior.MacaPuan.ToString ();

		// Registered only after masaBehavior and the labels exist, because OnEvent reads both.
		GameManager.Events.AddListener (EVENT_TYPE.GAME_SCORE_CHANGED,this);
		GameManager.Events.AddListener (EVENT_TYPE.GAME_END,this);
	}

	void setGameEnd(){

		StartAppWrapper.addBanner(StartAppWrapper.BannerType.AUTOMATIC, StartAppWrapper.BannerPosition.TOP);

		gameEnd = true;
		sonucScreen.SetActive (true);

		// The rate button appears only when rated is a multiple of 10 and Kupa is not behind.
		// Otherwise the counter advances and wraps past 1000 to 0; for example, 9 becomes 10, so
		// the next finished game can show the button.
		if (GameManager.Settings.rated % 10 == 0) {
			if ( masaBehavior.KupaPuan >= masaBehavior.MacaPuan ){
				sonucScreen.transform.Find ("SonucImage").transform.Find ("RateButton").gameObject.SetActive (true);
			}
		} else {
			GameManager.Settings.rated++;
			if ( GameManager.Settings.rated > 1000 ){
				GameManager.Settings.rated = 0;
			}
			PlayerPrefs.SetInt ("rated",GameManager.Settings.rated);
			PlayerPrefs.Save ();
		}

		// Hides the limit text and moves both score labels into the result panel's layout.
		transform.Find ("ScoreLimit").GetComponent<Text> ().enabled = false;
		transform.Find ("Kupa").transform.localPosition = new Vector3 (-56.4f, -90.4f, 0f);
		transform.Find ("Maca").transform.localPosition = new Vector3 (-56.4f, -91.2f, 0f);

		// Each seat is halved in size and placed in a 2x2 grid by index. Seat 0 also gets its
		// sprite colour reset to opaque white.
		for (int i = 0; i < masaBehavior.oyuncuSayisi; i++) {
			masaBehavior.gamers [i].transform.localScale = new Vector3 (0.5f, 0.5f, 1f);
			Vector3 target = sonucScreen.transform.position;
			switch (i) {
			case 0:
				masaBehavior.gamers [i].GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,1f);
				target = new Vector3 (-0.71f, 1.07f, 0f);
				break;
			case 1:
				target = new Vector3 (-0.71f, 0.25f, 0f);
				break;
			case 2:
				target = new Vector3 (0.01f, 1.07f, 0f);
				break;
			case 3:
				target = new Vector3 (0.01f, 0.25f, 0f);
				break;
			}
			masaBehavior.gamers [i].transform.position =  target;
		}


		// Order matters. The increment undoes setupScene's charge, ScoreYaz reads the value
		// synchronously up to its first yield, and only then is it reset to 0.
		GameManager.Settings.offlineSonuc++;
		PlayerPrefs.SetInt ("offlineSonuc", GameManager.Settings.offlineSonuc);
		PlayerPrefs.Save ();
		if (!GameManager.Settings.UserId.Equals (string.Empty) && !GameManager.Settings.UserId.Equals ("t")) {
			StartCoroutine (ScoreYaz ());
		}
		GameManager.Settings.offlineSonuc = 0;
		PlayerPrefs.SetInt ("offlineSonuc", GameManager.Settings.offlineSonuc);
		PlayerPrefs.Save ();

		GameManager.Settings.unityAds++;
		// A tie takes the same title as Kupa ahead, because the test is >=.
		sonucScreen.transform.Find ("SonucImage").transform.Find ("Baslik").GetComponent<Text> ().text = (masaBehavior.KupaPuan >= masaBehavior.MacaPuan) ? languageManager.GetTextValue ("MasaMessage2") : languageManager.GetTextValue ("MasaMessage6");  
	}

	/// <summary>
	/// Builds and sends the score upload. Everything before the final yield runs inside the
	/// StartCoroutine call in setGameEnd, so it sees offlineSonuc before the reset.
	/// </summary>
	IEnumerator ScoreYaz(){

		string userId = GameManager.Settings.UserId;
		string userName = (GameManager.Settings.deviceName.Equals(string.Empty)) ? GameManager.Settings.UserId : GameManager.Settings.deviceName;
		// The first two letters of the language enum name, for example "Turkish" becomes "Tu".
		string country = Application.systemLanguage.ToString().Substring(0,2);
		int avatar = GameManager.Settings.Avatar;
		int elSayisi = masaBehavior.elSayisi;
		// Example: a pending -1 from a failed loss upload plus a win (+1) gives 0, so nothing is
		// uploaded and only the total is fetched. A pending 0 plus a win gives winLose 1.
		if (GameManager.Settings.offlineSonuc + ((masaBehavior.KupaPuan >= masaBehavior.MacaPuan) ? 1:-1) > 0) { winLose = 1; }
		else if (GameManager.Settings.offlineSonuc + ((masaBehavior.KupaPuan >= masaBehavior.MacaPuan) ? 1:-1) < 0) { winLose = -1; }
		else { winLose = 0; getScore ();  yield break; }
		// Seat 0 minus seat 1, plus seat 2 minus seat 3 when there are four seats, taken as an
		// absolute value. For example, counts 1 and 3 give 2.
		int pistiSayisi = masaBehavior.gamers [0].pistiSayisi - masaBehavior.gamers [1].pistiSayisi;
		if (masaBehavior.oyuncuSayisi == 4) {
			pistiSayisi = pistiSayisi +  masaBehavior.gamers [2].pistiSayisi - masaBehavior.gamers [3].pistiSayisi;
		}
		pistiSayisi = Mathf.Abs (pistiSayisi);
		int doublePistiSayisi = masaBehavior.gamers [0].doublePistiSayisi - masaBehavior.gamers [1].doublePistiSayisi;
		if (masaBehavior.oyuncuSayisi == 4) {
			doublePistiSayisi = doublePistiSayisi +  masaBehavior.gamers [2].doublePistiSayisi - masaBehavior.gamers [3].doublePistiSayisi;
		}
		doublePistiSayisi = Mathf.Abs (doublePistiSayisi);
		int money = 0;
		string rakip = "Computer";
		int system = GameManager.Settings.SYSTEM;
		string version = GameManager.Settings.VERSION;
		int mode = 1;
		// Segments follow a fixed order that the server route depends on. Only the id and name are
		// escaped; the other values are numbers or fixed text.
		string url = GameManager.WebUrl.SCORE_SET + System.Uri.EscapeDataString(userId) + "/" + System.Uri.EscapeDataString(userName) + "/" + country + "/" + avatar + "/" + elSayisi + "/" + winLose + "/" + pistiSayisi + "/" + doublePistiSayisi + "/" +  money + "/" +  rakip + "/" + system + "/" + version + "/" + mode;

		KumSaati.SetActive (true);
		// PutScore1 returns at once. Its own coroutine waits for the response, hides the indicator
		// and continues the chain.
		PutScore1 (url, onComplete);
		yield return null;

	}

	void getScore(){
		GetScore (GameManager.WebUrl.SCORE_GET + System.Uri.EscapeDataString(GameManager.Settings.UserId), onCompleteScore);

	}

	public WWW GetScore(string url, System.Action onCompleteScore) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequestScores(www, onCompleteScore));
		return www;
	}

	IEnumerator WaitForRequestScores(WWW www, System.Action onCompleteScore) {
		// Resumes once the download finishes. On error only the indicator is hidden, and the total
		// and ratings stay unchanged.
		yield return www;

		KumSaati.SetActive (false);

		if (www.error == null) {
			result = www.text;
			onCompleteScore();
		} 
	}

	void onCompleteScore(){
		ParseUserScore ();
		StartCoroutine (getRatings ());
	}

	/// <summary>
	/// An empty score1 leaves the current total text in place.
	/// </summary>
	void ParseUserScore(){

		var dict = Json.Deserialize(result) as Dictionary<string, object>;
		if ( dict != null ){
			string score1 = (string)dict["score1"];
			if ( !score1.Equals(string.Empty) ){
				sonucScreen.transform.Find ("SonucImage").transform.Find ("ToplamPuan").GetComponent<Text> ().text =  score1;
			}
		}
	}

	WWW PutScore1(string url, System.Action onComplete) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest1(www, onComplete));
		return www;
	}

	/// <summary>
	/// On success the chain continues to ParseScoreUpdate and the ratings. On failure winLose
	/// replaces offlineSonuc, so a win of 1 stays pending and shows the "System1" message.
	/// </summary>
	IEnumerator WaitForRequest1(WWW www, System.Action onComplete) {
		yield return www;

		KumSaati.SetActive (false);

		if (www.error == null) {
			result = www.text;
			onComplete();
		} else {
			GameManager.Settings.offlineSonuc = this.winLose;
			PlayerPrefs.SetInt ("offlineSonuc", GameManager.Settings.offlineSonuc);
			PlayerPrefs.Save ();

			sonucScreen.transform.Find ("SonucImage").transform.Find ("Message").transform.GetComponent<Text> ().text = languageManager.GetTextValue ("System1"); 
	    }
	}

	void onComplete(){
		ParseScoreUpdate ();
		StartCoroutine (getRatings ());
	}

	void ParseScoreUpdate(){
		var dict = Json.Deserialize(result) as Dictionary<string, object>;
		if ( dict != null ){
			string score1 = (string)dict["score1"];
			if ( !score1.Equals(string.Empty) ){
				sonucScreen.transform.Find ("SonucImage").transform.Find ("ToplamPuan").GetComponent<Text> ().text =  score1;
			}
		}
	}

	IEnumerator getRatings () {
		// The ratings request starts one tenth of a second after the score result is shown.
		yield return new WaitForSeconds (.1f);
		GetRating1 (GameManager.WebUrl.RATING_GET + System.Uri.EscapeDataString(GameManager.Settings.UserId) + "/1", onCompleteRatings);
	}

	public WWW GetRating1(string url, System.Action onCompleteRatings) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequestRatings1(www, onCompleteRatings));
		return www;
	}

	/// <summary>
	/// No indicator handling here. A failed ratings request leaves the rating texts untouched.
	/// </summary>
	IEnumerator WaitForRequestRatings1(WWW www, System.Action onCompleteRatings) {
		yield return www;

		if (www.error == null) {
			result = www.text;
			onCompleteRatings();
		}
	}

	void onCompleteRatings(){
		ParseUserRatings ();
	}

	void ParseUserRatings(){

		var dict = Json.Deserialize(result) as Dictionary<string, object>;
		if ( dict != null ){  
			// MiniJSON yields whole numbers as long. A missing value becomes 0, and a 0 leaves the
			// matching text unchanged.
			long daily = (dict["daily"] != null) ? (long)dict["daily"] : 0;
			long monthly = (dict["monthly"] != null) ? (long)dict["monthly"] : 0;
			long yearly = (dict["yearly"] != null) ? (long)dict["yearly"] : 0;

			if ( daily != 0 ){
				sonucScreen.transform.Find ("SonucImage").transform.Find ("GunlukText").transform.GetComponent<Text> ().text = languageManager.GetTextValue ("Rating3") + " : " + daily; 
			} 
			if ( monthly != 0 ){
				sonucScreen.transform.Find ("SonucImage").transform.Find ("AylikText").transform.GetComponent<Text> ().text = languageManager.GetTextValue ("Rating2") + " : " + monthly;  
			} 
			if ( yearly != 0 ){
				sonucScreen.transform.Find ("SonucImage").transform.Find ("YillikText").transform.GetComponent<Text> ().text = languageManager.GetTextValue ("Rating1") + " : " + yearly;  
			} 
		} 
	}


	/// <summary>
	/// Pause is cleared before the scene changes, so the next scene does not start paused.
	/// </summary>
	public void OnPauseOKEvent () {
		GameManager.Instance.Pause = false;
		GameManager.Instance.Scene = SCENES.INTRO;
		GameManager.Instance.changeScene ();
	}

	public void OnPauseCancelEvent () {
		GameManager.Instance.Pause = false;
		pauseScreen.SetActive (false);
		StartAppWrapper.removeBanner(StartAppWrapper.BannerPosition.TOP);
		}

	/// <summary>
	/// Uses the same wrap as setGameEnd. After a click at 10 the counter is 11, so the prompt can
	/// reappear once it reaches 20.
	/// </summary>
	public void OnClickRating(){
		GameManager.Settings.rated++;
		if ( GameManager.Settings.rated > 1000 ){
			GameManager.Settings.rated = 0;
		}
		PlayerPrefs.SetInt ("rated",GameManager.Settings.rated);
		PlayerPrefs.Save ();

		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.batak");
	}

	/// <summary>
	/// A supported system language is applied directly. Otherwise only "Turkish" maps to "tr-TR"
	/// and is searched for among the available languages; any other language stays "en-US" and no
	/// change is made.
	/// </summary>
	void getLanguage(){
		languageManager = LanguageManager.Instance;
		SmartCultureInfo systemLanguage = languageManager.GetSupportedSystemLanguage();
		if (systemLanguage != null)
		{
			languageManager.ChangeLanguage(systemLanguage);	
		}
		else
		{
			if(languageManager.NumberOfSupportedLanguages > 0)
			{
				// Get available languages in game.
				availableLanguages = languageManager.GetSupportedLanguages();
			}
			culture = Application.systemLanguage.ToString();
			string deviceLanguageCode = "en-US";
			if( culture != null )
			{
				if ( culture.Equals("Turkish") ){
					deviceLanguageCode = "tr-TR";
				} 
			}
			if (! deviceLanguageCode.Equals ("en-US")) {
				foreach (SmartCultureInfo cultureInfo in availableLanguages) {

					// Check equality with device culture
					if (cultureInfo.languageCode.Equals (deviceLanguageCode)) {
						// Set default device language
						languageManager.ChangeLanguage (cultureInfo);
						break;
					}
				}
			}
		}
	}


	/// <summary>
	/// Score events refresh both labels from masaBehavior. The game-end event builds the result
	/// screen.
	/// </summary>
	public void OnEvent (EVENT_TYPE Event_Type, Component Sender) {
		switch (Event_Type) {
		case EVENT_TYPE.GAME_SCORE_CHANGED:

			if ( GameManager.Settings.MaxPlayer == 4 ){
				// With four players, sonAlan 0 to 3 picks which label moves and where. Any other
				// value leaves both labels in place.
				switch (Sender.GetComponent<Masa>().sonAlan) {
				case 0:
					kupa.position = new Vector3 (0.03f, -1.65f, 0f);
					break;
				case 1:
					maca.position = new Vector3 (1.53f, 0f, 0f);
					break;
				case 2:
					kupa.position = new Vector3 (0.03f, 2.51f, 0f);
					break;
				case 3:
					maca.position = new Vector3 (-1.53f, 0f, 0f);
					break;
				}
			}

			kupaScore.text = masaBehavior.KupaPuan.ToString ();
			macaScore.text = masaBehavior.MacaPuan.ToString ();

			break;
		case EVENT_TYPE.GAME_END:
			// The GAME_END registration is removed before setGameEnd runs.
			GameManager.Events.RemoveEvent (EVENT_TYPE.GAME_END);
			setGameEnd ();
			break;
		}

	}
}
