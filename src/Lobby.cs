/*
 * Lists joinable rooms. Start reconnects to Photon with the avatar and system as player
 * properties. Once the lobby is joined, a coroutine polls the room list every second with KumSaati
 * active until at least one room appears, then builds one card per room as children of this
 * object. refresh restarts the poll only when no poll is running.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Lobby : ScreenManager {
	public GameObject room;
	public GameObject LobbyImage;
	public GameObject KumSaati;
	private int roomSayisi;
	private bool roomFinded;
	
	void Start () 
	{
		getLanguage();
		if(PhotonNetwork.connected){
			PhotonNetwork.Disconnect();
		}
		PhotonNetwork.autoJoinLobby = true;
		Hashtable hash =new Hashtable();
		hash.Add("Avatar",GameManager.Settings.Avatar);
		hash.Add("System",GameManager.Settings.SYSTEM);
		PhotonNetwork.SetPlayerCustomProperties(hash);
		PhotonNetwork.ConnectUsingSettings(GameManager.Settings.VERSION.Substring(2, 1));
		LobbyImage.transform.Find ("Baslik").GetComponent<Text> ().text = languageManager.GetTextValue ("RPMessage4");
	}

	private void Update()
	{
		if (Input.GetKeyDown (KeyCode.BackQuote) || Input.GetKeyDown (KeyCode.Escape)) {
			exit ();
		}
	}

	public void exit(){
		GameManager.Instance.Scene = 2;
		GameManager.Instance.changeScene();
	}

	public virtual void OnJoinedLobby()
	{
		KumSaati.SetActive(true);
		roomFinded=false;
		StartCoroutine(refreshHostList());
	}

	public void refresh(){
		// KumSaati being active means a poll is already running, so this guard stops a second
		// coroutine from starting.
		if(!KumSaati.activeSelf){
			foreach (Transform child in transform) {
				Destroy (child.gameObject);
			}
			KumSaati.SetActive(true);
			roomFinded=false;
			StartCoroutine(refreshHostList());
		}
	}

	IEnumerator refreshHostList() {
		while (!roomFinded) 
		{
			yield return new WaitForSeconds(1);
			// The loop keeps waiting while the list is empty and ends only after a room is found.
			roomSayisi = PhotonNetwork.GetRoomList().Length;
			if(roomSayisi>0){
				KumSaati.SetActive(false);
				roomFinded=true;
				showRooms();
			}
		}
	}
	
	void showRooms(){
		foreach (Transform child in transform) {
			Destroy (child.gameObject);
		}
		RectTransform rt =transform.GetComponent<RectTransform>();
		// The height grows by 300 per room; for example, 3 rooms give a height of 900.
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, roomSayisi*3*100);
		
		foreach (RoomInfo game  in PhotonNetwork.GetRoomList()) {
			GameObject newRoom = Instantiate<GameObject>(room);
			Hashtable roomProperties = game.customProperties;
			// The casts assume the roomName and scoreLimit properties that
			// CreateMultiGame.OnJoinedLobby publishes to the lobby.
			string roomName1=(string)roomProperties["roomName"];
			newRoom.transform.Find ("Masa").transform.Find ("RoomName").GetComponent<Text> ().text=game.name;
			newRoom.transform.Find ("Masa").transform.Find ("BaslikText").GetComponent<Text> ().text=roomName1;
			string roomScore = "Score : " + (int)roomProperties["scoreLimit"];
			if(game.open){
				newRoom.transform.Find ("Masa").transform.Find ("Stop").gameObject.SetActive(false);
			}
			newRoom.transform.Find ("Masa").transform.Find ("ScoreText").GetComponent<Text> ().text=roomScore;
			if(game.maxPlayers<4){
				newRoom.transform.Find ("Masa").transform.Find ("Koltuk2").GetComponent<Image> ().enabled=false;
				newRoom.transform.Find ("Masa").transform.Find ("Koltuk4").GetComponent<Image> ().enabled=false;
			}

			// Players fill seats in the order 1, 2, 3, 4. In a room with fewer than 4 max players,
			// the second player takes seat 3 instead, because seats 2 and 4 were hidden above.
			for(int i=1;i<=game.playerCount;i++){
				int koltukNo = 1;
				switch(i){
				case 2:
					if(game.maxPlayers<4){
						koltukNo=3;
					}else{
						koltukNo=2;
					}
					break;
				case 3:
				case 4:
					koltukNo=i;
					break;
				}
				newRoom.transform.Find ("Masa").transform.Find ("Koltuk"+koltukNo).GetComponent<Image> ().sprite=Gamer.SpriteSec(0);
			}
			
			// Passing false keeps the card's local layout instead of preserving its world
			// position.
			newRoom.transform.SetParent(transform,false);
		}
	}

	
}
