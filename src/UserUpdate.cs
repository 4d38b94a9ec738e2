/*
 * Shows the signed-in user's profile and lets the avatar be changed. The stored id and avatar
 * appear immediately; after half a second the user record, the scores and the ratings are fetched
 * in sequence, each response written to the shared result field and parsed by its callback.
 * SetAvatar changes only the local choice. On exit the avatar is uploaded and persisted when it
 * differs from oldAvatar; otherwise the previous scene returns directly.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using UnityEngine.UI;
using System.Collections.Generic;

public class UserUpdate : ScreenManager {

	public GameObject KumSaati;

	/// <summary>
	/// The avatar currently chosen on screen. exit compares it with oldAvatar to decide whether to
	/// upload.
	/// </summary>
	int avatar;
	GameObject Message;
	GameObject UserId;
	GameObject Offline;
	GameObject Online;
	GameObject Avatar;
	GameObject Daily;
	GameObject Monthly;
	GameObject Yearly;
	GameObject OnlineRating;
	/// <summary>
	/// Body of the latest successful response, read by whichever parser its callback calls.
	/// </summary>
	string result;
	/// <summary>
	/// The avatar known to the server. ParseUser sets it along with avatar, so a fetched value
	/// alone never triggers an upload.
	/// </summary>
	int oldAvatar;

	internal class PishtiUser {
		public string UserId;
		public string Password;
		public string Name;
		public int Avatar;
		public int Sex;
		public string Email;
		public string message;
	}

	/// <summary>
	/// Plain holder for a user's daily, monthly, yearly and online rating numbers.
	/// </summary>
	internal class ScoreRating {
		public string userId;
		public int daily;
		public int monthly;
		public int yearly;
		public int online;
	}

	PishtiUser pishtiUser;

	// Use this for initialization
	void Start () {

		getLanguage ();

		Message = gameObject.transform.Find ("MessageText").gameObject;
		UserId = gameObject.transform.Find ("UserIdText").gameObject;
		gameObject.transform.Find ("SifreButton").transform.Find ("Text").GetComponent<Text>().text = languageManager.GetTextValue ("UpdateUserMessage1"); 
		gameObject.transform.Find ("UserButton").transform.Find ("Text").GetComponent<Text>().text = languageManager.GetTextValue ("UpdateUserMessage2"); 
		Avatar = gameObject.transform.Find ("AvatarImage").gameObject;
		Offline = gameObject.transform.Find ("OfflineText").gameObject;
		Online = gameObject.transform.Find ("OnlineText").gameObject;
		Daily = gameObject.transform.Find ("GunlukText").gameObject;
		Monthly = gameObject.transform.Find ("AylikText").gameObject;
		Yearly = gameObject.transform.Find ("YillikText").gameObject;
		OnlineRating = gameObject.transform.Find ("OnlineSiralamaText").gameObject;


		UserId.GetComponent<Text> ().text = GameManager.Settings.UserId;
		Avatar.GetComponent<Image> ().sprite = Gamer.SpriteSec (GameManager.Settings.Avatar);
		avatar = GameManager.Settings.Avatar;
		oldAvatar = avatar;
		KumSaati.SetActive (true);
		// The indicator stays visible until the score response or a failed user request hides it.
		StartCoroutine (userSetup ());

	}

	void Update () {
		// Escape key on Android or `
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.BackQuote))
		{
			exit();
		}

	}

	/// <summary>
	/// Leaving with a changed avatar waits for the update request; onCompleteUpdate or its error
	/// branch then switches back to OldScene.
	/// </summary>
	public void exit(){
		if (oldAvatar != avatar) {
			KumSaati.SetActive (true);
			UpdateUser ();
		} else {
			GameManager.Instance.Scene = GameManager.Instance.OldScene;
			GameManager.Instance.changeScene ();
		}
	}

	public void OnLoginButtonPressed(){
		GameManager.Instance.Scene = 6;
		GameManager.Instance.changeScene ();
	}

	public void OnPasswordChangeButtonPressed(){
		GameManager.Instance.Scene = 11;
		GameManager.Instance.changeScene ();
	}

	IEnumerator userSetup() {
		yield return new WaitForSeconds (0.5f);
		LoginToUser ();
	}

	void LoginToUser(){
		GetUsers1(GameManager.WebUrl.USER_GET + System.Uri.EscapeDataString(GameManager.Settings.UserId) + "/xxx/2" , onComplete);
	}

	public WWW GetUsers1(string url, System.Action onComplete) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest1(www, onComplete));
		return www;
	}

	/// <summary>
	/// On success the chain goes user, then scores, then ratings. On failure it stops and shows
	/// "System1".
	/// </summary>
	IEnumerator WaitForRequest1(WWW www, System.Action onComplete) {
		yield return www;

		if (www.error == null) {
			result = www.text;
			onComplete();
		} else {
			KumSaati.SetActive (false);
			Message.GetComponent<Text> ().text = languageManager.GetTextValue ("System1");
		}
	}

	/// <summary>
	/// getScores runs whatever ParseUser found, including an error message.
	/// </summary>
	void onComplete(){
		ParseUser ();
		getScores ();
	}
		
	/// <summary>
	/// Not persisted here. exit uploads it and onCompleteUpdate saves it.
	/// </summary>
	public void SetAvatar(int index){
		avatar = index;
		Avatar.GetComponent<Image> ().sprite = Gamer.SpriteSec (index);
	}

	void ParseUser(){

		var dict = Json.Deserialize(result) as Dictionary<string, object>;
		if ( dict != null ){
			string message = (string)dict["message"];
			// An empty message means the lookup succeeded. Any other message shows the
			// "LoginUserMessage4" text instead.
			if ( message.Equals(string.Empty) ){
				string userId = (string)dict["UserId"];
				// Ids are cut to 12 characters before being stored; for example, a 15-character id
				// keeps its first 12.
				if ( userId.Length > 12 ){
					userId = userId.Substring(0,12);
				}
				// MiniJSON yields long for numbers, and a missing Avatar falls back to 0.
				long avatar =  (dict["Avatar"] != null) ? (long)dict["Avatar"] : 0;
				int avatarIndex = (int)avatar;

				GameManager.Settings.UserId = userId;
				PlayerPrefs.SetString ("UserId",userId);
				oldAvatar = avatarIndex;
				this.avatar = avatarIndex;
				GameManager.Settings.Avatar = avatarIndex;
				Avatar.GetComponent<Image> ().sprite = Gamer.SpriteSec (avatarIndex);
				PlayerPrefs.SetInt ("Avatar",avatarIndex);

			} else {
				Message.GetComponent<Text> ().text = languageManager.GetTextValue ("LoginUserMessage4"); 
			}
		} else {
			Message.GetComponent<Text> ().text = languageManager.GetTextValue ("System1"); 
		}

	}

    void getScores(){
		GetScore1 (GameManager.WebUrl.SCORE_GET + System.Uri.EscapeDataString(GameManager.Settings.UserId), onCompleteScores);

	}

	public WWW GetScore1(string url, System.Action onCompleteScores) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequestScores1(www, onCompleteScores));
		return www;
	}

	IEnumerator WaitForRequestScores1(WWW www, System.Action onCompleteScores) {
		yield return www;

		KumSaati.SetActive (false);

		if (www.error == null) {
			result = www.text;
			onCompleteScores();
		} 
	}

	void onCompleteScores(){
		ParseUserScores ();
		getRatings ();
	}

	void ParseUserScores(){

		var dict = Json.Deserialize(result) as Dictionary<string, object>;
		if ( dict != null ){
			// score1 fills the offline label and score2 the online label. Empty values leave the
			// labels unchanged.
			string score1 = (string)dict["score1"];
			string score2 = (string)dict["score2"];
			if ( !score1.Equals(string.Empty) ){
				Offline.GetComponent<Text> ().text =  score1 + " (offline)";
			}
			if ( !score2.Equals(string.Empty) ){
				Online.GetComponent<Text> ().text =  score2 + " (online)";
			}
		} else {
			Message.GetComponent<Text> ().text = string.Empty;
		}

	}

	/// <summary>
	/// Last request in the chain. Its results are not followed by any further call.
	/// </summary>
	void getRatings(){
		GetRating1 (GameManager.WebUrl.RATING_GET + System.Uri.EscapeDataString(GameManager.Settings.UserId) + "/1", onCompleteRatings);
	}

	public WWW GetRating1(string url, System.Action onCompleteRatings) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequestRatings1(www, onCompleteRatings));
		return www;
	}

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
			// Each missing value becomes 0, and a 0 leaves its label's existing text.
			long daily = (dict["daily"] != null) ? (long)dict["daily"] : 0;
			long monthly = (dict["monthly"] != null) ? (long)dict["monthly"] : 0;
			long yearly = (dict["yearly"] != null) ? (long)dict["yearly"] : 0;
			long online = (dict["online"] != null) ? (long)dict["online"] : 0;

			if ( daily != 0 ){
				Daily.GetComponent<Text> ().text =  languageManager.GetTextValue ("Rating3") + " : " + daily;  
			} 
			if ( monthly != 0 ){
				Monthly.GetComponent<Text> ().text = languageManager.GetTextValue ("Rating2") + " : " + monthly;  
			} 
			if ( yearly != 0 ){
				Yearly.GetComponent<Text> ().text = languageManager.GetTextValue ("Rating1") + " : " + yearly;  
			} 
			if ( online != 0 ){
				OnlineRating.GetComponent<Text> ().text =  languageManager.GetTextValue ("Rating4") + " : " + online;  
			}
		} else {
			Message.GetComponent<Text> ().text = string.Empty;
		}

	}

	void UpdateUser(){
		// The avatar is sent as a path segment. Only the user id is escaped.
		PutUser1 (GameManager.WebUrl.USER_PUT + System.Uri.EscapeDataString(GameManager.Settings.UserId) + "/xxx/" + avatar + "/1/mail", onCompleteUpdate);
	}

	public WWW PutUser1(string url,System.Action onCompleteUpdate) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForResponseUser1(www,onCompleteUpdate));
		return www;
	}

	/// <summary>
	/// On error the screen still returns to OldScene, but the new avatar is not saved.
	/// </summary>
	IEnumerator WaitForResponseUser1(WWW www,System.Action onCompleteUpdate) {
		yield return www;

		if (www.error == null) {
			result = www.text;
			onCompleteUpdate ();
		} else {
			GameManager.Instance.Scene = GameManager.Instance.OldScene;
			GameManager.Instance.changeScene ();
		}
	}

	/// <summary>
	/// Persists the avatar only after the server accepted it.
	/// </summary>
	void onCompleteUpdate(){
		GameManager.Settings.Avatar = avatar;
		PlayerPrefs.SetInt ("Avatar",GameManager.Settings.Avatar);
		PlayerPrefs.Save ();

		KumSaati.SetActive (false);
		GameManager.Instance.Scene = GameManager.Instance.OldScene;
		GameManager.Instance.changeScene ();
	}

}
