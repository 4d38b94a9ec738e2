/*
 * Plays a computer-controlled seat by reacting to game events: OnEvent turns GAMER_SIRA, GUESS,
 * CARD_OK, GAMER_CARD_TOPLADIM and GUESSED into steps, mostly through the Hamle setter. Hamle 1
 * plays the card computerPlay returns unless it is -1, 2 schedules CardTopla, and 3 picks a guess
 * from bluffControl and schedules makeGuess. siraBende marks the seat's turn across these calls.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class ComputerGamer : Gamer, IListener 
{
	public Card card;
	
	private int hamle = 0;
	
	public int Hamle
	{
		get
		{
			return hamle;
		}
		set
		{
			hamle = value;
			switch (hamle)
			{
			case 1:
				toplanacakKartSayisi = 0;
				int kart = computerPlay();
				if(kart != -1)
				{
					CardAt(kart);
				}
				break;
			case 2:
				siraBende = true;
				Invoke("CardTopla", 0.6f);
				break;
			case 3:
				setGuess (bluffControl () ? 0 : 1);
				Invoke("makeGuess", 1f);
				siraBende = false;
				break;
			}
		}
	}

	void Start () 
	{
		hamle = 0;
		blof = gameObject.transform.Find("NameCanvas").gameObject.transform.Find("Blof").gameObject;
		blofText = blof.transform.Find("Text").gameObject.GetComponent<Text> ();
		blof.SetActive (false);
	}

	/// <summary>
	/// The seat picks which team score is its own. The CardIzle count for the table card's rank
	/// sets the odds, and an opponent lead of 10 or more widens the exclusive range: for count 1,
	/// Range(0,6) is true on 4 or 5 (2 of 6) and Range(0,8) on 4 of 8. An empty deck gives false;
	/// any other count gives true.
	/// </summary>
	bool bluffControl()
	{
		bool blof = false;

		int myScore = 0;
		int yourScore = 0;
		if(masa.oyuncuSayisi == 2)
		{
			if(PlayerNo == 0)
			{
				myScore = masa.KupaPuan;
				yourScore = masa.MacaPuan;
			}
			else
			{
				myScore = masa.MacaPuan;
				yourScore = masa.KupaPuan;
			}
		}
		else
		{
			if(PlayerNo == 0 || PlayerNo == 2)
			{
				myScore = masa.KupaPuan;
				yourScore = masa.MacaPuan;
			}
			else
			{
				myScore = masa.MacaPuan;
				yourScore = masa.KupaPuan;
			}
		}


		Card yerdekiCard = masa.yerdekiTekCard;
		int cardSayi;
		cardSayi = yerdekiCard.CardSayi % 13;
		
		switch(CardIzle[cardSayi])
		{
		case 1:
		{
			if(masa.masaDeck.Count > 0)
			{
				int less = 3;
				int random = Random.Range(0, yourScore < myScore + 10 ? 6 : 8);
				if(random > less)
				{
					blof = true;
				}
			}
			break;
		}
		case 2:
		{
			if(masa.masaDeck.Count > 0)
			{
				int less = 2;
				int random = Random.Range(0, yourScore < myScore + 10 ? 7 : 9);
				if(random > less)
				{
					blof = true;
				}
			}
			break;
		}
		case 3:
		{
			if(masa.masaDeck.Count > 0)
			{
				int less = 1;
				int random = Random.Range(0, yourScore < myScore + 10 ? 7 : 10);
				if(random > less)
				{
					blof = true;
				}
			}
			break;
		}
		default:
			blof = true;
			break;
		}
		return blof;
	}
	
	private void setHamle()
	{
		Hamle = 2;
	}
	
	public void OnEvent (EVENT_TYPE Event_Type, Component Sender)
	{
		switch (Event_Type)
		{
		case EVENT_TYPE.CARD_OK:
			{
				GameManager.Events.RemoveEvent(Event_Type);
				if(kartlariTopla && !masa.BluffMode)
				{
					Hamle = 2;
				}
				else
				{
					if(!masa.BluffMode)
					{
						siraBende = false;
					}
					GameManager.Events.PostNotification(EVENT_TYPE.GAMER_CARD_ATTIM, this);
				}
			}
			break;
		case EVENT_TYPE.GAMER_CARD_TOPLADIM:
			{
				// The sending card's object is destroyed; when the count reaches zero the turn
				// ends and GAMER_CARD_ATTIM is posted.
				if (siraBende)
				{
					Destroy(Sender.gameObject);
					toplanacakKartSayisi--;
					if(toplanacakKartSayisi == 0)
					{
						siraBende = false;
						GameManager.Events.RemoveEvent(Event_Type);
						GameManager.Events.PostNotification(EVENT_TYPE.GAMER_CARD_ATTIM, this);
					}
				}
				break;
			}
		case EVENT_TYPE.GAMER_SIRA:
			{
				BlofYaptimi = false;
				siraBende = true;
				Hamle = 1;
				break;
			}
		case EVENT_TYPE.GUESS:
			{
				siraBende = true;
				Hamle = 3;
				break;
			}
		case EVENT_TYPE.GUESSED:
			{
				Invoke ("removeBlof", 2);
				GameManager.Events.RemoveEvent(Event_Type);
				guessedGamer = (Gamer)Sender;
				
				// The seat's own guess is ignored. Otherwise the guesser's blofKarar decides: when
				// collecting, it sets whether the table card shows, then collects after two
				// seconds; if not collecting, true reveals it, ends bluff mode and calls PuanSil
				// for this seat, while false collects after two seconds.
				if (guessedGamer != this)
				{
					if(kartlariTopla)
					{
						cardBehavior.cardAc = guessedGamer.blofKarar ? true : false;
						masa.blofCard.KartiAc(cardBehavior.cardAc);
						Invoke("setHamle", 2);
					}
					else
					{
						if(guessedGamer.blofKarar)//blof yaptigimi bilmis
						{
							masa.blofCard.KartiAc(true);
							masa.blofCard.cardAc = true;
							masa.BluffMode = false;
							BlofYaptimi = false;
							siraBende = false;
							Invoke("setBlofYaptim", 2);
							masa.PuanSil(PlayerNo);
						}
						else
						{
							Invoke("setHamle", 2);
						}
					}
				}
				break;
			}
		}
	}
}
