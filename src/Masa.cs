/*
 * Runs the table for a card game: it builds a random 52-card deck, throws four cards to the table
 * pile, deals four to each seat, passes turns and scores each round. Awake picks one of three
 * setups from the scene: a hidden computer-only demo, one human against computers, or a Photon
 * game where the master builds the deck and other clients rebuild it through DeckAl. Play moves
 * through Hamle 1 (table cards), 2 (hand deal) and 3 (next turn), driven by event listeners.
 * CARD_OK counts table cards landing, GAMER_CARD_ALDIM counts dealt cards through Hazirlar, and
 * GAMER_CARD_ATTIM counts plays through CardSayi, which picks another turn, another deal,
 * collection of leftover table cards, or scoring. Teams are seat 0 against 1 with two players,
 * seats 0 and 2 against 1 and 3 with four.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

/// <summary>
/// Each phase adds only the listeners it needs and removes those of the phase before, so events
/// left over from an earlier phase cannot advance the current one.
/// </summary>
public class Masa : MonoBehaviour, IListener
{

	public int seed = 4;

    //Oyun sahnesine konulan objeler
	public GameObject computerGamer;
	public GameObject humanGamer;
	public GameObject card;  
	
	/// <summary>
	/// Team scores. PuanTopla adds card points, PuanSil takes 10 off, and the round end adds 3 to
	/// the team holding more cards.
	/// </summary>
	[HideInInspector]
	public int KupaPuan;
	[HideInInspector]
	public int MacaPuan;
	/// <summary>
	/// Seat that last collected from the table. It is set to -1 at the start of each round, so the
	/// end-of-deck step only hands leftover table cards to a seat that has collected.
	/// </summary>
	[HideInInspector]
	public int sonAlan;
	/// <summary>
	/// Cards each team collected this round, one per PuanTopla call, reset when the next round
	/// starts.
	/// </summary>
	private int KupaKartSayisi;
	private int MacaKartSayisi;

    //Kart animasyon ozellikleri
	public int masaDeckNo;
	public GameObject deckPlace;
	public float DagitVelocity;
	/// <summary>
	/// Speed passed to CardMove for the four table cards: 2 in the demo, 5 in the other setups.
	/// </summary>
	private float atVelocity;
	/// <summary>
	/// big and transparent are copied onto each new card. The demo uses big transparent cards.
	/// </summary>
	public bool big;
	public bool transparent;

	/// <summary>
	/// Current phase. Assigning Hamle, not this field, also runs the phase. Online, 0 means no
	/// round is running, and only then does DeckAl accept a deck.
	/// </summary>
	private int hamle;
	/// <summary>
	/// Seat whose deal or turn comes next. Written through Sira so that it wraps to 0.
	/// </summary>
	private int sira;
	/// <summary>
	/// Number of dealt cards that have reported arrival through GAMER_CARD_ALDIM.
	/// </summary>
	private int hazirlar;
	/// <summary>
	/// Number of table cards that have reported arrival through CARD_OK.
	/// </summary>
	private int cardSayac;
    [HideInInspector]
    public bool ilkKartlarAlindimi;

    //Zar atildiginda kartlarin dagilma yerleri
    //Masa merkezine gore
    public float[,,] elPlaces = new[,,]{
		{	{-0.99f, -3.41f},{-0.42f, -3.23f},{0.30f, -3.27f},{1.00f, -3.44f}	},
		{	{2.81f, 0.91f},{2.82f, 1.07f},{2.89f, 1.25f},{2.93f, 1.47f}	},
		{	{-0.16f, 4.06f},{0.05f, 3.98f},{0.23f, 4.03f},{0.38f, 4.16f}	},
		{	{-2.82f, 0.92f},{-2.80f, 1.10f},{-2.85f, 1.23f},{-2.91f, 1.37f}	}
	};

    //Bilgisayarlarin elindekikilerin masada gorsellesmesi icin
    //Gonulu oyundaki gamerlarin masadaki yerleri
    private float[,,] demoElPlaces = new[,,]{
		{	{-0.99f, -6f},{-0.37f, -5.87f},{0.35f, -5.91f},{1.05f, -6.08f}	},
		{	{5.01f, 0.91f},{5.02f, 1.07f},{5.09f, 1.25f},{5.13f, 1.47f}	},
		{	{-0.16f, 6.37f},{0.05f, 6.33f},{0.23f, 6.35f},{0.38f, 6.52f}	},
		{	{-5.05f, 0.92f},{-5.03f, 1.1f},{-5.08f, 1.23f},{-5.14f, 1.37f}	}
	};

    //Masaya dagitilan titreklerin kacar derece antigi. 
	//Sadece gorsellesme amacli
	public float[,] elAngles = new[,] { {30f, 15f, -15f, -30f } , {110f, 95f, -100f, -110f}, {-30f, -10f, 15f, 30f}, { -110f, -95f, 100f, 110f } };


    //Masaya atilan kartlarin yigini. Bu yigin sona kalan oyuncu aliyor.
    public Stack masaDeck;
    //Masada atilan karlardan kacinca sirada atilmasi gerektigi
    public int masaLayer;

    //Destedeki kartlarin tutuldugu yigin
    public Stack cardDeck;

    //Destedeki kartlar
    private GameObject Deck;
    //Destelerin kartlarini tutan dizi.
    //Bu dizi olusturan karta aktarilir
    public byte[] deck;

    
	/// <summary>
	/// Seats indexed by local seat number. Online the array has four slots, filled as
	/// AllGamersSetup messages arrive.
	/// </summary>
	public Gamer[] gamers;
    //Masadaki oyuncu sayisi
	[HideInInspector]
	public int oyuncuSayisi;
    /// <summary>
    /// Rounds dealt since setup, increased once per Hamle 1.
    /// </summary>
    public int elSayisi;
	
    //Masadaki kartlari tutan (object) tutan script
    private Card cardBehavior;
	
    //Masadaki objeler (kart,oyaun,toplayan) bu objenin child lari olarak tutulur
    //Yeni sahneye gecilirken bu objenin altindaki tum objeler yok edilir
    private GameObject itemsHolder;
    private Transform transItemsHolder;

    //Her elde nkac kartin atilacagi
    //bluf sureci iqin oyun sonuna kadar takip edilir.
    public int oynamaSayisi;

    [HideInInspector]
	public Transform trans;
	[HideInInspector]
	public Vector3 masaDeckPosition;

	/// <summary>
	/// While true, a played card first triggers a GUESS notification and counts only after
	/// BLOF_YAPILDI. Hamle 2 turns it off for each new deal.
	/// </summary>
	public bool BluffMode;
	
	private int cardSira;
	
	/// <summary>
	/// Cards played since the last deal. The CardSayi setter compares it with four per seat.
	/// </summary>
	private int cardSayi;
    /// <summary>
    /// Running start delay for the next card animation. Each card takes the current value before it
    /// is raised.
    /// </summary>
    private float cardBeklemeZamani;
    /// <summary>
    /// Gap between table-card delays: 0.6 in the demo, 0.2 otherwise, and 0.1 once the first hand
    /// deal has run.
    /// </summary>
    private float waitIncrement;
    /// <summary>
    /// Gap between hand-card delays. It is 0 in the demo, so all dealt cards there start together.
    /// </summary>
    private float dagitimIncrement;
    float bekle;

    //Photon integration 
    
    public GameObject thisGamer;
    public bool isMultiplayer;
    /// <summary>
    /// Avatar index given to the next seat that disconnects online. It starts at 21 and grows by
    /// one per leave.
    /// </summary>
    private int computerAvatar;

    //Play menu
    private string userId;

    public Card yerdekiTekCard;
    public Card blofCard;
    // The next deck from the master, kept until this table has scored its round.
    private byte[] gelenDeck;

    /// <summary>
    /// trans and transItemsHolder are cached first because the seat builders called below place and
    /// parent objects through them. An object tagged Items must exist.
    /// </summary>
    private void Awake()
	{
		trans = transform;
		itemsHolder = GameObject.FindWithTag("Items");
		transItemsHolder = itemsHolder.transform;
		deck = new byte[52];
		cardDeck = new Stack ();
		masaDeck = new Stack ();
		// Table pile point, 0.8 units above the table centre. All four table cards move here.
		masaDeckPosition = new Vector3 (trans.position.x, trans.position.y + 0.8f, trans.position.z);
		masaDeckNo = 0;
		MacaPuan = KupaPuan = 0;
		BluffMode = false;

        userId = GameManager.Settings.UserId;

        if (GameManager.Instance.Scene == SCENES.INTRO)
        {
            waitIncrement = 0.6F;
            dagitimIncrement = 0;
        }
        else
        {
            waitIncrement = 0.2F;
            dagitimIncrement = 0.2F;
        }

        switch (GameManager.Instance.Scene)
        {
            
            case SCENES.INTRO: //Android GameController
                isMultiplayer = false;
                oyuncuSayisi = 4;
                createDemoGamers();
			    deckPlace.transform.position = new Vector3 (5F, -5F, 0F);
			    deckPlace.transform.rotation = Quaternion.identity;
			    // Random first dealer. Hamle 1 moves it on by one before dealing, so the first
			    // deal starts one seat after this.
			    sira = UnityEngine.Random.Range (0, oyuncuSayisi);
				// Starts the first round at once: builds the deck and throws the four table cards.
				Hamle = 1;
                break;

            case 5: //Tek basina
                isMultiplayer = false;
                // Team mode seats four players, otherwise two face each other.
                oyuncuSayisi = GameManager.Settings.esliMi ? 4 : 2;
                createSingleGamers();
                deckPlace.transform.position = new Vector3(2.5F, -2F, 0F);
                // Rotate adds 30 degrees to the pile's current rotation rather than setting it.
                // New cards copy this rotation.
                deckPlace.transform.Rotate(Vector3.forward * 30);
                sira = UnityEngine.Random.Range(0, oyuncuSayisi);
                Hamle = 1;
                break;

            case 10: //Photon Multiplayer
                isMultiplayer = true;
                computerAvatar = 21;
                deckPlace.transform.position = new Vector3(2.5F, -2F, 0F);
                deckPlace.transform.Rotate(Vector3.forward * 30);
                // The local player is seat 0. A user ID longer than 12 characters is shown as the
                // device name instead.
                thisGamer = createGamer(0, (byte)GameManager.Settings.Avatar, userId.Length>12 ? GameManager.Settings.deviceName : userId, (byte)GameManager.Settings.SYSTEM);
                gamers = new Gamer[4];

                gamers[0] = thisGamer.GetComponent<HumanGamer>();
                DagitVelocity = 10;
                atVelocity = 5;
                big = false;
                transparent = false;
                elSayisi = 0;
                // Only the master picks the seat count, the first dealer and the deck. Other
                // clients get oyuncuSayisi and sira from GamerSetup and the deck from DeckAl.
                if (PhotonNetwork.isMasterClient)
                {
                    oyuncuSayisi = GameManager.Settings.esliMi ? 4 : 2;
                    sira = UnityEngine.Random.Range(0, oyuncuSayisi);
                    DeckOlustur();
                }


                 
                break;

          


        }
	}
    #region Oyunun gecisleri
    /// <summary>
    /// Assigning runs the phase at once. 1 starts a round with four table cards, 2 deals four cards
    /// to each seat, and 3 gives the turn to the seat at Sira and moves Sira on. Other values are
    /// only stored. Assigning the same value again runs that phase again.
    /// </summary>
    public int Hamle
	{
		get{
			return hamle;
		}

		set
		{
			hamle = value;
			

			switch(hamle){
				case 1:		 
                    // Drops listeners left from the previous round so that their late events
                    // cannot advance the new one.
                    GameManager.Events.RemoveEvent(EVENT_TYPE.GAMER_CARD_ALDIM);
                    GameManager.Events.RemoveEvent(EVENT_TYPE.GAMER_CARD_ATTIM);
                    hazirlar = 0;
					// Online the deck already came from DeckOlustur on the master or from DeckAl
					// on other clients. Building here would replace it and break the match between
					// clients.
					if(GameManager.Instance.Scene != 10)
					{
						DeckOlustur();
					}
					cardBeklemeZamani = 0;
					// OnEvent counts CARD_OK arrivals. The fourth one starts the hand deal.
					GameManager.Events.AddListener(EVENT_TYPE.CARD_OK, this);
					cardSayac = 0;
					ilkKartlarAlindimi = false;
					masaLayer = 0;
					sonAlan = -1;
					KupaKartSayisi = MacaKartSayisi = 0;
					// The seat that dealt first last round moves on by one.
					Sira++;
					elSayisi++;
					

					for (int i=0;i<4;i++)
					{
						// cardDeck is a stack, so the card pushed last by DeckOlustur or DeckAl
						// comes off first.
						GameObject card = (GameObject)cardDeck.Pop();
						cardBehavior = card.GetComponent<Card>();
						card.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
						// Only the last of the four table cards is face up, and only its rank
						// index (CardSayi % 13, e.g. 31 gives 5) is counted in every seat's
						// CardIzle. The three face-down cards stay unrecorded.
						if(i == 3)
						{
							cardBehavior.cardAc = true;
							int masaSayi = cardBehavior.CardSayi%13;
							int g = 0;
							for (; g< oyuncuSayisi; g++)
                            {
                                gamers[g].CardIzle[masaSayi]++;
                            }
						}
						

						cardBehavior.transparent = transparent;
						cardBehavior.isBig = true;
                        if (GameManager.Instance.Scene != SCENES.INTRO)
                        {
                            cardBehavior.punch = 3;
                        }
       					// direction is ±1. newDirection is 1 in the demo and 1 to 4 otherwise,
       					// since Range's upper bound is exclusive. CardMove therefore gets a
       					// nonzero value between -4 and 4.
       					float direction = UnityEngine.Random.Range(0,2)==0 ? 1 : -1;
						
						int newDirection = UnityEngine.Random.Range(1, GameManager.Instance.Scene == SCENES.INTRO ? 2: 5 );
                        float maxAngle = newDirection / 10F;

                        // masaLayer++ gives each pile card the next layer, so later cards draw
                        // over earlier ones. They are pushed on masaDeck in the same order.
                        StartCoroutine (cardBehavior.CardMove(masaDeckPosition , 0 , atVelocity, direction*newDirection, masaLayer++, cardBeklemeZamani, EVENT_TYPE.CARD_OK));
						
						// With 0.2 the four table cards start at 0, 0.2, 0.4 and 0.6 seconds.
						cardBeklemeZamani += waitIncrement;
						oynamaSayisi = 4;
						masaDeck.Push(cardBehavior);

                     
                            

					}
					break;
				// Deals four cards to each of oyuncuSayisi seats in turn, starting at Sira. After
				// the loop Sira has gone round once and is back at the starting seat.
				case 2:
                    GameManager.Events.RemoveEvent(EVENT_TYPE.GAMER_CARD_ATTIM);
                    // Each dealt card reports GAMER_CARD_ALDIM on arrival, and the Hazirlar setter
                    // counts them.
                    GameManager.Events.AddListener (EVENT_TYPE.GAMER_CARD_ALDIM, this);
                    cardBeklemeZamani = 0;
                    // waitIncrement is not restored, so table cards of later rounds are also
                    // spaced 0.1 apart.
                    waitIncrement = 0.1F;
						BluffMode = false;
						for(int i = 0; i< oyuncuSayisi;i++){
						gamers[Sira].atilanCardSayisi = 0;
						for (int j=0;j<4;j++)
						{
							gamers[Sira].alamadigiCards = new int[4];
							gamers[Sira].alamamaCount = -1;
							GameObject card = (GameObject)cardDeck.Pop();
                            // Only seat 0's cards get a BoxCollider2D.
                            if (gamers[Sira].PlayerNo == 0)
                                card.AddComponent<BoxCollider2D>();
							cardBehavior = card.GetComponent<Card>();
							gamers[Sira].el[j] = cardBehavior;
							int cardSayi = cardBehavior.CardSayi%13;
							gamers[Sira].CardIzle[cardSayi]++;
							card.GetComponent<SpriteRenderer>().sortingLayerName = GameManager.Instance.Scene == SCENES.INTRO ? "Default" : "Foreground";
							cardBeklemeZamani += dagitimIncrement;
							// elNo picks the row in elPlaces and elAngles. With two players, seat
							// 1 uses row 2, the side opposite seat 0.
							int elNo = sira;
							if(oyuncuSayisi == 2 && sira == 1)
								elNo = 2;

							cardBehavior.isBig = false;
                            if (GameManager.Instance.Scene != SCENES.INTRO)
                            {
                                cardBehavior.punch = 3;
                            }
                            // Outside the demo, the seat-0 player sees their own cards face up and
                            // large.
                            if (GameManager.Instance.Scene != SCENES.INTRO && gamers[Sira].PlayerNo == 0)
                            {
                                cardBehavior.cardAc = true;
                                cardBehavior.transparent = transparent;
                                cardBehavior.isBig = true;
                            }
							
							if(GameManager.Instance.Scene != SCENES.INTRO){
								// Hand cards take layers 50 to 53, above the table pile's low
								// layers.
								StartCoroutine (cardBehavior.CardMove(new Vector3(elPlaces[elNo,j,0],elPlaces[elNo,j,1], 0), elAngles[elNo,j], DagitVelocity, 0, 50+j, cardBeklemeZamani, EVENT_TYPE.GAMER_CARD_ALDIM));
							}
							else
							{
								// In the demo, dealt cards are hidden and sent further out, to
								// demoElPlaces.
								card.GetComponent<SpriteRenderer>().enabled = false;
								StartCoroutine (cardBehavior.CardMove(new Vector3(demoElPlaces[elNo,j,0],demoElPlaces[elNo,j,1], 0), elAngles[elNo,j], DagitVelocity, 0, 50+j, cardBeklemeZamani, EVENT_TYPE.GAMER_CARD_ALDIM));
							}
						}
						// Pulls the delay back by two steps after each seat, so each seat starts
						// two steps after the one before and the deals overlap. With 0.2, one
						// seat's cards start at 0.2 to 0.8 and the next seat's at 0.6 to 1.2.
						cardBeklemeZamani -= 2*dagitimIncrement;
						Sira ++;
					}
					
					break;
				case 3:
					// Hands the turn to the seat at Sira through GAMER_SIRA, then moves Sira on so
					// that the next Hamle 3 goes to the following seat.
					GameManager.Events.PostNotification(EVENT_TYPE.GAMER_SIRA, this, gamers[Sira]);
					Sira++;
					
					break;
			}
		}
	}
	
	
	/// <summary>
	/// Once every dealt card has arrived (four per seat, e.g. 8 with two players), it resets the
	/// counters, swaps ALDIM listening for ATTIM and gives the first turn. cardSayi is cleared
	/// through the field, so the CardSayi setter does not run.
	/// </summary>
	public int Hazirlar
	{
		get{
			return hazirlar;
		}
		set{
			hazirlar = value;
			if(hazirlar >=  oyuncuSayisi*4){
				hazirlar = 0;
				cardSayi = 0;
				GameManager.Events.RemoveEvent(EVENT_TYPE.GAMER_CARD_ALDIM);
				GameManager.Events.AddListener (EVENT_TYPE.GAMER_CARD_ATTIM, this);
                Hamle = 3;
				
			}
		}
	}
	/// <summary>
	/// Wraps only on the way up: with two players, 1 + 1 becomes 0.
	/// </summary>
	public int Sira
	{
		get{return sira;}
		set{
			sira = value;
			if(sira > oyuncuSayisi-1)
			{
				sira = 0;
			}
		}
	}
	
	/// <summary>
	/// Each played card increments this, and the setter decides what comes next. While fewer than
	/// four cards per seat have been played, the next seat gets the turn. After the last card, a
	/// non-empty deck means another deal. An empty deck with cards left on the table hands them to
	/// sonAlan through its Hamle 2. An empty table ends the round.
	/// </summary>
	public int CardSayi {
		get {
			return cardSayi;
		}
		set {
			cardSayi = value;
			if(cardSayi < oyuncuSayisi*4)
			{
				Hamle = 3;
			}
			else
			{
				
				if(cardDeck.Count <= 0)
				{
                    if (masaDeck.Count > 0)
                    {
                        // If nobody collected this round, the leftover table cards stay and no
                        // phase follows from here.
                        if (sonAlan >= 0)
                        {
                            if (gamers[sonAlan] is ComputerGamer)
                            {
                                ((ComputerGamer)gamers[sonAlan]).Hamle = 2;
                            }
                            else
                            {
                                ((HumanGamer)gamers[sonAlan]).Hamle = 2;
                            }
                        }
                    }
                    else
                    {
                       // The team with more collected cards gets 3 points, and on a tie neither
                       // does. Example: 27 cards against 25 gives Kupa 3.
                       if(KupaKartSayisi >  MacaKartSayisi){
							KupaPuan += 3;
						}
						else if(MacaKartSayisi > KupaKartSayisi)
						{
							MacaPuan += 3;
						}
						GameManager.Events.PostNotification(EVENT_TYPE.GAME_SCORE_CHANGED, this);
						int scoreLimit = GameManager.Settings.scoreLimit;
						// Either team reaching the limit ends the game, even when both pass it in
						// the same round.
						if(KupaPuan >= scoreLimit || MacaPuan >= scoreLimit){
							GameManager.Events.PostNotification(EVENT_TYPE.GAME_END, this);
						}
						else
						{
							if (GameManager.Instance.Scene == 5)
							{
								Hamle = 1;
							}
							else if (GameManager.Instance.Scene == 10)
							{
								// Online, only the master client builds the next deck and
								// announces it. Other clients wait for DeckAl, which sets Hamle =
								// 1 for them; a deck that came before this round was scored
								// here is dealt now.
								if(PhotonNetwork.isMasterClient)
								{
									DeckOlustur();
									GameManager.Events.PostNotification(EVENT_TYPE.PHOTON_DECK_CREATED, this);
									Hamle = 1;
								}
								else
								{
									// Sets the field, not the property, so phase 0 is recorded
									// without running a phase. DeckAl accepts a deck only in phase
									// 0.
									hamle = 0;
									if (gelenDeck != null)
										DeckAl(gelenDeck);
								}
							}
							
						}

					}
				}
				else
				{
					Hamle = 2;
				}
			}
		}
	}
    #endregion
    /// <summary>
    /// Builds a human seat for the online game from the humanGamer prefab, placed by relative seat:
    /// 0 below the table and 2 above. With four players 1 is right and 3 left; with two, 1 is
    /// above. It reads oyuncuSayisi, so that must be set before the call.
    /// </summary>
    private GameObject createGamer(byte yer, byte _avatar, string _userId, byte _system ){
		GameObject newGamer = null;
		Vector3 pos = trans.position;
		Vector3 cardPos = trans.position;
		switch(yer){
			case 0:
				pos = new Vector3(trans.position.x-1.7F , trans.position.y-3.4F, 0);
				cardPos = new Vector3(trans.position.x, trans.position.y-3.4F, 0);
			break;
			case 1:
				if(oyuncuSayisi == 4)
				{
					pos = new Vector3(trans.position.x+1.97F,trans.position.y+1F,0);
					cardPos = pos;
				}
				else
				{
					pos = new Vector3(trans.position.x,trans.position.y+3.4F,0);
					cardPos = pos;
				}
        break;
			case 2:
				pos = new Vector3(trans.position.x,trans.position.y+3.4F,0);
				cardPos = pos;
			break;
			case 3:
				pos = new Vector3(trans.position.x-1.97F,trans.position.y+1F,0);
				cardPos = pos;
			break;
		}
		 newGamer = (GameObject)Instantiate(humanGamer, pos, humanGamer.transform.rotation);
        newGamer.GetComponent<SpriteRenderer>().sprite =  Gamer.SpriteSec(_avatar);

        newGamer.transform.Find("NameCanvas").transform.Find("Name").GetComponent<Text>().text =_userId;
        HumanGamer hg = newGamer.GetComponent<HumanGamer>();
        hg.PlayerNo = yer;
        hg.pishtiPlayer.Avatar = _avatar;
        hg.pishtiPlayer.UserId = _userId;
        hg.pishtiPlayer.System = _system;
        hg.masa = this;
        // The flag sprite index in the GameItems sheet follows _system: 0 to 3 map to 60 to 63,
        // and any other value keeps 60.
        int bayrakId = 60;
        switch (_system)
        {
            case 0:
                bayrakId = 60;
                break;

            case 1:
                bayrakId = 61;
                break;
            case 2:
                bayrakId = 62;
                break;

            case 3:
                bayrakId = 63;
                break;

        }

        newGamer.transform.Find("Bayrak").gameObject.GetComponent<SpriteRenderer>().sprite = Resources.LoadAll<Sprite>("GameItems")[bayrakId];
        // The local seat is drawn faint (alpha 0.2) and without a flag.
        if (yer == 0)
        {
            newGamer.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.2F);
            newGamer.transform.Find("Bayrak").gameObject.SetActive(false);
        }
        else
        {
            // In four-player mode, seat 1's flag is moved to local x -0.58 and turned.
            if (yer == 1 && oyuncuSayisi == 4)
            {
                newGamer.transform.Find("Bayrak").localPosition = new Vector3(-0.58F, 0.16F, 0);
                newGamer.transform.Find("Bayrak").localRotation = new Quaternion(0, -180, 0, 0);
            }
        }
		hg.CardPosition = cardPos;
        
		newGamer.transform.SetParent(transItemsHolder);
        return newGamer;
	}
	#region Multi Player
    /// <summary>
    /// Applies the master's setup message only when it carries this client's ID. It stores the seat
    /// count and this client's absolute seat, then converts the master's dealer into local
    /// numbering. With four players, dealer 1 seen from seat 3 gives 1 - 3 = -2, wrapped to 2.
    /// </summary>
    public void GamerSetup(byte _gamerNo, byte _ID, byte _sira, byte _oyuncuSayisi)
    {
        Gamer mGamer = thisGamer.GetComponent<Gamer>();

        if (mGamer.pishtiPlayer.ID == _ID)
        {
            oyuncuSayisi = _oyuncuSayisi;
            mGamer.pishtiPlayer.GamerNo = _gamerNo;

            sira = _sira - _gamerNo;
            if (sira < 0)
            {
                sira = oyuncuSayisi + sira;
            }
            
        }
        
    }


    /// <summary>
    /// Creates another player's seat at its position relative to this client. Absolute seat 0 seen
    /// from absolute seat 2 of four gives -2, wrapped to local seat 2. A slot already filled is
    /// left as it is, so repeated messages create nothing.
    /// </summary>
    public void AllGamersSetup(byte _gamerNo, byte _ID, byte _avatar, string _userId, byte _system)
    {
        Gamer mGamer = thisGamer.GetComponent<Gamer>();
        // Setups replayed from before this client's own GamerSetup (oyuncuSayisi still 0) are
        // skipped; the master sends every seat again.
        if (mGamer.pishtiPlayer.ID != _ID && oyuncuSayisi > 0)
        {
            int po = _gamerNo - mGamer.pishtiPlayer.GamerNo;
            if (po < 0)
                po = oyuncuSayisi + po;

            if (gamers[po] == null)
            {

                GameObject newGamer = createGamer((byte)po, _avatar, _userId, _system);
                // With the talk setting on, other players' seats get a collider.
                if (GameManager.Settings.talk)
                    newGamer.AddComponent<BoxCollider2D>();
                
                gamers[po] = newGamer.GetComponent<Gamer>();
                gamers[po].pishtiPlayer.GamerNo = _gamerNo;
                gamers[po].pishtiPlayer.ID = _ID;
                gamers[po].pishtiPlayer.UserId = _userId;
                gamers[po].pishtiPlayer.System = _system;
            }
        }
    }



    /// <summary>
    /// Looks for the first seat holding this ID. The first leave swaps its flag, name and avatar
    /// for a computer avatar and marks the seat disconnected. Then, if this client's seat number
    /// equals the master's and that seat has the turn, its Hamle 4 is run.
    /// </summary>
    public void GamerLeft(byte _ID)
    {
        bool greturn = false;
        for (int i = 0; i < oyuncuSayisi && !greturn; i++)
        {
            // A second leave message for the same ID only hands the turn over, since the master
            // may have changed in between. The cast assumes every online seat is a HumanGamer.
            if (gamers[i] != null && gamers[i].pishtiPlayer.ID == _ID)
            {
                greturn = true;
                if (!((HumanGamer)gamers[i]).isDisconnected)
                {
                    gamers[i].gameObject.transform.Find("Bayrak").gameObject.SetActive(false);
                    gamers[i].gameObject.transform.Find("NameCanvas").gameObject.SetActive(false);
                    // Each leaving player takes the next computer avatar: 21, then 22, and so on.
                    gamers[i].GetComponent<SpriteRenderer>().sprite = Gamer.SpriteSec(computerAvatar++);
                    ((HumanGamer)gamers[i]).isDisconnected = true;
                }
                if (gamers[0].pishtiPlayer.GamerNo == GameManager.Settings.masterClientNo)
                {
                    if (((HumanGamer)gamers[i]).isDisconnected && gamers[i].siraBende)
                    {

                        ((HumanGamer)gamers[i]).Hamle = 4;

                    }
                }
            }
            


        }
    }

    #endregion

    /// <summary>
    /// Places four hidden computer seats for the demo: 6 units below and above the table and 4
    /// units right and left. It sets fast, big, transparent card animations.
    /// </summary>
    void createDemoGamers()
    {
        gamers = new Gamer[4];
        for (int i = 0; i < 4; i++)
        {
            Vector3 pos = trans.position;
            Vector3 cardPos = trans.position;
            switch (i)
            {
                case 0:
                    pos.y -= 6;
                    cardPos.y -= 6;
                    break;
                case 1:
                    pos.x += 4;
                    cardPos.x += 4;
                    break;
                case 2:
                    pos.y += 6;
                    cardPos.y += 6;
                    break;
                case 3:
                    pos.x -= 4;
                    cardPos.x -= 4;
                    break;
            }
            GameObject newGamer = (GameObject)Instantiate(computerGamer, pos, trans.rotation);

            gamers[i] = newGamer.GetComponent<ComputerGamer>();
            gamers[i].PlayerNo = i;
            gamers[i].masa = this;
            newGamer.GetComponent<SpriteRenderer>().enabled = false;
            gamers[i].CardPosition = cardPos;
            
            newGamer.transform.SetParent(transItemsHolder);
       }
        DagitVelocity = 18;
        atVelocity = 2;
        big = true;
        transparent = true;
    }

    /// <summary>
    /// Seat 0 is the human and the rest are computers with avatars i + 20 (21, 22, 23). Positions
    /// match those in createGamer.
    /// </summary>
    void createSingleGamers()
    {
        
        gamers = new Gamer[oyuncuSayisi];
        for(int i =0;i<oyuncuSayisi;i++)
        {
            Vector3 pos = trans.position;
            Vector3 cardPos = trans.position;
            switch (i)
            {
                case 0:
                    pos = new Vector3(trans.position.x - 1.7F, trans.position.y - 3.4F, 0);
                    cardPos = new Vector3(trans.position.x, trans.position.y - 3.4F, 0);
                    break;
                case 1:
                    if (oyuncuSayisi == 4)
                    {
                        pos = new Vector3(trans.position.x + 1.97F, trans.position.y + 1F, 0);
                        cardPos = pos;
                    }
                    else
                    {
                        pos = new Vector3(trans.position.x, trans.position.y + 3.4F, 0);
                        cardPos = pos;
                    }
                    break;
                case 2:
                    pos = new Vector3(trans.position.x, trans.position.y + 3.4F, 0);
                    cardPos = pos;
                    break;
                case 3:
                    pos = new Vector3(trans.position.x - 1.97F, trans.position.y + 1F, 0);
                    cardPos = pos;
                    break;
            }
            GameObject newGamer;
            if (i == 0)
            {
                newGamer = (GameObject)Instantiate(humanGamer, pos, humanGamer.transform.rotation);
                newGamer.transform.Find("Bayrak").gameObject.SetActive(false);
                newGamer.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.2F);
                gamers[i] = newGamer.GetComponent<HumanGamer>();
            }
            else
            {
                newGamer = (GameObject)Instantiate(computerGamer, pos, computerGamer.transform.rotation);
                gamers[i] = newGamer.GetComponent<ComputerGamer>();
            }
            gamers[i].pishtiPlayer.Avatar = (byte)(i==0 ? GameManager.Settings.Avatar : i+20) ;
            gamers[i].GetComponent<SpriteRenderer>().sprite = Gamer.SpriteSec(gamers[i].pishtiPlayer.Avatar);
            if(i == 0)
            {
                // A user ID longer than 12 characters is shown as the device name instead.
                gamers[i].transform.Find("NameCanvas").transform.Find("Name").GetComponent<Text>().text = userId.Length<=12 ? userId : GameManager.Settings.deviceName;
            }
            gamers[i].masa = this;
            gamers[i].PlayerNo = i;
            gamers[i].CardPosition = cardPos;
            
            newGamer.transform.SetParent(transItemsHolder);
            

        }
        DagitVelocity = 10;
        atVelocity = 5;
        big = false;
        transparent = false;
        elSayisi = 0;
    }

    /// <summary>
    /// Credits one collected card to the collecting seat's team: its Puan to the score and one to
    /// the card count. It also records the seat as the last collector.
    /// </summary>
    public void PuanTopla(Card card, int gamerNo)
	{
        sonAlan = gamerNo;
        int Puan = card.Puan;
        
		if(oyuncuSayisi == 2)
		{
			if(gamerNo == 0){
				KupaPuan += Puan;
				KupaKartSayisi ++;
			}
			else
			{
				MacaPuan += Puan;
				MacaKartSayisi ++;
			}
		}
		else
		{
			if(gamerNo == 0 || gamerNo == 2){
				KupaPuan += Puan;
				KupaKartSayisi++;
			}
			else
			{
				MacaPuan += Puan;
				MacaKartSayisi ++;
			}
		}
        GameManager.Events.PostNotification(EVENT_TYPE.GAME_SCORE_CHANGED, this);
	}
	/// <summary>
	/// Takes 10 points from the seat's team, using the same team mapping as PuanTopla. Nothing
	/// stops the score from going below zero.
	/// </summary>
	public void PuanSil(int gamerNo)
	{
		if(oyuncuSayisi == 2)
		{
			if(gamerNo == 0){
				KupaPuan -= 10;
				
			}
			else
			{
				MacaPuan -= 10;
				
			}
		}
		else
		{
			if(gamerNo == 0 || gamerNo == 2){
				KupaPuan -= 10;
				
			}
			else
			{
				MacaPuan -= 10;
				
			}
		}
        GameManager.Events.PostNotification(EVENT_TYPE.GAME_SCORE_CHANGED, this);
    }
	
	#region Deste olusturma
	/// <summary>
	/// Clears the previous round's cards and builds 52 new ones, each at a random unused suit and
	/// rank. Values, also stored in deck, are suit * 13 + rank, so 0 to 51.
	/// </summary>
	private void DeckOlustur(){

        // Only children tagged Card are destroyed; seats stay.
        foreach (Transform child in transItemsHolder)
        {
            if (child.tag.Equals("Card"))
            {
                Destroy(child.gameObject);
            }
        }
        GameObject newCard = null;
        float orderDecrement = 0;

        float xIncrement = 0;
        byte[,] drawDeck = new byte[4, 13];
        for (int b = 0; b < 4; b++)
        {
            for (int c = 0; c < 13; c++)
            {
                drawDeck[b, c] = 0;
            }
        }
        var random1 = 0;
        var random2 = 0;
        var value = 0;
        int sortingOrderNo = 100;
        float zer = 0f;
        for (int a = 0; a < 52; a++)
        {




            // Draws a random suit and rank until the pair is unused, creating the card on that
            // pass. The loop then ends because the slot is still 0, and the slot is marked 1 after
            // it. Later cards need more tries as the deck fills.
            do
            {
                random1 = UnityEngine.Random.Range(0, 4);
                random2 = UnityEngine.Random.Range(0, 13);
                value = random2;

                if (drawDeck[random1, random2] == 0)
                {
                    switch (random1)
                    {
                        case 1:
                            value += 100;
                            break;
                        case 2:
                            value += 200;
                            break;
                        case 3:
                            value += 300;
                            break;
                    }

                    if (value >= 100)
                    {
                        // Turns suit*100 + rank into suit*13 + rank, taking the first digit as the
                        // suit: 205 gives 5 + 2*13 = 31. Suit-0 values stay below 100 and are
                        // already right.
                        value = (value % 100) + (int.Parse(value.ToString().Substring(0, 1)) * 13);
                    }

                    newCard = (GameObject)Instantiate(card, trans.position, card.transform.rotation);
                    newCard.transform.SetParent(transItemsHolder);
                    // Each new card gets a higher sorting order and sits 0.003 further right. The
                    // last card, which Pop returns first, therefore draws on top.
                    newCard.GetComponent<SpriteRenderer>().sortingOrder = sortingOrderNo;
                    sortingOrderNo += 1;

                    newCard.transform.position = new Vector3(deckPlace.transform.position.x + zer, deckPlace.transform.position.y, deckPlace.transform.position.z);
                    zer += 0.003F;


                    newCard.transform.rotation = deckPlace.transform.rotation;
                    cardBehavior = newCard.GetComponent<Card>();
					cardBehavior.CardSayi = value;
					deck[a] = (byte)value;
                    // Points by suit and rank index: rank 0 or 10 of any suit gives 1, suit 0 rank
                    // 1 gives 2, suit 3 rank 9 gives 3, and all others 0. DeckAl repeats these
                    // rules; each client computes points itself, so a change must go in both
                    // places.
                    int Renk = value / 13;
					int Sayi = value % 13;
					cardBehavior.Puan = 0;
					if(Sayi == 10 || Sayi == 0)
					{
						cardBehavior.Puan = 1;
					}
					else if(Renk == 0 && Sayi==1)
					{
						cardBehavior.Puan = 2;
					}
					else if(Renk == 3 && Sayi == 9)
					{
						cardBehavior.Puan = 3;
					}
					cardBehavior.CardSetup();
					cardBehavior.transparent = transparent;
					cardBehavior.isBig = big;
					cardBehavior.CardAtama();
					cardDeck.Push(newCard);
                    orderDecrement -= 0.001F;
                    xIncrement += 0.150f;
                }

            } while (drawDeck[random1, random2] == 1);

            drawDeck[random1, random2] = 1;

        }

        GameManager.Instance.MasaLayer = 0;
	}

    /// <summary>
    /// Rebuilds the master's deck from its 52 values in array order. Cards are pushed, and later
    /// popped, in the same order as on the master, so every client deals the same cards. It ends by
    /// starting the round with Hamle 1, which does not rebuild the deck online.
    /// </summary>
    public void DeckAl(byte[] _deck)
    {      
        // While a round is still being played or collected here, the deck waits for its end.
        if (hamle != 0)
        {
            // Only the newest waiting deck is kept; a later one replaces it.
            gelenDeck = _deck;
            return;
        }
        gelenDeck = null;
        foreach (Transform child in transItemsHolder)
        {
            if (child.tag.Equals("Card"))
            {
                Destroy(child.gameObject);
            }
        }
        GameObject newCard = null;
        float orderDecrement = 0;

        float xIncrement = 0;

        int sortingOrderNo = 100;
        float zer = 0f;
        for (int c= 0; c < 52; c++)
        {
            newCard = (GameObject)Instantiate(card, trans.position, card.transform.rotation);
            newCard.transform.SetParent(transItemsHolder);
            newCard.GetComponent<SpriteRenderer>().sortingOrder = sortingOrderNo;
            sortingOrderNo += 1;
            newCard.transform.position = new Vector3(deckPlace.transform.position.x + zer, deckPlace.transform.position.y, deckPlace.transform.position.z);
            zer += 0.003F;
            newCard.transform.rotation = deckPlace.transform.rotation;
            int deckVal = _deck[c];
            int Renk = deckVal / 13;
            int Sayi = deckVal % 13;
            cardBehavior = newCard.GetComponent<Card>();
            cardBehavior.CardSayi = deckVal;
            cardBehavior.Puan = 0;
            if (Sayi == 10 || Sayi == 0)
            {
                cardBehavior.Puan = 1;
            }
            else if (Renk == 0 && Sayi == 1)
            {
                cardBehavior.Puan = 2;
            }
            else if (Renk == 3 && Sayi == 9)
            {
                cardBehavior.Puan = 3;
            }
            cardBehavior.CardSetup();
            // Cards built here are always opaque, whatever transparent holds.
            cardBehavior.transparent = false;
            cardBehavior.isBig = big;
            cardBehavior.CardAtama();
            cardDeck.Push(newCard);
            orderDecrement -= 0.001F;
            xIncrement += 0.150f;

        }
        GameManager.Instance.MasaLayer = 0;
        Hamle = 1;
    }
    #endregion

    #region Event handler
    public void OnEvent(EVENT_TYPE Event_Type, Component Sender)
    {

        switch (Event_Type)
        {
            case EVENT_TYPE.CARD_OK:
                cardSayac++;
                // Fires on the fourth CARD_OK, one per table card. The listener is removed first
                // so that no later CARD_OK adds to cardSayac.
                if (cardSayac > 3)
                {
                    GameManager.Events.RemoveEvent(Event_Type);
                    Hamle = 2;
                }
                break;

            case EVENT_TYPE.BLOF_YAPILDI:
                GameManager.Events.RemoveEvent(Event_Type);
                CardSayi++;
                break;

            case EVENT_TYPE.GAMER_CARD_ALDIM:
                // Each dealt card arriving also removes any BLOF_YAPILDI listener.
                GameManager.Events.RemoveEvent(EVENT_TYPE.BLOF_YAPILDI);
                Hazirlar++;
                break;
            case EVENT_TYPE.GAMER_CARD_ATTIM:
                // Outside bluff mode a played card counts at once. In bluff mode, GUESS goes to
                // gamers[Sira]. Hamle 3 has already moved Sira on, so that is the seat after the
                // one that played. The card counts only when BLOF_YAPILDI arrives.
                if (!BluffMode)
                {
                    CardSayi++;
                }
                else
                {
                    GameManager.Events.PostNotification(EVENT_TYPE.GUESS, this, gamers[Sira]);
                    GameManager.Events.AddListener(EVENT_TYPE.BLOF_YAPILDI, this);
                }
                break;
        }
    }
    #endregion
}
