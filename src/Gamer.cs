/*
 * Runs one seat at a pişti-style card table. The seat throws cards from a four-slot hand onto the
 * shared table stack, collects and scores that stack, and picks moves for computer-controlled
 * seats. Awake sets up the language, the hand and counters, the bluff bubble, the throw speed and
 * the event listeners. CardAt pushes a card onto masa.masaDeck, marks a pişti when the card
 * matches the lone table card, updates the other seats' rank counts and starts the animations.
 * CardTopla empties the stack into this seat's pile and scores it. computerPlay and cardOner
 * return a hand slot to play; all seats share state through masa.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using models;
using UnityEngine.UI;

abstract public class Gamer : MonoBehaviour, IListener
{
    public SmartLocalization.LanguageManager languageManager;
 
    /// <summary>
    /// Filled only when the system language isn't supported and the manager offers at least one
    /// language; getLanguage then searches it.
    /// </summary>
    private List<SmartCultureInfo> availableLanguages;
    string culture;
    /// <summary>
    /// Seen-card counts per rank, indexed by CardSayi % 13 (0 to 12). Other seats' CardAt calls and
    /// CardTopla add to them, and the move choosers read them.
    /// </summary>
    public int[] CardIzle;
    /// <summary>
    /// -1 means nothing recorded; otherwise the CardSayi of the table card this seat last failed to
    /// take in computerPlay. The previous seat reads it in alamadigiCardVarMi.
    /// </summary>
    public int AlamadigiCard = -1;
    public System.Collections.Stack Cards;
    [HideInInspector]
    public Vector3 CardPosition;
    [HideInInspector]
    public Transform trans;
    public Masa masa;
    public Card cardBehavior;
    public bool BlofYaptimi;
    /// <summary>
    /// Four hand slots. A thrown card leaves its slot null, so every chooser below skips null
    /// slots.
    /// </summary>
    public Card[] el;
    /// <summary>
    /// Ranks this seat could not take. alamamaCount is the index of the last filled entry (-1 when
    /// empty) and is pre-incremented before each write.
    /// </summary>
    public int[] alamadigiCards;
    public int alamamaCount;    
    public int atilanCardSayisi;
    public int PlayerNo;
    
    public PishtiPlayer pishtiPlayer;
    [HideInInspector]
    public bool siraBende = false;
    public int pistiSayisi = 0;
    public int doublePistiSayisi = 0;
    /// <summary>
    /// Set by computerPlay when the chosen card will take the stack. It speeds up the throw and
    /// sets punch in CardAt, and CardTopla clears it.
    /// </summary>
    public bool kartlariTopla;
    /// <summary>
    /// topladığı masadaki kart sayısı
    /// </summary>
    public int toplanacakKartSayisi;
    float AtVelocity;
    float rotationInc;
    private AudioSource soundSource;
    /// <summary>
    /// Set by setGuess: true for guess 0. When this seat is another seat's guessedGamer, true
    /// doubles that seat's pişti bonus.
    /// </summary>
    public bool blofKarar;

    public GameObject blof;
    public Text blofText;

    public Gamer guessedGamer;
    /// <summary>
    /// Set in CardAt only when the thrown rank really matches the lone table card; CardTopla reads
    /// it to award the pişti bonus.
    /// </summary>
    public bool pistiYaptim;
    
    // Use this for initialization
    public virtual void Awake () {
        getLanguage();
        trans = transform;
        initialize();
        siraBende = false;
        // Expects a NameCanvas/Blof child holding a Text child; the bubble starts hidden.
        blof = transform.gameObject.transform.Find("NameCanvas").gameObject.transform.Find("Blof").gameObject;        
        blofText = blof.transform.Find("Text").gameObject.GetComponent<Text>();
        blof.SetActive(false);
        // The intro scene throws slowly with a small spin; otherwise cards fly faster. Either way
        // the spin direction is picked at random.
        if (GameManager.Instance.Scene == SCENES.INTRO)
        {
            AtVelocity = 2f;
            rotationInc = UnityEngine.Random.Range(0, 2) == 0 ? 0.5f : -0.5f;
        }
        else
        {
            AtVelocity = 10f;
            rotationInc = UnityEngine.Random.Range(0, 2) == 0 ? 10f : -10f;
        }
        
        // Requires an AudioSource on the same object; Laugh plays through it.
        soundSource = this.gameObject.GetComponent<AudioSource>();        
        soundSource.playOnAwake = false;
        soundSource.loop = false;
        soundSource.volume = GameManager.Settings.Volume;
        // Listeners are registered once per object here; CARD_OK, GAMER_CARD_TOPLADIM and GUESSED
        // are added later on each play, collect or bluff.
        GameManager.Events.AddListener(EVENT_TYPE.GAMER_SIRA, this);
        GameManager.Events.AddListener(EVENT_TYPE.CARD_AT, this);
        GameManager.Events.AddListener(EVENT_TYPE.GUESS, this);       
    }

    /// <summary>
    /// Resets the hand, the missed-card list (alamamaCount -1 means empty), the rank counts, the
    /// collected pile, the pişti counters and the player model.
    /// </summary>
    public void initialize()
    {        
        el = new Card[4];
        alamadigiCards = new int[4];
        alamamaCount = -1;
        CardIzle = new int[13];
        Cards = new System.Collections.Stack();
        pistiSayisi = doublePistiSayisi = 0;
        pishtiPlayer = new PishtiPlayer();
    }

    public void CardAt(int at)
    {
        // Counts every card thrown at the table; the pişti and bluff checks only apply while this
        // stays below 52.
        masa.oynamaSayisi++;

        if (PlayerNo == 0)
        {
            // A card the human has thrown can no longer be clicked.
            el[at].gameObject.GetComponent<BoxCollider2D>().enabled = false;
        }

        if (GameManager.Instance.Scene == SCENES.INTRO)
        {
            el[at].GetComponent<SpriteRenderer>().enabled = true;
        }
        Card cardObj1 = null;
        // Clears the per-throw table markers before the current top card is inspected.
        masa.yerdekiTekCard = null;
        masa.blofCard = null;

        // yerde bir kart varsa cardObj1 ileri al
        if (masa.masaDeck.Count > 0)
        {
            // Peek runs before the push, so cardObj1 is the card that was on top before this
            // throw. If it is alone, it is kept as yerdekiTekCard, the card a pişti would capture.
            cardObj1 = (Card)masa.masaDeck.Peek();
            if (masa.masaDeck.Count == 1)
            {
                masa.yerdekiTekCard = cardObj1;
                if (masa.BluffMode)
                {
                    masa.blofCard = this.cardBehavior;
                }
            }
        }

        // atılan Carda göre ses & layer ayarı

        el[at].GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";        
        cardBehavior = el[at].GetComponent<Card>();               

        masa.masaDeck.Push(cardBehavior);

        if (masa.BluffMode)
        {
            masa.blofCard = this.cardBehavior;
        }

        pistiYaptim = false;
        // cardObj1 eskiyse
        if (cardObj1 != null && masa.oynamaSayisi < 52 && masa.masaDeck.Count == 2)
        {
            // is poont?
            if ((cardBehavior.CardSayi % 13) == (cardObj1.CardSayi % 13) || masa.BluffMode)
            {               
                if (GameManager.Instance.Scene != SCENES.INTRO)
                {
                    Laugh();
                }                
                cardBehavior.punch = 1;
                if ((cardBehavior.CardSayi % 13) == (cardObj1.CardSayi % 13))
                {
                    pistiYaptim = true;
                }
            }
        }

        // topendi mi topadi mi
        cardBehavior.punch = kartlariTopla || masa.BluffMode ? 2 : 3;
        cardBehavior.cardAc = masa.BluffMode ? false : true;
        cardBehavior.transparent = masa.transparent;
        cardBehavior.isBig = true;

        // 4. kişi için ofset bul
        int ofset = (masa.oyuncuSayisi == 2 && PlayerNo == 1) ? 2 : PlayerNo;

        float sign = 0;
        // Outside the intro scene the spin runs opposite to the sign of the card's current tilt.
        if (GameManager.Instance.Scene != SCENES.INTRO)
        {
            Quaternion rot = el[at].gameObject.transform.localRotation;
            sign = Mathf.Sign(rot.z);
            rotationInc = sign * -10f;
        }

        // atılan kartın şekil sayısı
        int kartSekli = cardBehavior.CardSayi % 13;

        //objedeki kart ızgarası şeklini diğer oyunculara verelim.
        for (int i = 0; i < masa.oyuncuSayisi; i++)
        {
            if (i != PlayerNo)
            {
                masa.gamers[i].CardIzle[kartSekli]++;
            }
        }


        //atılan kartı masanın üzerine gönder - masadaki animasyon objesine gönderdik. orada büyülsün.
        StartCoroutine(cardBehavior.CardMove(masa.masaDeckPosition, 0, AtVelocity + (kartlariTopla || masa.BluffMode ? (masa.masaDeck.Count == 2 ? 12 : 5) : 0), rotationInc, masa.masaLayer++, 0.1f, EVENT_TYPE.CARD_OK));
        GameManager.Events.AddListener(EVENT_TYPE.CARD_OK, this);
          
        // elindeki yerden bir eksiği ekrana gönderilsin.     
        el[at] = null;
        atilanCardSayisi++;

        // Once more than one card has been thrown, the remaining cards start at layout layer 1.
        // Each card still held takes the next layer, so the hand closes up.
        int layer = atilanCardSayisi > 1 ? 1 : 0;
        // elindeki diğer kartlar kendi yerlerine gidecek.
        for (int i = 0; i < 4; ++i)
        {
            if (el[i] != null)
            {                
                // For seat 0 after its third throw, the last card gets an angle of 0.001 instead
                // of the table angle.
                StartCoroutine(el[i].CardMove(new Vector3(masa.elPlaces[ofset, layer, 0], masa.elPlaces[ofset, layer, 1], 0), (PlayerNo == 0 && atilanCardSayisi == 3) ? 0.001f : masa.elAngles[ofset, layer], 10, 0f, 50 + i, (PlayerNo == 0) ? 0.5f : 0, EVENT_TYPE.NULL));
                ++layer;
            }
        }

    }

    /// <summary>
    /// Pops the whole table stack into this seat's pile, adding any pişti bonus and scoring each
    /// card. It then clears the bluff and take flags.
    /// </summary>
    public void CardTopla()
    {
        GameManager.Events.AddListener(EVENT_TYPE.GAMER_CARD_TOPLADIM, this); //dinleyici ekliyor
        float zOffset = 0;
        float offset = 0;

        // The stack size is recorded before popping, because the pişti check needs the original
        // count.
        toplanacakKartSayisi = masa.masaDeck.Count;
        // Restarts table sorting order so later throws stack from layer 0.
        masa.masaLayer = 0;

        // yerdeki deck yığıtını aşağı alma kodu.
        while (masa.masaDeck.Count > 0)
        {
            Card cardObj1 = (Card)masa.masaDeck.Pop();            
            float vel = AtVelocity;
            float zekseni = zOffset;

            // Before the first collection, the bottom three cards of the stack (Count < 3 after
            // the pop) are revealed. If seat 0, or its partner seat 2 in a four-player game,
            // collects them, they flip face up and slide slowly with z offsets 0, 0.6 and 1.2, and
            // that team counts the ranks. Otherwise seats 1 and 3 count them face down.
            if (GameManager.Instance.Scene != SCENES.INTRO && !masa.ilkKartlarAlindimi && masa.masaDeck.Count < 3)
            {
                int kartSekli = cardObj1.CardSayi % 13;
                if (PlayerNo == 0 || (masa.oyuncuSayisi == 4 && PlayerNo == 2))
                {
                    cardObj1.KartiAc(true);
                    cardObj1.cardAc = true;
                    vel = 2;
                    zekseni = offset;
                    offset += 0.6f;
                    masa.gamers[0].CardIzle[kartSekli]++;
                    if (masa.oyuncuSayisi == 4)
                    {
                        masa.gamers[2].CardIzle[kartSekli]++;
                    }                        
                }
                else
                {
                    masa.gamers[1].CardIzle[kartSekli]++;
                    if (masa.oyuncuSayisi == 4)
                    {
                        masa.gamers[3].CardIzle[kartSekli]++;
                    }
                }
            }

            // Only a two-card stack can be a pişti. The bonus goes onto the last card popped, the
            // one that lay alone. Example: rank 10 with marks 2 adds 40; rank 4 with marks 1 adds
            // 10.
            if (toplanacakKartSayisi == 2 && masa.masaDeck.Count == 0)
            {
                if (pistiYaptim || BlofYaptimi)
                {
                    int marks = 1;
                    // marks doubles when the guessing seat chose guess 0 (blofKarar true).
                    if (this.guessedGamer != null)
                    {
                        marks = this.guessedGamer.blofKarar ? 2: 1;
                    }                      
                    cardObj1.Puan += (cardObj1.CardSayi % 13) == 10 ? 20 * marks : 10 * marks;
                    if ((cardObj1.CardSayi % 13) == 10)
                    {
                        doublePistiSayisi++;
                    }
                    else
                    {
                        pistiSayisi++;
                    }
                }
            }

            if (GameManager.Instance.Scene != SCENES.INTRO)
            {
                // Scoring runs after the bonus, so the bonus is counted in the total.
                masa.PuanTopla(cardObj1, PlayerNo);
            }

            StartCoroutine(cardObj1.CardMove(this.CardPosition, 0,
                vel, 0, cardObj1.gameObject.GetComponent<SpriteRenderer>().sortingOrder,
                zekseni, EVENT_TYPE.GAMER_CARD_TOPLADIM));

            // Each collected card sits slightly deeper in z so the pile stacks in order.
            zOffset += 0.001f;            
        }
        masa.BluffMode = false;
        BlofYaptimi = false;
        kartlariTopla = false;
        if (!masa.ilkKartlarAlindimi)
        {
            //kartlar alındı. Artık kartları nereye atarsanız atın ilk atan kişiye gider.
            masa.ilkKartlarAlindimi = true;
        }
    }

    /// <summary>
    /// Guess 0 sets blofKarar and shows the Guess1 text; any other value clears it and shows
    /// Guess2. removeBlof hides the bubble after 3 seconds and bluff mode ends at once.
    /// </summary>
    public void setGuess(int guess)
    {
        if (guess == 0)
        {
            blofKarar = true;
            this.makeBlof(languageManager.GetTextValue("Guess1"));
        }
        else
        {
            blofKarar = false;
            this.makeBlof(languageManager.GetTextValue("Guess2"));            
        }

        Invoke("removeBlof", 3f);
        masa.BluffMode = false;
    }

    /// <summary>
    /// Returns the hand slot to throw, or -1. With cards on the table the order is: a card of
    /// matching rank; else, with bluffing enabled and a single table card, maybe a bluff with the
    /// most-seen card; else a rank-10 card; else the most-seen card. A matching card on a lone
    /// table card is also announced as a bluff.
    /// </summary>
    public int computerPlay()
    {
        Card cardObj1 = null;
        int Puan = -1;
        kartlariTopla = false;
        bool synKartAttim = false;
        // yerde kart varsamı
        if (masa.masaDeck != null && masa.masaDeck.Count > 0)
        {
            //Yerdeki Kartı al.
            cardObj1 = (Card)masa.masaDeck.Peek();

            //Aynı elimdeki Kartlar ile Topla. 
            Puan = ayniKartVarmiKontrol(cardObj1);

            if (Puan == -1)// elimde aynı kart yok ise
            {
                if (GameManager.Settings.blofluMu && masa.masaDeck.Count == 1 && masa.oynamaSayisi < 52 && blofYapayimmi()) //eğer blofsa blöf yapsın
                {
                    Puan = cokCikanKartiAt(); //elimdeki en çok çıkan kartı at. 
                    if (Puan != -1)
                    {
                        masa.BluffMode = true;
                        this.BlofYaptimi = true;
                        makeBlof("Pişti");
                    }
                }
                if (Puan == -1)
                {
                    masa.BluffMode = false;
                    Puan = valeVarmiKontrol(); //vale varsa valeyle toplsıın
                    if (Puan == -1)
                    {
                        Puan = cokCikanKartiAt(); //elimdeki en çlk çıkan kartı at. 
                    }
                    else
                    {
                        synKartAttim = true;
                        kartlariTopla = true;
                    }
                }
            }
            else//elimde aynı kart var ise
            {
                kartlariTopla = true;
                if (GameManager.Settings.blofluMu && masa.masaDeck.Count == 1 && masa.oynamaSayisi < 52)
                {
                    masa.BluffMode = true;
                    this.BlofYaptimi = true;
                    makeBlof("Pişti");
                }
            }

            // The top card is recorded as missed when the seat isn't taking, or when it takes with
            // a rank-10 card rather than a match.
            if (kartlariTopla == false || synKartAttim == true)
            {
                AlamadigiCard = cardObj1.CardSayi;
                //computer tarafından alındı
                alamadigiCards[alamamaCount += 1] = AlamadigiCard;
            }
        }
        else //yerde kart yok ise
        {
            // Empty table: first try a card of the rank the next seat failed to take, then the
            // most-seen non-rank-10 card. A rank-10 card is thrown only when nothing else is left.
            Puan = alamadigiCardVarMi(); //alamadigim kart var mı diye bak. 
            if (Puan == -1)
            {
                Puan = cokCikanKartiAt(); //elimdeki en çlk çıkan kartı at. 
                if (Puan == -1)
                {
                    Puan = valeVarmiKontrol(); //vale varmı diye
                }
            }
        }
        return Puan;
    }

    /// <summary>
    /// Resets the bubble to zero size and full transparency before putBlof fades it in.
    /// </summary>
    public void makeBlof(string cevap)
    {
        blof.transform.localScale = new Vector3(0, 0, 1);
        blof.transform.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        blofText.transform.GetComponent<Text>().color = new Color(1, 1, 1, 0);
        blofText.text = cevap;
        blof.SetActive(true);
        StartCoroutine(putBlof());
    }

    /// <summary>
    /// Fades the bubble in over roughly one second, raising alpha by 0.1 and scale by 0.0005 every
    /// 0.1 s from 0.1 and 0.0002.
    /// </summary>
    IEnumerator putBlof()
    {
        // Only the seat that bluffed waits for the guess; it listens from the start of its bubble.
        if (BlofYaptimi)
            GameManager.Events.AddListener(EVENT_TYPE.GUESSED, this);
        float alpha = 0.1f;
        float scale = 0.2f / 1000.0f;
        while (alpha < 1)
        {
            blof.transform.localScale = new Vector3(scale, scale, 1);
            blof.transform.GetComponent<Image>().color = new Color(1, 1, 1, alpha);
            blofText.transform.GetComponent<Text>().color = new Color(1, 1, 1, alpha);
            alpha += 0.1f;
            scale += 0.5f / 1000.0f;
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Hides the bubble by shrinking it; it stays active until makeBlof runs again.
    /// </summary>
    public void removeBlof()
    {
        blof.transform.localScale = new Vector3(0, 0, 1);
    }

    /// <summary>
    /// Blöf'i algılamak için yapılır
    /// </summary>
    public void makeGuess()
    {
        // Posts GUESSED with this seat as sender; the seat that bluffed listens for it from
        // putBlof.
        GameManager.Events.PostNotification(EVENT_TYPE.GUESSED, this);
    }

    public void setBlofYaptim()
    {
        GameManager.Events.PostNotification(EVENT_TYPE.BLOF_YAPILDI, this);
    }

    /// <summary>
    /// Ayni kart'tan bacağım varsa blofta buna girer
    /// </summary>
    private bool blofYapayimmi()
    {
        bool result = false;
        // Bluffing is considered only while the draw deck still has cards.
        if (masa.cardDeck.Count > 0) // eğer kart destesi bitmediyse
        {
            int ourMarks = 0;
            int othersMarks = 0;

            //takım ezilmesin diye kontrol yapıyoruz
            //takım oyununda ezmemek için
            //10luk koyabilmek için o 6 puan olmalı
            if (masa.oyuncuSayisi == 2)
            {
                if (PlayerNo == 0)
                {
                    ourMarks = masa.KupaPuan;
                    othersMarks = masa.MacaPuan;
                }
                else
                {
                    ourMarks = masa.MacaPuan;
                    othersMarks = masa.KupaPuan;
                }
            }
            else
            {
                if (PlayerNo == 0 || PlayerNo == 2)
                {
                    ourMarks = masa.KupaPuan;
                    othersMarks = masa.MacaPuan;
                }
                else
                {
                    ourMarks = masa.MacaPuan;
                    othersMarks = masa.KupaPuan;
                }
            }
            // order is 6 while our score is below the opponents' plus 10, otherwise 10. Example:
            // ours 30, theirs 25 gives 30 < 35, so 6.
            int order = ourMarks < (othersMarks + 10) ? 6 : 10;

            Card cardObj1 = (Card)masa.masaDeck.Peek();//çomputer ın kendi kartlarındna yerdeki kart ile ayn olurmu

            // No new bluff while this seat is already bluffing.
            bool doExists = (BlofYaptimi) ? false : true;
            int kartSekli = cardObj1.CardSayi % 13;

            //egerki alamadigim bir kart yerdeki kart ile aynı ise blöf yapamam.
            for (int i = 0; doExists && i <= alamamaCount; ++i)
            {
                int ct = alamadigiCards[i] % 13;
                if (kartSekli == ct)
                {
                    doExists = false;
                }
            }

            if (doExists) // bana ait bacak var mı?
            {
                int ctValue = cardObj1.CardSayi % 13;
                // With one copy on the table, 3 minus the seen count gives the copies still
                // unseen. Example: seen 1 gives 2; num runs from 0 to order-1 and must be at most
                // 2, so the chance is 3 in 6 with order 6, or 3 in 10 with order 10.
                int cardCount = 3 - CardIzle[ctValue];

                if (cardCount > 0)
                {
                    int num = UnityEngine.Random.Range(0, order);
                    //3ün bir katı kadar bir yerden kart toplayabilirsem---> bunlar 5-6 veyahut 9-10 kontrolü
                    if (num <= cardCount)
                    {
                        result = true;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the slot whose rank matches the given card, or -1. When several match, a later slot
    /// replaces the current choice only if its Puan is higher.
    /// </summary>
    private int ayniKartVarmiKontrol(Card cardObj1)
    {
        int Result = -1;
        int Point1 = cardObj1.CardSayi;

        Card cardObj2;

        // kartlarımızdan(ELdekileri bize atıyor) ya aynı kartvarmı ya da ayn alma
        bool kartvarmı = false;
        for (int i = 0; (i < 4) && (kartvarmı == false); ++i)
        {
            if (el[i] != null)
            {
                cardObj2 = el[i].GetComponent<Card>();

                int Point2 = cardObj2.CardSayi;

                if ((Point1 % 13) == (Point2 % 13))
                {
                    if (Result == -1)
                    {
                        Result = i;
                        continue;
                    }

                    if (el[i].GetComponent<Card>().Puan > el[Result].GetComponent<Card>().Puan)
                    {
                        Result = i;
                        continue;
                    }
                }
            }

        }

        return Result;
    }

    /// <summary>
    /// Returns the first slot holding a rank-10 card, or -1.
    /// </summary>
    private int valeVarmiKontrol()
    {
        int Result = -1;
        Card cardObj2;
        bool valevarmı = false;
        for (int i = 0; (i < 4) && (valevarmı == false); ++i)
        {
            if (el[i] != null)
            {
                cardObj2 = el[i];
                int Point = cardObj2.CardSayi;
                if ((Point % 13) == 10)
                {
                    Result = i;
                    valevarmı = true;
                    continue;
                }
            }
        }
        return Result;
    }

    /// <summary>
    /// Looks at the next seat, wrapping to 0 at MaxPlayer (seat 3 of 4 looks at seat 0). If that
    /// seat has a missed card, returns the first slot of the same rank.
    /// </summary>
    private int alamadigiCardVarMi()
    {
        int Result = -1;
        int next = PlayerNo + 1;

        if (next >= GameManager.Settings.MaxPlayer)
        {
            next = 0;
        }

        Gamer gmr = masa.gamers[next];

        if (gmr.AlamadigiCard != -1)
        {
            int AlamadigiCardSekli = gmr.AlamadigiCard % 13;
            Card cardObj2;

            //alamadıgım var mı?
            //kartlarımızdan(ELdekileri bize atıyor) ya aynı kartvarmı ya da ayn alma
            for (int i = 0; (i < 4 && Result == -1); ++i)
            {
                if (el[i] != null)
                {
                    cardObj2 = el[i];

                    int Point = cardObj2.CardSayi;
                    int ctKartSekli = Point % 13;
                    if (ctKartSekli == AlamadigiCardSekli)
                    {
                        Result = i;
                    }
                }
            }
        }
        return Result;
    }

    /// <summary>
    /// Among non-rank-10 cards, picks the one whose rank has the highest seen count, because fewer
    /// unseen copies are left to match it. On equal counts the lower Puan wins. Returns -1 when the
    /// hand holds only rank-10 cards or is empty.
    /// </summary>
    private int cokCikanKartiAt()
    {
        int Result = -1;
        int Point;
        Card cardObj2;
        // eldeki kartlardan en buyuk sayi hangisinde?
        int maxCak = -1;
        for (int i = 0; i < 4; i++)
        {
            if (el[i] != null)
            {
                cardObj2 = el[i];

                Point = 0;
                Point = cardObj2.CardSayi;
                int cardSekli = Point % 13;
                // vale koyma şansı olmadıkça koymayalım..

                if (cardSekli != 10)
                {
                    if (maxCak == -1)
                    {
                        maxCak = CardIzle[cardSekli];
                        Result = i;
                    }
                    else
                    {
                        int Puan = CardIzle[cardSekli];
                        if (Puan > maxCak)
                        {
                            maxCak = Puan;
                            Result = i;
                            continue;
                        }
                        if (Puan == maxCak)
                        {
                            if (el[i].Puan < el[Result].Puan)
                            {
                                Result = i;
                                continue;
                            }
                        }
                    }
                }
            }
        }
        return Result;
    }

    /// <summary>
    /// Applies the same choice order as computerPlay but leaves kartlariTopla, the missed-card
    /// record and the bubble alone, and skips the 52-play limit on bluffs. A matching card never
    /// becomes a bluff here. A chosen bluff still sets masa.BluffMode and BlofYaptimi.
    /// </summary>
    public int cardOner()
    {
        Card cardObj1 = null;
        int Puan = -1;

        // yerde kart varsamı
        if (masa.masaDeck != null && masa.masaDeck.Count > 0)
        {
            //Yerdeki Kartı al.
            cardObj1 = (Card)masa.masaDeck.Peek();

            //Aynı elimdeki Kartlar ile Topla. 
            Puan = ayniKartVarmiKontrol(cardObj1);

            if (Puan == -1)// elimde aynı kart yok ise
            {
                if (GameManager.Settings.blofluMu && masa.masaDeck.Count == 1 && blofYapayimmi())
                {
                    Puan = cokCikanKartiAt(); //elimdeki en çlk çıkan kartı at. 
                    if (Puan != -1)
                    {
                        masa.BluffMode = true;
                        this.BlofYaptimi = true;
                    }
                }
                if (Puan == -1)
                {
                    masa.BluffMode = false;
                    Puan = valeVarmiKontrol(); //vale varsa valeyle toplsıın
                    if (Puan == -1)
                    {
                        Puan = cokCikanKartiAt(); //elimdeki en çlk çıkan kartı at.
                    }
                }
            }
        }
        else //yerde kart yok ise
        {
            Puan = alamadigiCardVarMi(); //alamadigim kart var mı diye bak. 
            if (Puan == -1)
            {
                Puan = cokCikanKartiAt(); //elimdeki en çlk çıkan kartı at. 
                if (Puan == -1)
                {
                    Puan = valeVarmiKontrol(); //vale varmı diye
                }
            }
        }
        return Puan;
    }   

    private void Laugh()
    {
        // Plays only when sound is on and not muted.
        if (GameManager.Settings.Sound && !GameManager.Settings.Mute)
        {
            AudioClip clip = null;
            // Avatar 0 or above 20 picks laugh1 to laugh4. Other avatars load Sound + avatar + 1
            // to 3; avatar 5 with roll 2, for example, loads "Audio/Sound52".
            if (pishtiPlayer.Avatar > 20 || pishtiPlayer.Avatar == 0)
            {
                //rastgele bir ses seç
                int soundNo = UnityEngine.Random.Range(1, 5);
                clip = Resources.Load("Audio/laugh" + soundNo) as AudioClip;
            }
            else
            {
                int soundNo = UnityEngine.Random.Range(1, 4);
                clip = Resources.Load("Audio/Sound" + pishtiPlayer.Avatar + soundNo) as AudioClip;
            }
            soundSource.clip = clip;
            soundSource.Play();            
        }
    }

    public void OnEvent(EVENT_TYPE Event_Type, Component Sender)
    {

    }

    /// <summary>
    /// Maps an avatar number to one sprite of the GameItems sheet; unlisted numbers return null.
    /// The whole sheet is loaded on each call.
    /// </summary>
    public static Sprite SpriteSec(int _avatar)
    {
        Sprite sprite = null;
        switch (_avatar)
        {
            case 0:
                sprite = Resources.LoadAll<Sprite>("GameItems")[39];
                break;
            case 1:
                sprite = Resources.LoadAll<Sprite>("GameItems")[48];
                break;
            case 2:
                sprite = Resources.LoadAll<Sprite>("GameItems")[49];
                break;
            case 3:
                sprite = Resources.LoadAll<Sprite>("GameItems")[50];
                break;
            case 4:
                sprite = Resources.LoadAll<Sprite>("GameItems")[54];
                break;
            case 5:
                sprite = Resources.LoadAll<Sprite>("GameItems")[55];
                break;
            case 6:
                sprite = Resources.LoadAll<Sprite>("GameItems")[56];
                break;
            case 7:
                sprite = Resources.LoadAll<Sprite>("GameItems")[57];
                break;
            case 8:
                sprite = Resources.LoadAll<Sprite>("GameItems")[52];
                break;
            case 9:
                sprite = Resources.LoadAll<Sprite>("GameItems")[53];
                break;
            case 10:
                sprite = Resources.LoadAll<Sprite>("GameItems")[58];
                break;
            case 11:
                sprite = Resources.LoadAll<Sprite>("GameItems")[59];
                break;
            case 12:
                sprite = Resources.LoadAll<Sprite>("GameItems")[51];
                break;
            case 21:
                sprite = Resources.LoadAll<Sprite>("GameItems")[40];
                break;
            case 22:
                sprite = Resources.LoadAll<Sprite>("GameItems")[41];
                break;
            case 23:
                sprite = Resources.LoadAll<Sprite>("GameItems")[42];
                break;
        }

        return sprite;
    }

    /// <summary>
    /// Uses the system language if the manager supports it. Otherwise it switches to tr-TR only
    /// when the device reports Turkish and that code is among the supported languages; in every
    /// other case the current language stays.
    /// </summary>
    private void getLanguage()
    {
        languageManager = LanguageManager.Instance;
        SmartCultureInfo systemLanguage = languageManager.GetSupportedSystemLanguage();
        if (systemLanguage != null)
        {
            languageManager.ChangeLanguage(systemLanguage);
        }
        else
        {
            if (languageManager.NumberOfSupportedLanguages > 0)
            {
                availableLanguages = languageManager.GetSupportedLanguages();
            }
            culture = Application.systemLanguage.ToString();

            string selectedCulture = "en-US";
            if (culture != null && culture.Equals("Turkish"))
            {
                selectedCulture = "tr-TR";
            }

            if (!selectedCulture.Equals("en-US"))
            {
                foreach (SmartCultureInfo availableLanguage in availableLanguages)
                {
                    if (availableLanguage.languageCode.Equals(selectedCulture))
                    {
                        languageManager.ChangeLanguage(availableLanguage);
                        break;
                    }
                }
            }
        }
    }
}
