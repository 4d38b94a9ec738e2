/*
 * Lets the player set up and host a multiplayer table. Start fills the localized labels, the score
 * field and three toggles from GameManager.Settings. The toggle and field handlers write changes
 * back to both Settings and PlayerPrefs. Nothing connects until GameStart sets AutoConnect; Update
 * then connects once with the player's properties, and the lobby callback creates a server-named
 * room whose custom properties carry the chosen rules. Escape or the back-quote key returns to
 * scene 2.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CreateMultiGame : ScreenManager {
	GameObject scoreLimit;
	GameObject esliToggle;
	GameObject blofToggle;
	GameObject talkToggle;
	/// <summary>
	/// Update connects only while both flags are true. ConnectInUpdate starts true, so GameStart
	/// setting AutoConnect is what triggers the first attempt, and Update then clears
	/// ConnectInUpdate so it connects only once per GameStart.
	/// </summary>
	bool AutoConnect;
	bool ConnectInUpdate = true;

	// Use this for initialization
	void Start () {
		getLanguage();
		PhotonNetwork.autoJoinLobby = true;
		if (PhotonNetwork.connected){
			PhotonNetwork.Disconnect();
		}

		gameObject.transform.Find ("LimitText").GetComponent<Text> ().text = languageManager.GetTextValue ("CSPScoreLimit");
		scoreLimit = gameObject.transform.Find ("PuanTextField").gameObject;
		scoreLimit.GetComponent<InputField> ().text = GameManager.Settings.scoreLimit.ToString();

		esliToggle = gameObject.transform.Find ("EsliToggle").gameObject;
		esliToggle.transform.Find ("Label").GetComponent<Text> ().text = languageManager.GetTextValue ("CSPMaxPlayer");
		if (GameManager.Settings.esliMi) {
			esliToggle.GetComponent<Toggle>().isOn=true;
		}else{
			esliToggle.GetComponent<Toggle>().isOn=false;
		}
		
		blofToggle = gameObject.transform.Find ("BlofToggle").gameObject;
		blofToggle.transform.Find ("Label").GetComponent<Text> ().text = languageManager.GetTextValue ("CSPBluff");
		if (GameManager.Settings.blofluMu){
			blofToggle.GetComponent<Toggle>().isOn=true;
		}else{
			blofToggle.GetComponent<Toggle>().isOn=false;
		}

		talkToggle = gameObject.transform.Find ("TalkToggle").gameObject;
		talkToggle.transform.Find ("Label").GetComponent<Text>().text = languageManager.GetTextValue ("CSPChat");
		if (GameManager.Settings.talk){
			talkToggle.GetComponent<Toggle>().isOn=true;
		}else{
			talkToggle.GetComponent<Toggle>().isOn=false;
		}

		gameObject.transform.Find ("GameButton").transform.Find ("Text").GetComponent<Text> ().text = languageManager.GetTextValue("RPMessage3");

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
			// The third character of the version string is used as the Photon game version; a
			// version string shorter than three characters makes Substring throw.
			PhotonNetwork.ConnectUsingSettings(GameManager.Settings.VERSION.Substring(2,1));
			PhotonNetwork.playerName=GameManager.Settings.UserId;
		}
		if (Input.GetKeyDown (KeyCode.BackQuote) || Input.GetKeyDown (KeyCode.Escape)) {
			exit ();
		}
	}
	public void exit(){
		GameManager.Instance.Scene = 2;
		GameManager.Instance.changeScene ();
	}


	public virtual void OnJoinedLobby(){
		Hashtable hash =new Hashtable();
		hash.Add ("roomName", languageManager.GetTextValue("LobbyMessage4") + ":" +(GameManager.Settings.UserId.Equals(string.Empty) ? string.Empty : GameManager.Settings.UserId));
		hash.Add ("scoreLimit", GameManager.Settings.scoreLimit);
		// Flags are stored as "E" for on and "H" for off.
		hash.Add ("blof", GameManager.Settings.blofluMu ? "E" : "H");
		hash.Add ("chat", GameManager.Settings.talk ? "E" : "H");
		RoomOptions ro = new RoomOptions();
		ro.maxPlayers = (byte)GameManager.Settings.MaxPlayer;
		ro.isVisible = true;
		ro.isOpen = true;
		ro.customRoomProperties = hash;
		// Exposing these four keys to the lobby is what lets Lobby.showRooms read roomName and
		// scoreLimit from each RoomInfo without joining the room.
		ro.customRoomPropertiesForLobby = new [] { "roomName", "scoreLimit","blof","chat" };
		// A null name lets the server assign one; that assigned name is what Lobby shows in
		// RoomName and what ConnectToRoom joins by.
		PhotonNetwork.CreateRoom (null, ro, null);
	}
	public virtual void OnConnectedToMaster(){
		// we don't expect the room to exist yet, so calling join would fail (with error to the client)
		RoomOptions ro = new RoomOptions();
		ro.maxPlayers = (byte)GameManager.Settings.MaxPlayer;
		// Unlike OnJoinedLobby, this room gets only the player limit and no custom properties.
		PhotonNetwork.CreateRoom(null,ro,null);
	}
	
	public virtual void OnPhotonRandomJoinFailed(){
		RoomOptions ro = new RoomOptions();
		ro.maxPlayers = (byte)GameManager.Settings.MaxPlayer;
		PhotonNetwork.CreateRoom(null,ro,null);
	}
	public virtual void OnFailedToConnectToPhoton(DisconnectCause cause){
		
	}
	public void SetEsliOnOff(){
		if (esliToggle.GetComponent<Toggle>().isOn) {
			// With the toggle on, the table is for four players; with it off, for two. The choice
			// is saved under Eslimi as "E" or as an empty string.
			GameManager.Settings.MaxPlayer=4;
			GameManager.Settings.esliMi=true;
		}else{
			GameManager.Settings.MaxPlayer=2;
			GameManager.Settings.esliMi=false;
		}
		PlayerPrefs.SetString("Eslimi", GameManager.Settings.esliMi?"E":string.Empty);
		PlayerPrefs.Save();
	}

	public void SetBlofluOnOff(){
		if (blofToggle.GetComponent<Toggle>().isOn) {
			GameManager.Settings.blofluMu=true;
		}else{
			GameManager.Settings.blofluMu=false;
		}
		PlayerPrefs.SetString("Bloflumu",GameManager.Settings.blofluMu?"E":string.Empty);
		PlayerPrefs.Save();
	}
	public void SetTalkOnOff(){
		if (talkToggle.GetComponent<Toggle>().isOn) {
			GameManager.Settings.talk=true;
		}else{
			GameManager.Settings.talk=false;
		}
		PlayerPrefs.SetString("Talk",GameManager.Settings.talk?"E":string.Empty);
		PlayerPrefs.Save();
	}

	public void SetScoreLimit(){
		int scoreLimitValue = GameManager.Settings.scoreLimit;
		try {
			// Worked cases: "10" is raised to the minimum of 16 and "40" is kept. Non-numeric or
			// out-of-range text leaves the previous limit, because the caught exceptions skip the
			// assignment.
			scoreLimitValue = int.Parse(scoreLimit.GetComponent<InputField>().text);
			if(scoreLimitValue<16){
				scoreLimitValue = 16;
			}
		} catch (System.FormatException) {

		} catch (System.OverflowException) {
		}
		// PlayerPrefs is written only when the value actually changed.
		if (scoreLimitValue != GameManager.Settings.scoreLimit) {
			GameManager.Settings.scoreLimit = scoreLimitValue;
			PlayerPrefs.SetInt ("ScoreLimit", GameManager.Settings.scoreLimit);
			PlayerPrefs.Save ();
		}
	}


	public void GameStart(){
		// Re-arming ConnectInUpdate lets a later GameStart connect again. Disconnecting first
		// makes Update see that it is not connected, so it reconnects with the current settings.
		AutoConnect=true;
		ConnectInUpdate =true;
		if (PhotonNetwork.connected){
			PhotonNetwork.Disconnect();
		}
		
	}

}
