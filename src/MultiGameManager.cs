/*
 * Runs the networked multiplayer table scene over Photon. It localises the UI, spawns the Masa
 * prefab and relays card clicks, bluff guesses, the deck and chat between clients through buffered
 * RPCs. The master client assigns seats as players join and rebroadcasts seat setup every two
 * seconds until every seat has answered with Hazirim. It then closes the room and sends the deck.
 * Other clients send Hazirim once all their gamer slots are filled. At game end the result screen
 * is laid out and the score is sent to a web service, whose reply starts a rating request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using SmartLocalization;
using System.Collections.Generic;
using MiniJSON;
using models;

/// <summary>
/// Registers itself with GameManager.Events in setupScene, so OnEvent receives local table events
/// such as card clicks, score changes, game end and chat requests.
/// </summary>
public class MultiGameManager : MonoBehaviour, IListener {

	private LanguageManager languageManager;

	private List<SmartCultureInfo> availableLanguages;

	private string culture;

	/// <summary>
	/// Prefab cloned once in setupScene. Its Masa component holds the seats, deck and scores that
	/// every RPC handler works on.
	/// </summary>
	public GameObject masa;
	
	[HideInInspector]
	public Text scoreLimit;

	public GameObject sonucScreen;

	public GameObject pauseScreen;

	public GameObject talkScreen;

	public GameObject KumSaati;

	private GameObject talkAllGamersToggle;

	private GameObject talkField;

	private GameObject sesButton;
	
	private GameObject singleMasa;
	
	private Masa masaBehavior;

	private GameObject itemsHolder;

	private Transform transItemsHolder;

	/// <summary>
	/// Set by the master in HepsiHazirMi and by other clients in DeckCreate. While false, new
	/// connections are given seats; once true, they are kicked.
	/// </summary>
	private bool gameStarted;

	private bool gameEnd;
	
	private Transform kupa;

	private Transform maca;

	private Text kupaScore;

	private Text macaScore;

	/// <summary>
	/// Result sent to the score service: 1, -1 or 0. It is also stored back into onlineSonuc when
	/// the upload fails.
	/// </summary>
	private int winLose;

	private string result;

	/// <summary>
	/// Seat index the master gives the most recently joined player. Seat 0 is always the master
	/// itself.
	/// </summary>
	private int gamerNo;
	
	private PishtiPlayer pishtiPlayer;
	
	/// <summary>
	/// Master-only list of every seated player. It is rebroadcast whole with each AllGamersSetup so
	/// buffered replays rebuild all seats on every client.
	/// </summary>
	private List<PishtiPlayer> playerList;
	
	private PhotonView photonView;
	
	/// <summary>
	/// Master-only, one flag per seat. Seat 0 starts true, and the others become true when that
	/// seat's client sends Hazirim.
	/// </summary>
	private bool[] hazirlar;
	
	/// <summary>
	/// Non-master flag that makes Hazirim go out only once. GamerLeft clears it so the client
	/// announces again after the seats change.
	/// </summary>
	private bool hazirYollandi;

	private bool oyunBasladi;

	/// <summary>
	/// One-shot latch that lets Update start HepsiHazirMi only once, after the room fills.
	/// </summary>
	private bool hazirmiKontrol;

	/// <summary>
	/// Chat target player ID, where 0 means everyone. START_TALK sets a specific ID and the
	/// all-gamers toggle resets it to 0.
	/// </summary>
	private int talkToId;

	/// <summary>
	/// Shared buffer for the last web response. The score reply and the ratings reply both write
	/// here, and the ratings request starts only after the score reply has been parsed.
	/// </summary>
	private string talkReceive;

	private int oyunKurucu;

	/// <summary>
	/// getLanguage must run first because every label below reads from languageManager. The popups
	/// are hidden before setupScene builds the table.
	/// </summary>
	void Start() {

		getLanguage();

        StartApp.StartAppWrapper.removeBanner(StartApp.StartAppWrapper.BannerPosition.TOP);

		sesButton = transform.Find("SesButton").gameObject;
		
		// The same sprite choice appears in setVolume, so the two indices must stay in step.
		sesButton.GetComponent<Image>().sprite = GameManager.Settings.Mute ? Resources.LoadAll<Sprite>("GameItems")[28] : Resources.LoadAll<Sprite>("GameItems")[27];

		pauseScreen.transform.Find("PauseImage").transform.Find("Baslik").GetComponent<Text>().text = this.languageManager.GetTextValue("QuitBaslik");

		pauseScreen.transform.Find("PauseImage").transform.Find("OKButton").transform.Find("Text").GetComponent<Text>().text = this.languageManager.GetTextValue("QuitYes");

        pauseScreen.transform.Find("PauseImage").transform.Find("CancelButton").transform.Find("Text").GetComponent<Text>().text = this.languageManager.GetTextValue("QuitNo");

		talkField = talkScreen.transform.Find("TalkImage").transform.Find("TalkInputField").gameObject;

		talkScreen.transform.Find("TalkImage").transform.Find("SendButton").transform.Find("Text").GetComponent<Text>().text = this.languageManager.GetTextValue("ForgotPasswordAlt1");

		talkAllGamersToggle = talkScreen.transform.Find("TalkImage").transform.Find("Toggle").gameObject;

		talkAllGamersToggle.transform.Find("Label").GetComponent<Text>().text = this.languageManager.GetTextValue("CSPChatAlt1");

		sonucScreen.SetActive(false);
		
		pauseScreen.SetActive(false);

		talkScreen.SetActive(false);
		
		photonView = GetComponent<PhotonView>();
		
		setupScene();
	}

	public void setVolume() {
		// Toggles the mute flag and persists it as "E" or an empty string, then refreshes the
		// button sprite.
		GameManager.Settings.Mute = !GameManager.Settings.Mute ? true : false;
		PlayerPrefs.SetString("Mute", GameManager.Settings.Mute ? "E" : string.Empty);
		PlayerPrefs.Save();
		
		sesButton.GetComponent<Image>().sprite = GameManager.Settings.Mute ? Resources.LoadAll<Sprite>("GameItems")[28] : Resources.LoadAll<Sprite>("GameItems")[27];
	}

	public void setAllGamersToggle() {
		// Only checking the toggle changes the target to everyone. Unchecking it leaves talkToId
		// at 0 until START_TALK picks a gamer again.
		if (talkAllGamersToggle.GetComponent<Toggle>().isOn) {
			talkToId = 0;
		}
	}

	public void exitTalk() {
		talkScreen.SetActive(false);
	}

	public void sendTalk() {

		// Messages are cut to 100 characters. They go to other clients with this player's ID and
		// the target ID, and are also posted to the message service by TalkYaz.
		string message = talkField.GetComponent<InputField>().text;

		if (message.Length > 100) {
			message = message.Substring(0, 100);
		}

		photonView.RPC("TalkToGamers", PhotonTargets.OthersBuffered, message, (byte) masaBehavior.thisGamer.GetComponent<HumanGamer>().pishtiPlayer.ID, (byte) talkToId);

		talkScreen.SetActive(false);

		StartCoroutine(TalkYaz(message));
	}

    /// <summary>
    /// Shows a chat bubble over seat _no for five seconds. Seat 3 uses the HumanGamer's second
    /// bubble and every other seat uses the first.
    /// </summary>
    private IEnumerator showChatMessage(int _no, string _text) {

		if (_no == 3) {
			((HumanGamer)masaBehavior.gamers[_no]).talkText2.text = _text;
			((HumanGamer)masaBehavior.gamers[_no]).talk2.SetActive(true);
		} else {
			((HumanGamer)masaBehavior.gamers[_no]).talkText1.text = _text;
			((HumanGamer)masaBehavior.gamers[_no]).talk1.SetActive(true);
		}

		yield return new WaitForSeconds(5);

		if (_no == 3) {
			((HumanGamer)masaBehavior.gamers[_no]).talk2.SetActive(false);
		} else {
			((HumanGamer)masaBehavior.gamers[_no]).talk1.SetActive(false);
		}
	}
	
	void Update() {
         
		// Back-quote or Escape routes through exit, which either opens the quit popup or leaves
		// the finished game.
		if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Escape)) {
			exit();
		}

		// Runs the readiness loop once, on the master only, when the room is full and play hasn't
		// begun. Clearing hazirmiKontrol stops later frames from starting it again.
		if (hazirmiKontrol && PhotonNetwork.isMasterClient && !oyunBasladi && PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers) {
			KumSaati.SetActive(true);
			hazirmiKontrol = false;
			StartCoroutine(HepsiHazirMi());
		}
	}
	
	/// <summary>
	/// Shows the banner in both branches. If the game is still running, only the quit popup opens
	/// and leaving happens in OnPauseOKEvent. After the game ends, the client disconnects and loads
	/// scene 2.
	/// </summary>
	public void exit() {

        StartApp.StartAppWrapper.addBanner(StartApp.StartAppWrapper.BannerType.AUTOMATIC, StartApp.StartAppWrapper.BannerPosition.TOP);

		if (!gameEnd) {

			talkScreen.SetActive(false);

			pauseScreen.SetActive(true);
		}
		else {
            if (PhotonNetwork.connected) {
                PhotonNetwork.Disconnect();
            }
			GameManager.Instance.Scene = 2;
			GameManager.Instance.changeScene();
		}
	}
	
	private void setupScene() {
		gameEnd = false;
		gameStarted = false;
		// The counter is lowered and saved at the start. A game that never reaches setGameEnd
		// therefore leaves it one lower. setGameEnd raises it back before scoring, so 0 becomes -1
		// here and 0 again at the end.
		GameManager.Settings.onlineSonuc--;
		PlayerPrefs.SetInt("onlineSonuc", GameManager.Settings.onlineSonuc);
		PlayerPrefs.Save();
		winLose = 0;
		GameManager.Settings.isMultiplayer = true;
		hazirYollandi = false;
		kupa = transform.Find("Kupa").transform;
		kupaScore = kupa.Find("KupaScore").GetComponent<Text>();
		maca = transform.Find("Maca").transform;
		macaScore = maca.Find("MacaScore").GetComponent<Text>();
		itemsHolder = new GameObject ("Items");
		itemsHolder.tag = "Items";
		transItemsHolder = itemsHolder.transform;
		// The Masa instance is parented under a new "Items" object tagged "Items". Its initial
		// scores fill the two score labels.
		singleMasa = (GameObject)Instantiate (masa, new Vector3 (0f, 0f, 0f), Quaternion.identity);
		Transform tr = singleMasa.transform;
		tr.SetParent (transItemsHolder);
		masaBehavior = (Masa)singleMasa.GetComponent (typeof(Masa));
		kupaScore.text = masaBehavior.KupaPuan.ToString();
		macaScore.text = masaBehavior.MacaPuan.ToString();
		masaBehavior.thisGamer.GetComponent<Gamer>().pishtiPlayer.ID = PhotonNetwork.player.ID;

		scoreLimit = transform.Find("ScoreLimit").GetComponent<Text>();

		// The master seeds its own state: seat 0, its ready flag already true, and itself as the
		// first entry of playerList. Joining clients instead read player count, score limit, bluff
		// and chat settings from the room's custom properties, where "E" means enabled.
		if (PhotonNetwork.isMasterClient) {
			oyunBasladi = false;
			hazirmiKontrol = true;
			hazirlar = new bool[masaBehavior.oyuncuSayisi];
			hazirlar[0] = true;
            pishtiPlayer = new PishtiPlayer();
			pishtiPlayer.Avatar = GameManager.Settings.Avatar;
            pishtiPlayer.UserId = GameManager.Settings.UserId;
            pishtiPlayer.GamerNo = 0;
            pishtiPlayer.ID = PhotonNetwork.player.ID;
            pishtiPlayer.System = GameManager.Settings.SYSTEM;
            playerList = new List<PishtiPlayer>();
            playerList.Add(pishtiPlayer);
            gamerNo = 0;
			scoreLimit.text = this.languageManager.GetTextValue("CSPScoreLimit") + " : " + GameManager.Settings.scoreLimit.ToString();
		}
		else {
			GameManager.Settings.MaxPlayer = PhotonNetwork.room.maxPlayers;
			// A four-player room turns the esliMi setting on, and any other size turns it off.
			GameManager.Settings.esliMi = (GameManager.Settings.MaxPlayer == 4) ? true : false;
			ExitGames.Client.Photon.Hashtable cP = PhotonNetwork.room.customProperties;
			GameManager.Settings.scoreLimit = (int)cP["scoreLimit"];
			scoreLimit.text = this.languageManager.GetTextValue("CSPScoreLimit") + " : " + GameManager.Settings.scoreLimit.ToString();
			string blof = (string) cP["blof"];
			GameManager.Settings.blofluMu = blof.Equals("E") ? true : false;
			string talk = (string) cP["chat"];
			GameManager.Settings.talk = talk.Equals("E") ? true : false;
		}
		// The maca marker starts above the table in two-player games and to the right in larger
		// ones. GAME_SCORE_CHANGED moves it later in four-player games.
		if (GameManager.Settings.MaxPlayer == 2) {
			maca.position = new Vector3(0.03f,2.51f,0);
		}
		else {
			maca.position = new Vector3(1.53f,0f,0);
		}
		oyunKurucu = 0;

		// From here OnEvent receives these events. Without the registrations no card, guess, deck,
		// score or end event would reach the network.
		GameManager.Events.AddListener (EVENT_TYPE.PHOTON_CARD_TIKLANDI, this);
		GameManager.Events.AddListener (EVENT_TYPE.PHOTON_GUESSED, this);
		GameManager.Events.AddListener (EVENT_TYPE.PHOTON_DECK_CREATED, this);
		GameManager.Events.AddListener (EVENT_TYPE.GAME_SCORE_CHANGED, this);
		GameManager.Events.AddListener (EVENT_TYPE.GAME_END, this);
		GameManager.Events.AddListener (EVENT_TYPE.START_TALK, this);

		GameManager.Events.AddListener (EVENT_TYPE.CARD_AT, this);
	}
	
	/// <summary>
	/// Master-only loop. Every two seconds, for each seat whose flag is still false, it resends
	/// that seat's GamerSetup and the whole playerList. A late or reloaded client can then rebuild
	/// its seats and answer with Hazirim.
	/// </summary>
	private IEnumerator HepsiHazirMi() {
		bool hepsiHazir=false;
		while(!hepsiHazir){

			hepsiHazir =true;

			for(int i=0;i<masaBehavior.oyuncuSayisi;i++){
				if(!hazirlar[i]) {
					hepsiHazir=false;
						photonView.RPC("GamerSetup",PhotonTargets.OthersBuffered, (byte) i, (byte) masaBehavior.gamers[i].pishtiPlayer.ID, (byte) masaBehavior.Sira, (byte) masaBehavior.oyuncuSayisi);

						foreach (PishtiPlayer pishtiPlayer in playerList) {
							photonView.RPC("AllGamersSetup", PhotonTargets.AllBuffered, (byte) pishtiPlayer.GamerNo, (byte) pishtiPlayer.ID, (byte) pishtiPlayer.Avatar, pishtiPlayer.UserId, (byte) pishtiPlayer.System);
						}

				}
			}

			yield return new WaitForSeconds(2);
		}
		
		// Once every flag is true, the room is closed to new joins. The master's Masa gets Hamle 1
		// and the deck is sent to the other clients.
		PhotonNetwork.room.open=false;

		KumSaati.SetActive(false);

		masaBehavior.Hamle = 1;

		gameStarted = true;

		photonView.RPC("DeckCreate",PhotonTargets.OthersBuffered,masaBehavior.deck);

	}
	
	public virtual void OnDisconnectedFromPhoton() {
		GameManager.Instance.Scene = 2;
		GameManager.Instance.changeScene();
	}
	
	/// <summary>
	/// Disconnects first if still connected. Either way the client returns to scene 2.
	/// </summary>
	public virtual void OnLeftRoom() {
        if (PhotonNetwork.connected) {
            PhotonNetwork.Disconnect();
            GameManager.Instance.Scene = 2;
            GameManager.Instance.changeScene();
        } else {
            GameManager.Instance.Scene = 2;
            GameManager.Instance.changeScene();
        }
	}
	
	/// <summary>
	/// Before the game starts, the master gives the newcomer the first empty seat from index 1
	/// upward. It builds a PishtiPlayer from the newcomer's Avatar and System properties, then
	/// broadcasts the seat and the full player list. After the start, a buffered kick is sent for
	/// that player instead.
	/// </summary>
	public virtual void OnPhotonPlayerConnected(PhotonPlayer otherPlayer) {
		
		if (PhotonNetwork.isMasterClient) {
			if (!gameStarted) {
				bool bulundu = false;
				for (int i = 1; i<GameManager.Settings.MaxPlayer && !bulundu; i++) {
					if (masaBehavior.gamers[i] == null) {
						bulundu = true;
                        gamerNo = i;
					}
				}

				PishtiPlayer newPlayer = new PishtiPlayer();
				ExitGames.Client.Photon.Hashtable cp = otherPlayer.customProperties;
				newPlayer.Avatar = (int)cp["Avatar"];
                newPlayer.UserId = otherPlayer.name;
                newPlayer.GamerNo = gamerNo;
                newPlayer.ID = otherPlayer.ID;
                newPlayer.System = (int)cp["System"];
                playerList.Add(newPlayer);

				// GamerSetup goes to others only, while AllGamersSetup goes to all clients
				// including the master. Both are buffered so later joiners get them replayed.
				photonView.RPC("GamerSetup",PhotonTargets.OthersBuffered, (byte) gamerNo, (byte) otherPlayer.ID, (byte) masaBehavior.Sira, (byte) masaBehavior.oyuncuSayisi);

						foreach (PishtiPlayer pishtiPlayer in playerList) {
						photonView.RPC("AllGamersSetup", PhotonTargets.AllBuffered, (byte) pishtiPlayer.GamerNo, (byte) pishtiPlayer.ID, (byte) pishtiPlayer.Avatar, pishtiPlayer.UserId, (byte) pishtiPlayer.System);
						}
			}
			else {
				photonView.RPC("GamerKick", PhotonTargets.OthersBuffered, (byte) otherPlayer.ID);
			}
			
			
		}
	}

	/// <summary>
	/// Shows the message only when it is meant for everyone (target 0) or for this client's player
	/// ID. The bubble appears over the seat whose player ID matches the sender.
	/// </summary>
	[PunRPC]
	private void TalkToGamers(string _talkText, byte _talkingId, byte _talkToId) {
		if (_talkToId == 0 || masaBehavior.thisGamer.GetComponent<HumanGamer>().pishtiPlayer.ID == _talkToId) {
			bool bulundu = false;

			for (int i=0; i<masaBehavior.oyuncuSayisi && !bulundu; i++) {
                if (masaBehavior.gamers[i].pishtiPlayer.ID == _talkingId) {
					bulundu = true;
					
					StartCoroutine(showChatMessage(i, _talkText));
				}
			}
		}
	}
	
	[PunRPC]
	private void GamerSetup(byte _gamerNo, byte _ID, byte _sira, byte _oyuncuSayisi) {
		masaBehavior.GamerSetup(_gamerNo, _ID, _sira, _oyuncuSayisi);
		
		
	}
	
	/// <summary>
	/// Applies one seat's player data. On a non-master client that has not yet announced itself, it
	/// checks whether every seat slot is now filled. When all slots are filled, it shows the
	/// hourglass and sends Hazirim with its own seat number to the master.
	/// </summary>
	[PunRPC]
	private void AllGamersSetup(byte _gamerNo, byte _ID, byte _avatar, string  _userId, byte _system) {
		masaBehavior.AllGamersSetup(_gamerNo, _ID, _avatar, _userId, _system);
		
		if (!PhotonNetwork.isMasterClient && !hazirYollandi) {
			
			// Starting as false when oyuncuSayisi is 0 keeps an empty table from counting as full.
			bool hepsiDolu = masaBehavior.oyuncuSayisi > 0;
			for (int i=0;i<masaBehavior.oyuncuSayisi && hepsiDolu;i++) {
				if (masaBehavior.gamers[i] == null) {
					hepsiDolu = false;
				}
			}
			
			if (hepsiDolu) {
				KumSaati.SetActive(true);
				hazirYollandi = true;
				photonView.RPC("Hazirim",PhotonTargets.MasterClient, (byte) masaBehavior.thisGamer.GetComponent<Gamer>().pishtiPlayer.GamerNo);
			}
		}
		
		
		
	}
	
	/// <summary>
	/// Marks a seat ready on the master. Clients have no hazirlar array and out-of-range seats are
	/// dropped, so both are ignored.
	/// </summary>
	[PunRPC]
	private void Hazirim(byte _gamerNo) {
		if (hazirlar == null || _gamerNo >= hazirlar.Length) {
			return;
		}
		hazirlar[_gamerNo] = true;
	}
	
	/// <summary>
	/// The sender's absolute seat is converted to this client's local seat index: (_gamerNo - own
	/// GamerNo) wrapped by oyuncuSayisi. With 4 players, own seat 2 and sender seat 1, the result
	/// is -1, which becomes 3. Results still outside 0..oyuncuSayisi-1 are dropped.
	/// </summary>
	[PunRPC]
	private void CardTiklandi(byte _ID, byte _gamerNo, byte _cardSayi, byte bloffMode) {
		
		HumanGamer thisGamer = (HumanGamer)masaBehavior.gamers[0];
		int tiklandiMiBakilacakGamerNo = _gamerNo - thisGamer.pishtiPlayer.GamerNo;

		if (tiklandiMiBakilacakGamerNo < 0) {
			tiklandiMiBakilacakGamerNo = masaBehavior.oyuncuSayisi + tiklandiMiBakilacakGamerNo;
		}

		if (tiklandiMiBakilacakGamerNo < 0 || tiklandiMiBakilacakGamerNo >= masaBehavior.oyuncuSayisi) {
			return;
		}
		
		HumanGamer tiklandiMiBakilacakGamer = (HumanGamer)masaBehavior.gamers[tiklandiMiBakilacakGamerNo];
		
		tiklandiMiBakilacakGamer.CardTiklandi(_ID, _cardSayi, bloffMode);
	}
	
	/// <summary>
	/// Uses the same seat conversion as CardTiklandi, then passes the bluff decision and the
	/// collect flag to that seat's HumanGamer.
	/// </summary>
	[PunRPC]
	private void BlofGuessed(byte _ID, byte _gamerNo, byte _blofKarar, byte _kartlariTopla) {
		
		HumanGamer thisGamer = (HumanGamer)masaBehavior.gamers[0];
		int tiklandiMiBakilacakGamerNo = _gamerNo - thisGamer.pishtiPlayer.GamerNo;

		if (tiklandiMiBakilacakGamerNo < 0) {
			tiklandiMiBakilacakGamerNo = masaBehavior.oyuncuSayisi + tiklandiMiBakilacakGamerNo;
		}

		if (tiklandiMiBakilacakGamerNo < 0 || tiklandiMiBakilacakGamerNo >= masaBehavior.oyuncuSayisi) {
			return;
		}
		
		HumanGamer tiklandiMiBakilacakGamer = (HumanGamer)masaBehavior.gamers[tiklandiMiBakilacakGamerNo];
		
		
		
		tiklandiMiBakilacakGamer.BlofGuessed(_ID, _blofKarar, _kartlariTopla);
		
	}
	
	/// <summary>
	/// Received by non-master clients. It marks the game started, clears the hourglass and hands
	/// the byte deck to Masa.
	/// </summary>
	[PunRPC]
	private void DeckCreate(byte[] _deck) {

		gameStarted = true;
		KumSaati.SetActive(false);

		masaBehavior.DeckAl(_deck);
	}
	
	[PunRPC]
	private void GamerLeft(byte _gamerNo, byte _ID) {

		// If the leaving player's ID is 1 and play has not started, this client leaves the room as
		// well.
		if (_ID == 1 && !gameStarted) {
			PhotonNetwork.LeaveRoom();
		}

		// On the master the leaver's ready flag is cleared, so a running HepsiHazirMi keeps
		// waiting and resending for that seat.
		if (PhotonNetwork.isMasterClient && hazirlar != null && _gamerNo < hazirlar.Length) {
			hazirlar[_gamerNo] = false;
		}

		masaBehavior.GamerLeft(_ID);

		hazirYollandi = false;
	}

	/// <summary>
	/// Sent buffered to all others, and only the client whose player ID matches disconnects.
	/// OnDisconnectedFromPhoton then loads scene 2.
	/// </summary>
	[PunRPC]
	private void GamerKick(byte _ID) {
		if (PhotonNetwork.player.ID == _ID) {
			PhotonNetwork.Disconnect();
		}
	}
	
	public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
		// masterClientNo is one less than a Photon player ID. When that player drops, the number
		// moves to the next one.
		if (GameManager.Settings.masterClientNo == otherPlayer.ID - 1) {
			GameManager.Settings.masterClientNo++;
		}
		
		masaBehavior.GamerLeft((byte)otherPlayer.ID);


	}
	
	
	
	/// <summary>
	/// Builds the result screen. A tie or higher KupaPuan counts as a win. The rate button shows
	/// only when rated is a multiple of 10; otherwise rated is incremented, wrapping past 1000 to
	/// 0. With rated at 9, this game stores 10 and the next won game shows the button.
	/// </summary>
	private void setGameEnd() {

		gameEnd = true;

        StartApp.StartAppWrapper.addBanner(StartApp.StartAppWrapper.BannerType.AUTOMATIC, StartApp.StartAppWrapper.BannerPosition.TOP);
		
		sonucScreen.SetActive(true);

		if (GameManager.Settings.rated % 10 == 0) {
			if (masaBehavior.KupaPuan >= masaBehavior.MacaPuan) {
				sonucScreen.transform.Find("SonucImage").transform.Find("RateButton").gameObject.SetActive(true);
			}
		} else {
			GameManager.Settings.rated++;
			if (GameManager.Settings.rated > 1000) {
				GameManager.Settings.rated = 0;
			}
			PlayerPrefs.SetInt("rated", GameManager.Settings.rated);
			PlayerPrefs.Save();
		}

		transform.Find("ScoreLimit").GetComponent<Text>().enabled = false;

		transform.Find("Kupa").transform.localPosition = new Vector3(-56.4F, -90.4F, 0f);

		transform.Find("Maca").transform.localPosition = new Vector3(-56.4F, -91.2F, 0f);
		
		// Shrinks each seat's gamer to half size and moves it into a two-by-two grid on the result
		// screen. Seat 0 also gets a full white tint and its Bayrak child shown.
		for (int i = 0; i < masaBehavior.oyuncuSayisi; i++) {
			
			masaBehavior.gamers[i].transform.localScale = new Vector3(0.5f, 0.5f, 1);
			Vector3 skorPosition = sonucScreen.transform.position;

			switch(i) {
			case 0:
				masaBehavior.gamers[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
				masaBehavior.gamers[i].transform.Find("Bayrak").gameObject.SetActive(true);
				skorPosition = new Vector3(-0.71F, 1.07F, 0f);
				break;
			case 1:
				skorPosition = new Vector3(-0.71F, 0.25F, 0f);
				break;
			case 2:
				skorPosition = new Vector3(0.01F, 1.07F, 0f);
				break;
			case 3:
				skorPosition = new Vector3(0.01F, 0.25F, 0f);
				break;
			}
			
			masaBehavior.gamers[i].transform.position = skorPosition;
		}

		// StartCoroutine runs ScoreYaz up to its first yield right away. ScoreYaz therefore reads
		// onlineSonuc after this increment and before the reset to 0 below.
		GameManager.Settings.onlineSonuc++;
		PlayerPrefs.SetInt("onlineSonuc", GameManager.Settings.onlineSonuc);
		PlayerPrefs.Save();

		// The score is posted only for a UserId that is neither empty nor "t".
		if (!GameManager.Settings.UserId.Equals(string.Empty) && !GameManager.Settings.UserId.Equals("t")) {
			StartCoroutine(ScoreYaz());	
		}
	   
		GameManager.Settings.onlineSonuc=0;
		PlayerPrefs.SetInt("onlineSonuc",GameManager.Settings.onlineSonuc);
		PlayerPrefs.Save();
		
		GameManager.Settings.unityAds++;
		
		sonucScreen.transform.Find("SonucImage").transform.Find("Baslik").GetComponent<Text>().text = ((masaBehavior.KupaPuan >= masaBehavior.MacaPuan) ? "Tebrikler kazandın" : "Üzgünüm kaybettin");
		
	}
	
	/// <summary>
	/// Folds the stored onlineSonuc into this game's outcome. With a stored 0, a win gives 1, so
	/// winLose is 1. With a stored 1, a loss gives 0, and the coroutine stops without sending
	/// anything.
	/// </summary>
	private IEnumerator ScoreYaz() {
		string userId = GameManager.Settings.UserId;
		string name = GameManager.Settings.deviceName.Equals(string.Empty) ? GameManager.Settings.UserId : GameManager.Settings.deviceName;
		// Uses the first two letters of the system language enum name, for example "En" from
		// English.
		string country = Application.systemLanguage.ToString().Substring(0,2);
		int avatar = GameManager.Settings.Avatar;
		int elSayisi = masaBehavior.elSayisi;
		
		if (GameManager.Settings.onlineSonuc + ((masaBehavior.KupaPuan >= masaBehavior.MacaPuan) ? 1 : -1) > 0) {
			winLose = 1;
		} else if (GameManager.Settings.onlineSonuc + ((masaBehavior.KupaPuan >= masaBehavior.MacaPuan) ? 1 : -1) < 0) {
			winLose = -1;
		} else {
			winLose = 0;
			yield break;
		}
		
		// Sends the absolute difference in pişti counts between seats 0 and 1, plus seats 2 and 3
		// in four-player games. For counts 3, 1, 0 and 2 the result is |(3-1)+(0-2)| = 0. Double
		// pişti counts are computed the same way.
		int pistiSayisi = masaBehavior.gamers[0].pistiSayisi-masaBehavior.gamers[1].pistiSayisi;
		
		if (masaBehavior.oyuncuSayisi == 4) {
			pistiSayisi += (masaBehavior.gamers[2].pistiSayisi-masaBehavior.gamers[3].pistiSayisi);
		}
		
		pistiSayisi = Mathf.Abs(pistiSayisi);
		
		int doublePistiSayisi = masaBehavior.gamers[0].doublePistiSayisi-masaBehavior.gamers[1].doublePistiSayisi;
		
		if (masaBehavior.oyuncuSayisi == 4) {
			doublePistiSayisi += (masaBehavior.gamers[2].doublePistiSayisi-masaBehavior.gamers[3].doublePistiSayisi);			
		}
		
		doublePistiSayisi = Mathf.Abs(doublePistiSayisi);
		
		int money = 0;
		string rakip = "Computer";
		var system = GameManager.Settings.SYSTEM;
		var version = GameManager.Settings.VERSION;
		var mode = 2;
		// Every field is one path segment in a fixed order, so the order must match what the
		// service expects. The user ID and name are escaped because they may hold arbitrary
		// characters.
		string url = GameManager.WebUrl.SCORE_SET + Uri.EscapeDataString(userId) + "/" + Uri.EscapeDataString(name) + "/" + country + "/" + avatar + "/" + elSayisi + "/" + winLose + "/" + pistiSayisi + "/" + doublePistiSayisi + "/" + money + "/" + rakip + "/" + system + "/" + version + "/" + mode;



		KumSaati.SetActive(true);
		var www = PutScore1(url, onComplete);

		
		yield return null;
	}
	
	private WWW PutScore1(string url, Action onComplete) {
		WWW www = new WWW (url);
		StartCoroutine(WaitForRequest1(www, onComplete));
		return (www);
	}
	
	
	/// <summary>
	/// Waits for the request and hides the hourglass. On success the reply goes into result for
	/// onComplete. On failure this game's winLose is stored as onlineSonuc, so the next game's
	/// ScoreYaz folds it into its own result.
	/// </summary>
	private IEnumerator WaitForRequest1(WWW www, Action onComplete) {
		yield return www;
		
		KumSaati.SetActive(false);
		
		if (www.error == null) {
			
			result = www.text;
			
			onComplete();
			
		} else {
			GameManager.Settings.onlineSonuc = winLose;
			PlayerPrefs.SetInt("onlineSonuc", GameManager.Settings.onlineSonuc);
			PlayerPrefs.Save();
			sonucScreen.transform.Find("SonucImage").transform.Find("Message").transform.GetComponent<Text>().text = this.languageManager.GetTextValue("System1");
		}
	}
	
	private void onComplete() {
		
		ParseScoreUpdate();

		StartCoroutine(getRatings());
	}

	/// <summary>
	/// Expects a JSON object with a string "score1". A non-empty value replaces the total-points
	/// label.
	/// </summary>
	private void ParseScoreUpdate() {
		var dict = Json.Deserialize(result) as Dictionary<string, object>;
		if (dict != null) {
			string score1 = (string)dict["score1"];
			if (!score1.Equals(string.Empty)) {
				sonucScreen.transform.Find("SonucImage").transform.Find("ToplamPuan").GetComponent<Text>().text = score1;
			}
		}
	}

	/// <summary>
	/// Starts only after the score reply has been parsed, so the shared result field isn't
	/// overwritten too early. It requests the ratings for this UserId.
	/// </summary>
	private IEnumerator getRatings() {
		yield return new WaitForSeconds(0.1f);
		var www = GetRating1(GameManager.WebUrl.RATING_GET + Uri.EscapeDataString(GameManager.Settings.UserId) + "/1", onCompleteRatings);
	}
	
	public WWW GetRating1(string url, Action onCompleteRatings) {
		WWW www = new WWW (url);
		StartCoroutine(WaitForRequestRatings1(www, onCompleteRatings));
		return (www);
	}
	
	
	private IEnumerator WaitForRequestRatings1(WWW www, Action onCompleteRatings) {
		yield return www;
		
		if (www.error == null) {
			
			result = www.text;
			
			onCompleteRatings();
			
		}
	}
	
	private void onCompleteRatings() {
		
		ParseUserRatings();
		
	}
	
	
	private void ParseUserRatings() {
		var dict = Json.Deserialize(result) as Dictionary<string, object>;
		if (dict != null) {
			
			// MiniJSON parses JSON integers as long, which is why the value is cast to long. A
			// null or 0 rating leaves the label unchanged.
			long ratingOnline = dict["online"] != null ? (long)dict["online"] : 0;
			
			if (ratingOnline != 0) {
				sonucScreen.transform.Find("SonucImage").transform.Find("OnlineText").transform.GetComponent<Text>().text = this.languageManager.GetTextValue("Rating4") + " : " + ratingOnline.ToString();
			}
			
		}
	}




	
	/// <summary>
	/// Quit confirmed. It tells the others which seat and player ID are leaving, then leaves the
	/// room. OnLeftRoom then disconnects and loads scene 2.
	/// </summary>
	public void OnPauseOKEvent()
	{
		GameManager.Instance.Pause = false;

		photonView.RPC("GamerLeft", PhotonTargets.OthersBuffered, (byte) masaBehavior.thisGamer.GetComponent<Gamer>().pishtiPlayer.GamerNo, (byte) PhotonNetwork.player.ID);

		PhotonNetwork.LeaveRoom();
	}
	
	public void OnPauseCancelEvent()
	{

        // Removes the banner that exit showed when it opened the popup.
        StartApp.StartAppWrapper.removeBanner(StartApp.StartAppWrapper.BannerPosition.TOP);

		GameManager.Instance.Pause = false;
		
		pauseScreen.SetActive(false);
	}
	
	/// <summary>
	/// Incrementing rated here moves it off the multiple of 10, so the rate button stays hidden
	/// until the count reaches the next multiple.
	/// </summary>
	public void OnClickRating() {
		GameManager.Settings.rated++;
		if (GameManager.Settings.rated > 1000) {
			GameManager.Settings.rated = 0;
		}
		PlayerPrefs.SetInt("rated", GameManager.Settings.rated);
		PlayerPrefs.Save();

		Application.OpenURL("https://play.google.com/store/apps/details?id=com.quanenia.pisti");
	}
	
	private WWW PutTalk(string url, Action onCompleteTalk) {
		WWW www = new WWW (url);
		StartCoroutine(WaitForRequestTalk(www, onCompleteTalk));
		return (www);
	}
	
	
	/// <summary>
	/// Only a successful request calls onCompleteTalk, which does nothing.
	/// </summary>
	private IEnumerator WaitForRequestTalk(WWW www, Action onCompleteTalk) {
		yield return www;
		
		if (www.error == null) {
			onCompleteTalk();
		}
	}
	
	private void onCompleteTalk() {
		
	}
	
	private IEnumerator TalkYaz(string _icerik) {
		
		
		string userId = GameManager.Settings.UserId;
		var oyun = 1;
		// Spaces and slashes become underscores before escaping, so the message goes into the URL
		// as one path segment.
		var icerik = _icerik.Replace(' ', '_').Replace('/', '_');
		var url = GameManager.WebUrl.CREATE_MESSAGE + Uri.EscapeDataString(userId) + "/" + Uri.EscapeDataString(icerik) + "/" + GameManager.Settings.IP + "/" + oyun + "/" + GameManager.Settings.SYSTEM;
		var www = PutTalk(url, onCompleteTalk);
		
		
		yield return null;
	}
	
	/// <summary>
	/// Uses the device culture when SmartLocalization supports it. Otherwise a Turkish system
	/// language selects "tr-TR" from the supported list, and any other language keeps the manager's
	/// current language.
	/// </summary>
	private void getLanguage() {
		
		languageManager = LanguageManager.Instance;
		
		SmartCultureInfo deviceCulture = languageManager.GetSupportedSystemLanguage();
		
		if(deviceCulture != null) {
			languageManager.ChangeLanguage(deviceCulture);
		}
		else {
			if(languageManager.NumberOfSupportedLanguages > 0) {
				availableLanguages = languageManager.GetSupportedLanguages();
			}
			culture = Application.systemLanguage.ToString();
			
			string tempLanguage = "en-US";
			
			if (culture != null) {
				if(culture.Equals("Turkish")) {
					tempLanguage = "tr-TR";
				}
			}
				
			if(!tempLanguage.Equals("en-US")) {
				
				foreach(var info in availableLanguages) {
					if(info.languageCode.Equals(tempLanguage)) {
						languageManager.ChangeLanguage(info);
						break;
					}
				}
				
			}
			
		}
		
	}
	
	
	/// <summary>
	/// Forwards local table events to other clients as buffered RPCs, using byte-sized IDs, seats
	/// and card values. It also updates score markers, ends the game or opens the chat popup.
	/// </summary>
	public void OnEvent(EVENT_TYPE Event_Type, Component Sender) {
		
		HumanGamer tmpGamer = null;

		switch (Event_Type) {
		case EVENT_TYPE.PHOTON_CARD_TIKLANDI:
			tmpGamer = Sender.GetComponent<HumanGamer>();
			photonView.RPC("CardTiklandi",PhotonTargets.OthersBuffered, (byte) tmpGamer.pishtiPlayer.ID, (byte) tmpGamer.pishtiPlayer.GamerNo, (byte) tmpGamer.card.CardSayi, (byte)(tmpGamer.BlofYaptimi ? 1 : 0));
			break;
		case EVENT_TYPE.PHOTON_GUESSED:
			tmpGamer = Sender.GetComponent<HumanGamer>();
			photonView.RPC("BlofGuessed",PhotonTargets.OthersBuffered, (byte) tmpGamer.pishtiPlayer.ID, (byte) tmpGamer.pishtiPlayer.GamerNo, (byte) (tmpGamer.blofKarar ? 1 : 0), (byte) (tmpGamer.kartlariTopla ? 1 : 0));
			break;
		case EVENT_TYPE.PHOTON_DECK_CREATED:
			photonView.RPC("DeckCreate",PhotonTargets.OthersBuffered, masaBehavior.deck);
			break;
		case EVENT_TYPE.GAME_SCORE_CHANGED:
			if (GameManager.Settings.MaxPlayer == 4) {
				// In four-player games sonAlan 0 to 3 moves the kupa or maca marker to one side of
				// the table. Other values leave both markers where they are.
				switch (Sender.GetComponent<Masa>().sonAlan) {
				case 0:
					kupa.position = new Vector3(0.03f,-1.65f,0f);
					break;
				case 1:
					maca.position = new Vector3(1.53f,0f,0);
					break;
				case 2:
					kupa.position = new Vector3(0.03f,2.51f,0f);
					break;
				case 3:
					maca.position = new Vector3(-1.53f,0f,0);
					break;
				}
			}
			kupaScore.text = masaBehavior.KupaPuan.ToString();
			macaScore.text = masaBehavior.MacaPuan.ToString();
			break;
		case EVENT_TYPE.GAME_END:
			// The GAME_END registration is removed through GameManager.Events before the result
			// screen is built.
			GameManager.Events.RemoveEvent(EVENT_TYPE.GAME_END);
			setGameEnd();
			break;
		case EVENT_TYPE.START_TALK:
			// Chat opened from a gamer targets that player's ID. The input is cleared and the
			// all-gamers toggle is unchecked, so sendTalk goes to that player unless the toggle is
			// checked again.
			HumanGamer tmpTalkGamer = Sender.GetComponent<HumanGamer>();
			talkToId = tmpTalkGamer.pishtiPlayer.ID;
			talkField.GetComponent<InputField>().text = string.Empty;
			talkAllGamersToggle.GetComponent<Toggle>().isOn = false;
			talkScreen.SetActive(true);
			break;
		}
	}


}
