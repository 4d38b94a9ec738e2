/*
 * Drives one seat at the card table: a local player who clicks cards, or a seat whose plays and
 * guesses come from another table or are made for it. Events posted through GameManager.Events
 * reach OnEvent, which sets flags such as siraBende and kartlariTopla and assigns Hamle. Each
 * assignment to Hamle runs one step at once, such as playing a card, collecting, showing guess
 * tiles or announcing a guess. FixedUpdate advances a turn timer on the name canvas slider while
 * siraBende is set, and makes a move when the timer runs out. Plays and guesses from another table
 * enter through CardTiklandi and BlofGuessed and wait in coroutines until this table reaches the
 * matching turn or Hamle step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class HumanGamer : Gamer, IListener
{
    public GameObject slider;
    private Slider _slider;
    public GameObject talk1;
    public GameObject talk2;
    public Text talkText1;
    public Text talkText2;

    /// <summary>
    /// Backing field of Hamle; tahminSendeIseYap writes it directly so it can move to 6 without
    /// running the setter's steps.
    /// </summary>
    private int hamle;
    /// <summary>
    /// Slider units added per second of FixedUpdate time.
    /// </summary>
    private float oynamaZamani;
    /// <summary>
    /// Hint card marked in GAMER_SIRA when cardHelpOdul is set; cleared whenever the setter or
    /// siraSendeIseOyna plays a card.
    /// </summary>
    private Card helpCard;
    /// <summary>
    /// In multiplayer, true lets this table play for the seat (Hamle 4 or 9) and guess for it
    /// (Hamle 5) instead of waiting for its player.
    /// </summary>
    public bool isDisconnected = false;
    /// <summary>
    /// Seat ID recorded when a non-zero seat's timer runs out; the CARD_AT handler compares the
    /// sender's value with its own ID.
    /// </summary>
    int latedID;
    // Set when this table gives the seat its turn; a play from another table waits for it.
    private bool siraGeldi;

    public Card card;
    /// <summary>
    /// Card clicked while siraBende was false, kept until GAMER_SIRA plays it through Hamle 9;
    /// cases 3, 4 and 9 clear it.
    /// </summary>
    private Card oynananCard;

    public GameObject karo;
    /// <summary>
    /// Last guess tile created by showGuess, later replaced by the tile whose click arrives through
    /// KARO_TIKLANDI.
    /// </summary>
    private Guess karoBehavior;

    // Use this for initialization
    void Start()
    {
        // Slider and both talk bubbles are found by child name under NameCanvas and hidden; a
        // renamed child makes Find return null and Start throws.
        hamle = 0;
        slider = gameObject.transform.Find("NameCanvas").gameObject.transform.Find("Slider").gameObject;
        _slider = slider.GetComponent<Slider>();
        slider.SetActive(false);
        talk1 = gameObject.transform.Find("NameCanvas").gameObject.transform.Find("Talk1").gameObject;
        talk2 = gameObject.transform.Find("NameCanvas").gameObject.transform.Find("Talk2").gameObject;
        talkText1 = talk1.transform.Find("Text").gameObject.GetComponent<Text>();
        talkText2 = talk2.transform.Find("Text").gameObject.GetComponent<Text>();
        talk1.SetActive(false);
        talk2.SetActive(false);
        oynamaZamani = 0.4f;
        helpCard = null;
        oynananCard = null;
        isDisconnected = false;
    }

    /// <summary>
    /// Assigning Hamle stores the step and runs it at once, so assigning the same value twice runs
    /// the step twice; 0 and values without a case only store it.
    /// </summary>
    public int Hamle
    {
        get
        {
            return hamle;
        }

        set
        {
            hamle = value;
            int kartYeri = -1;
            switch (hamle)
            {
                case 1: // Tıklanan cardı al ve oynat.
                    // cardBul also sets the collect decision from the top table card; -1 means the
                    // clicked card is not in el, so nothing is played.
                    kartYeri = cardBul(card.CardSayi);
                    if (kartYeri != -1)
                    {
                        if (masa.isMultiplayer)
                            GameManager.Events.PostNotification(EVENT_TYPE.PHOTON_CARD_TIKLANDI, this);

                        siraBende = false;
                        _slider.value = 0;
                        slider.SetActive(false);
                        helpCard = null;
                        CardAt(kartYeri);
                    }
                    break;
                case 2: // Topla
                    siraBende = true;
                    // CardTopla is looked up by name through Invoke and runs 0.6 seconds later;
                    // siraBende is set so this seat counts the GAMER_CARD_TOPLADIM events.
                    Invoke("CardTopla", 0.6f);
                    break;
                // Timeout move: plays the first non-empty slot of the four in el, and elNullmi
                // turns true on the first hit to end the loop. The collect rule matches cardBul's,
                // but nothing is added to alamadigiCards.
                case 3:
                    bool elNullmi = false;
                    for (int i = 0; i < 4 && !elNullmi; i++)
                    { 
                        if (el[i] != null)
                        {
                            elNullmi = true;
                            card = el[i].GetComponent<Card>();
                            toplanacakKartSayisi = 0;
                            if (masa.masaDeck.Count > 0)
                            {
                                Card _card = (Card)masa.masaDeck.Peek();
                                if (_card != null)
                                {
                                    if (card.CardSayi % 13 == 10)
                                    {
                                        kartlariTopla = true;

                                    }
                                    else if (card.CardSayi % 13 == _card.CardSayi % 13)
                                    {
                                        kartlariTopla = true;
                                    }
                                    else
                                    {
                                        AlamadigiCard = _card.CardSayi;

                                    }
                                }
                            }

                            if (masa.isMultiplayer)
                                GameManager.Events.PostNotification(EVENT_TYPE.PHOTON_CARD_TIKLANDI, this);

                            oynananCard = null;
                            CardAt(i);
                        }
                    }
                    break;
                case 4: // PC oyna ve pc oynasın
                    // GAMER_SIRA sets this for a disconnected seat in multiplayer on the master
                    // client's table; unlike cases 1, 3 and 9, it posts PHOTON_CARD_TIKLANDI
                    // without checking masa.isMultiplayer.
                    kartYeri = computerPlay();
                    if (kartYeri != -1)
                    {
                        siraBende = false;
                        _slider.value = 0;
                        slider.SetActive(false);
                        helpCard = null;
                        card = el[kartYeri].GetComponent<Card>();

                        GameManager.Events.PostNotification(EVENT_TYPE.PHOTON_CARD_TIKLANDI, this);

                        oynananCard = null;
                        CardAt(kartYeri);
                    }
                    break;
                case 5:
                    // Single player or seat 0 gets two clickable tiles. A disconnected seat gets a
                    // random guess of 0 or 1 (int Range excludes 2), made only on the master
                    // client's table. Any other seat waits for BlofGuessed.
                    if (!masa.isMultiplayer || PlayerNo == 0)
                    {
                        GameManager.Events.AddListener(EVENT_TYPE.KARO_TIKLANDI, this);
                        showGuess();
                    }
                    else if (isDisconnected && masa.thisGamer.GetComponent<Gamer>().pishtiPlayer.GamerNo == GameManager.Settings.masterClientNo)
                        autoGuess(UnityEngine.Random.Range(0, 2));
                    break;
                case 6:
                    // Stops the timer and posts GUESSED, plus PHOTON_GUESSED in multiplayer; on
                    // the autoGuess and KARO_TIKLANDI paths, makeGuess runs about a second after
                    // these posts.
                    siraBende = false;
                    _slider.value = 0;
                    slider.SetActive(false);
                    GameManager.Events.PostNotification(EVENT_TYPE.GUESSED, this);
                    if (masa.isMultiplayer == true)
                    {
                        GameManager.Events.PostNotification(EVENT_TYPE.PHOTON_GUESSED, this);
                    }
                    break;
                case 9: // Bekletilen cardı şimdi oyna.
                    // In bluff mode the seat registers for GUESSED before the card goes down.
                    if (masa.BluffMode == true)
                    {
                        GameManager.Events.AddListener(EVENT_TYPE.GUESSED, this);
                        makeBlof("Pişti");
                    }

                    // Needs oynananCard set, and GAMER_SIRA checks that before choosing 9. If the
                    // card has left el, cardBul returns -1 and the card stays buffered.
                    kartYeri = cardBul(oynananCard.CardSayi);
                    if (kartYeri != -1)
                    {
                        if (masa.isMultiplayer)
                            GameManager.Events.PostNotification(EVENT_TYPE.PHOTON_CARD_TIKLANDI, this);

                        siraBende = false;
                        _slider.value = 0;
                        slider.SetActive(false);
                        helpCard = null;
                        oynananCard = null;
                        CardAt(kartYeri);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The turn timer counts only while siraBende is true; from 0 at 0.4 per second it reaches 10
    /// after 25 seconds.
    /// </summary>
    void FixedUpdate()
    {
        if (siraBende == true) // Eğer sıra bende ise şu işlemleri harapla : oyna işlemi
        {
            if (_slider.value < 10)
            {
                _slider.value += oynamaZamani * Time.deltaTime;
            }
            else
            {
                // On timeout the slider restarts from 0; outside multiplayer nothing else happens,
                // and counting resumes while siraBende stays true.
                _slider.value = 0;
                if (PlayerNo == 0)
                {
                    // Seat 0 moves for itself: a pending guess (hamle 5) becomes guess 1,
                    // otherwise Hamle 3 plays the first card in hand.
                    if (GameManager.Settings.isMultiplayer == true)
                    {
                        siraBende = false;
                        slider.SetActive(false);
                        if (hamle == 5) autoGuess(1); else Hamle = 3;
                        return;
                    }
                }
                else 
                {
                    if(GameManager.Settings.isMultiplayer == true)
                    {
                        // Another seat's timeout is announced with CARD_AT; siraBende stays set,
                        // so its slider counts again from 0.
                        latedID = pishtiPlayer.ID;
                        GameManager.Events.PostNotification(EVENT_TYPE.CARD_AT, this);
                        return;
                    }
                    

                }
               
            }
        }

    }



    /// <summary>
    /// Creates two guess tiles from the karo prefab at offsets (1.0, 4.0) and (2.7, 4.0) from
    /// trans, at 0.7 alpha and parented to this object; tile i carries guess i and the text Guess1
    /// or Guess2.
    /// </summary>
    private void showGuess()
    {
        float x = 1.0f, y = 4.0f;
        for (int i = 0; i < 2; i++)
        {
            Vector3 vec = trans.position;
            vec.x += x;
            vec.y += y;

            GameObject go = (GameObject)Instantiate(karo, vec, trans.rotation);
            go.transform.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.7f);
            karoBehavior = go.GetComponent<Guess>();
            karoBehavior.human = this;
            go.transform.SetParent(gameObject.transform);
            karoBehavior.GuessStr = languageManager.GetTextValue("Guess" + (i + 1));
            karoBehavior.guess = i;
            x += 1.7f;
        }
    }

    // A guess made without a tile: the local player's time ran out, or the seat of a player who left.
    private void autoGuess(int guess)
    {
        // Clears tiles tagged Karo under trans, stops tile clicks, stores the guess, runs
        // makeGuess by name after 1 second and moves to Hamle 6 at once, as the KARO_TIKLANDI path
        // does.
        foreach (Transform child in trans)
            if (child.tag.Equals("Karo")) Destroy(child.gameObject);
        GameManager.Events.RemoveEvent(EVENT_TYPE.KARO_TIKLANDI);
        setGuess(guess);
        Invoke("makeGuess", 1.0f);
        Hamle = 6;
    }

    /// <summary>
    /// Returns the el slot (0 to 3) holding cardNo, or -1. On a hit it checks the top card of
    /// masa.masaDeck: CardSayi % 13 of 10 always sets kartlariTopla, and equal remainders set it
    /// too (17 on 30 gives 4 and 4). Otherwise the top card goes to AlamadigiCard and
    /// alamadigiCards (17 on 5). With an empty masaDeck it only resets toplanacakKartSayisi.
    /// </summary>
    private int cardBul(int cardNo)
    {
        for (int i = 0; i < 4; i++)
        {
            if (el[i] != null)
            {
                if (el[i].CardSayi == cardNo)
                {
                    toplanacakKartSayisi = 0;
                    if (masa.masaDeck.Count > 0)
                    {
                        Card _card = (Card)masa.masaDeck.Peek();
                        if (_card != null)
                        {
                            if (cardNo % 13 == 10)
                            {
                                kartlariTopla = true;

                            }
                            else if (cardNo % 13 == _card.CardSayi % 13)
                            {
                                kartlariTopla = true;
                            }
                            else
                            {
                                AlamadigiCard = _card.CardSayi;
                                // alamamaCount is increased before the write, so with alamamaCount
                                // at 0 the entry lands at index 1.
                                alamadigiCards[++alamamaCount] = AlamadigiCard;
                            }
                        }
                    }
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Every seat may receive this; only the one whose pishtiPlayer.ID equals _ID starts waiting
    /// for its turn to play the card.
    /// </summary>
    public void CardTiklandi(byte _ID, byte _cardNo, byte bloffMode)
    {
        if (pishtiPlayer.ID == _ID)
        {
            StartCoroutine(siraSendeIseOyna(_cardNo, bloffMode));
        }
    }

    /// <summary>
    /// Same ID filter, for a guess made at another table.
    /// </summary>
    public void BlofGuessed(byte _ID, byte _blofKarar, byte _kartlariTopla)
    {
        if (pishtiPlayer.ID == _ID)
        {
            StartCoroutine(tahminSendeIseYap(_blofKarar, _kartlariTopla));
        }
    }

    // A guess from another table is made when this table asks the seat for it (Hamle 5).
    private IEnumerator tahminSendeIseYap(byte _blofKarar, byte _kartlariTopla)
    {
        // Polls once per frame; the coroutine keeps waiting for as long as the seat does not reach
        // Hamle 5.
        while (hamle != 5)
        {
            yield return null;
        }
        // Written to the field, not Hamle, so case 6 does not post GUESSED or PHOTON_GUESSED for a
        // guess that came from elsewhere.
        hamle = 6;
        siraBende = false;
        _slider.value = 0;
        slider.SetActive(false);
        // Each byte decodes as 1 to true and any other value to false; setGuess then gets 0 when
        // blofKarar is true and 1 otherwise.
        blofKarar = (_blofKarar == 1 ? true : false);
        kartlariTopla = (_kartlariTopla == 1 ? true : false);
        makeGuess();
        setGuess((blofKarar ? 0 : 1));
    }

    // A play from another table is judged against this table only when its turn has come here.
    private IEnumerator siraSendeIseOyna(byte _cardNo, byte bloffMode)
    {
        while (!siraGeldi)
        {
            yield return null;
        }
        // If the card is not in el, siraGeldi stays true and this coroutine ends without playing.
        int at = cardBul(_cardNo);
        if (at != -1)
        {
            // Cleared on a hit so that a later play from another table waits for the next
            // GAMER_SIRA.
            siraGeldi = false;
            if (bloffMode == 1)
            {
                masa.BluffMode = true;
                BlofYaptimi = true;
                makeBlof(languageManager.GetTextValue("Guess2"));
            }
            else
            {
                BlofYaptimi = false;
            }
            card = el[at].GetComponent<Card>();
            siraBende = false;
            _slider.value = 0;
            slider.SetActive(false);
            helpCard = null;
            CardAt(at);
        }
    }

    /// <summary>
    /// Called by name through Invoke from the GUESSED handler, two seconds after a guess, to start
    /// collecting; renaming it breaks those calls at run time only.
    /// </summary>
    private void setHamle()
    {
        Hamle = 2;
    }

    private void OnMouseDown()
    {
        // Only in scene 10: a click looks through every 2D collider under the mouse and posts
        // START_TALK for the first one tagged Player.
        if (GameManager.Instance.Scene == 10)
        {
            RaycastHit2D[] _hit = Physics2D.RaycastAll(new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y), Vector2.zero, 0f);
            GameObject go = null;
            for (int i = 0; i < _hit.Length && go == null; i++)
            {
                if (_hit[i].collider.gameObject.CompareTag("Player"))
                {
                    go = _hit[i].collider.gameObject;
                }
            }
            if (go != null)
            {
                GameManager.Events.PostNotification(EVENT_TYPE.START_TALK, go.GetComponent<HumanGamer>());
            }
        }
    }

    public void OnEvent(EVENT_TYPE Event_Type, Component Sender)
    {
        // CARD_TIKLANDI, KARO_TIKLANDI and GUESSED are registered in this class and removed once
        // handled, so each registration is acted on once.
        switch (Event_Type)
        {
            case EVENT_TYPE.CARD_OK:
                // Once the card lands, the seat collects now unless a bluff is pending; otherwise
                // it announces GAMER_CARD_ATTIM, and in bluff mode the GUESSED handler decides on
                // collecting.
                GameManager.Events.RemoveEvent(Event_Type);
                GameManager.Events.RemoveEvent(EVENT_TYPE.CARD_TIKLANDI);
                GameManager.Events.RemoveEvent(EVENT_TYPE.BLOF_YAPILDI);
                if (kartlariTopla == true && masa.BluffMode == false)
                {
                    Hamle = 2;
                }
                else
                {
                    siraBende = false;
                    GameManager.Events.PostNotification(EVENT_TYPE.GAMER_CARD_ATTIM, this);
                }
                break;
            case EVENT_TYPE.GAMER_CARD_TOPLADIM :
                if(siraBende==true) { // Bütün oyuncular aynı işlemi yapabilir. O yüzden sıra bende olmalı
                    Destroy(Sender.gameObject);
                    // Counts down from the number of cards being collected; only reaching exactly
                    // 0 ends the turn with GAMER_CARD_ATTIM.
                    toplanacakKartSayisi--;
                    if (toplanacakKartSayisi == 0)
                    {
                        siraBende = false;
                        GameManager.Events.RemoveEvent(Event_Type);
                        GameManager.Events.PostNotification(EVENT_TYPE.GAMER_CARD_ATTIM, this);
                    }
                }
                break;
            case EVENT_TYPE.GAMER_SIRA:
                siraBende = true;
                // siraGeldi releases a waiting siraSendeIseOyna, and siraBende starts the timer.
                siraGeldi = true;
                // Local control unless the seat is disconnected in multiplayer: an optional hint
                // card, the timer and card clicks through Card.TIKLA.
                if(!GameManager.Settings.isMultiplayer || !isDisconnected)
                {
                    if (GameManager.Settings.cardHelpOdul == true)
                    {
                        int _cardYeri = cardOner();
                        if (_cardYeri > -1)
                        {
                            helpCard = el[_cardYeri].GetComponent<Card>();
                            helpCard.Hamle = 2;
                        }
                    }
                    slider.SetActive(true);
                    GameManager.Events.AddListener(EVENT_TYPE.CARD_TIKLANDI, this);
                    Card.TIKLA = true;
                }
                else
                {
                    // For a disconnected seat, only the master client's table picks a card (Hamle
                    // 4); other tables play a card buffered from another table, if there is one.
                    if(masa.thisGamer.GetComponent<Gamer>().pishtiPlayer.GamerNo == GameManager.Settings.masterClientNo)
                    {
                        Hamle = 4;
                    }
                    else
                    {
                        if (oynananCard != null)
                        {
                            Hamle = 9;
                        }
                    }
                }

                break;

            case EVENT_TYPE.CARD_TIKLANDI: // Event Listener : OK
                // Removing the listener first means only the first click of the turn is handled.
                GameManager.Events.RemoveEvent(Event_Type);
                card = (Card)Sender;
                // A bluff needs blofluMu on, exactly one card on the table and oynamaSayisi below
                // 52. It starts when ranks match by % 13 (27 on 14 gives 1 and 1) or the card is
                // flagged bloflu, and that flag is then cleared.
                if (GameManager.Settings.blofluMu == true && masa.masaDeck.Count == 1 && masa.oynamaSayisi < 52)
                {
                    Card _card = (Card)masa.masaDeck.Peek();
                    if (_card.CardSayi % 13 == card.CardSayi % 13 || card.bloflu == true)
                    {
                        card.bloflu = false;
                        masa.BluffMode = true;
                        BlofYaptimi = true;
                    }
                }
                if (siraBende == true)
                {
                    if (BlofYaptimi == true)
                    {
                        makeBlof(languageManager.GetTextValue("Guess2"));
                    }else
                    {
                        BlofYaptimi = false;
                    }
                    Hamle = 1; // CardBul ve çalıştır
                }
                else // oynanan Cardı otomatik veya sonradan oynaması için bekletiyoruz
                {
                    // Not this seat's turn: the card is kept for Hamle 9, and Hamle 0 has no case,
                    // so nothing is played now.
                    oynananCard = (Card)Sender;
                    Hamle = 0;
                }
                break;
            case EVENT_TYPE.CARD_AT: // Süresi dolan oyuncu bu oyuncu ise Photon ile kart tıklandı bildirilir
                // Sender is the seat whose timer ran out; the listener whose own ID equals that
                // latedID and that holds a card reports the play with PHOTON_CARD_TIKLANDI.
                HumanGamer _humanGamer = Sender.GetComponent<HumanGamer>();
                if (_humanGamer.latedID == pishtiPlayer.ID && card != null)
                {
                    GameManager.Events.PostNotification(EVENT_TYPE.PHOTON_CARD_TIKLANDI, this);
                }
                break;
            case EVENT_TYPE.GUESS:
                // Restarts the timer for a guess, and Hamle 5 decides who makes it.
                siraBende = true;
                slider.SetActive(true);
                Hamle = 5;
                break;
            case EVENT_TYPE.KARO_TIKLANDI:
                // Stores the tile's guess, runs makeGuess one second later, removes every Karo
                // tile and stops the timer before Hamle 6 posts GUESSED.
                GameManager.Events.RemoveEvent(EVENT_TYPE.KARO_TIKLANDI);
                karoBehavior = Sender.GetComponent<Guess>();
                setGuess(karoBehavior.guess);
                Invoke("makeGuess", 1.0f);
                foreach (Transform child in trans)
                {
                    if (child.tag.Equals("Karo"))
                    {
                        Destroy(child.gameObject);
                    }
                }
                siraBende = false;
                _slider.value = 0; slider.SetActive(false);
                Hamle = 6;
                break;
            case EVENT_TYPE.GUESSED:

                // removeBlof is looked up by name and runs two seconds later in every branch.
                Invoke("removeBlof", 2.0f);
                GameManager.Events.RemoveEvent(Event_Type);
                guessedGamer = (Gamer)Sender;
                // Only a guess by another seat changes play; after this seat's own guess only
                // removeBlof and the unregistering happen.
                if (guessedGamer != this)
                {
                    if (kartlariTopla)
                    {
                        // With a collect pending, the card is turned according to the guesser's
                        // blofKarar, and setHamle starts collecting two seconds later.
                        cardBehavior.cardAc = (guessedGamer.blofKarar == true) ? true : false;
                        masa.blofCard.KartiAc(cardBehavior.cardAc);
                        Invoke("setHamle", 2.0f);
                    }
                    else if (guessedGamer.blofKarar)
                    {
                        // With no collect pending and a true blofKarar, the bluff ends: the card
                        // is shown, the flags are cleared, setBlofYaptim runs after 2 seconds and
                        // masa.PuanSil is called with this PlayerNo.
                        masa.blofCard.KartiAc(true);
                        masa.blofCard.cardAc = true;
                        masa.BluffMode = false;
                        BlofYaptimi = false;
                        siraBende = false;
                        Invoke("setBlofYaptim", 2.0f);
                        masa.PuanSil(PlayerNo);
                    }
                    else
                    {
                        // blofKarar false with nothing to collect: collecting still starts after
                        // two seconds.
                        Invoke("setHamle", 2.0f);
                    }
                }
                break;
        }
    }


}
