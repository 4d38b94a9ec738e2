/*
 * Drives a single card sprite. CardSetup picks its face and back sprites, and CardMove stores a
 * target, waits, then sets Hamle to 1. While Hamle is 1, FixedUpdate steps the card toward the
 * target, reveals and restyles it on the fifth physics step, and on arrival plays a sound, posts
 * the stored event and sets Hamle back to 0. Hamle 2 makes the card blink. Touch callbacks are
 * gated by the shared static TIKLA flag and report the topmost card under the finger.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Lean.Touch;

public class Card : MonoBehaviour 
{
	[HideInInspector]
	public bool cardAc = false, transparent = false, isBig = false;
	
	private Sprite onYuz, kapaliYuz;
	
	public LayerMask LayerMask = -5;
	
	private int counter = 0;
	private float oldAngle = 0;
	private int cardSayi;
	private int puan;
	
	private Transform trans;
	private SpriteRenderer spriteRendeder;
	
	private float rotate;
	private float rotationInc; 
	private int sortingLayer;
	private Vector3 cardVelocity, hedefPosition;
	private float hedefAci;
	private AudioSource soundSource;
	public int punch = 0;
	
	private bool dur = false;
	private Vector3 oldDirectionOfTravel;
	private EVENT_TYPE EventType;
	private float totalRotate = 0;
	
	private int hamle = 0;
	
	private bool kartiAtadim = false;

	public bool bloflu;

	public static bool TIKLA;

	/// <summary>
	/// Leaving state 2 restores full opacity before the new value is stored, so a blink cut off at
	/// 0.6 alpha does not stay faded; entering 2 starts showHelp, which ends once hamle changes.
	/// </summary>
	[HideInInspector]
	public int Hamle
	{
		get
		{
			return hamle;
		}
		set
		{
			if(hamle == 2)
				GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
			hamle = value;
			if(hamle == 2)
				StartCoroutine(showHelp());
		}
	}
	
	void Awake () 
	{
		//Baslangicta verdiklerimiz
		trans = transform;
		Hamle = 0;
		cardAc = false;
		bloflu = false;
		kartiAtadim = false;
		soundSource = gameObject.GetComponent<AudioSource>();
		soundSource.playOnAwake = false;
		soundSource.loop = false;
		soundSource.volume = GameManager.Settings.Volume;
	}

	
	private void FixedUpdate()
	{
		Vector3 CurrentPosition;
		switch (hamle)
		{
			case 1:
				// counter counts physics steps since the move began; on the fifth step the card
				// shows face or back per cardAc, once thanks to kartiAtadim, and gets its scale,
				// color and sorting order.
				counter++;
				if(counter >= 5 && !kartiAtadim)
				{
					kartiAtadim = true;
					KartiAc (cardAc);
				}
				if (counter == 5)
				{
					CardAtama();
					GetComponent<SpriteRenderer> ().sortingOrder = sortingLayer;
                }
				CurrentPosition = trans.position;
				// If the normalized direction differs from the one taken at the start, as when the
				// card passes the target, dur is set; that step still moves, and the next goes to
				// the arrival branch.
				if(Vector3.Distance(CurrentPosition, hedefPosition) > 0.2f && !dur)//hedef uzaksa
				{
					Vector3 directionOfTravel = hedefPosition - CurrentPosition;
					directionOfTravel.Normalize();
					if (oldDirectionOfTravel != directionOfTravel)
					{
						dur = true;
					}
					trans.Translate((directionOfTravel.x * cardVelocity.x) * Time.deltaTime, (directionOfTravel.y * cardVelocity.y) * Time.deltaTime, 0, Space.World);
					if(rotationInc != 0 && !GameManager.Instance.Pause)
					{
						// rotate grows by rotationInc every step, so the spin speeds up;
						// totalRotate sums increments, not angle turned, and with rInc 30 passes
						// 180 on the seventh step, ending the spin.
						rotate += rotationInc;
						trans.Rotate(Vector3.forward * rotate * Time.deltaTime);
						totalRotate += Mathf.Abs (rotationInc);
						if (totalRotate > 180)
						{
							rotationInc = 0;
						}
					}
				}
				else
				{
					if(punch > 0 && GameManager.Instance.Scene != SCENES.INTRO)
					{
						PlaySound (punch);
					}
					// Only this event snaps the card onto the target; other moves stay where they
					// stopped, short of or past it.
					if(EventType == EVENT_TYPE.GAMER_CARD_ALDIM)
					{
						trans.position = hedefPosition;
					}
					if (hedefAci != 0)
					{
						trans.rotation = Quaternion.identity;
						trans.Rotate(Vector3.forward * hedefAci);
					}
					if (EventType != EVENT_TYPE.NULL)
					{
						GameManager.Events.PostNotification(EventType, this);
						EventType = EVENT_TYPE.NULL;
					}
					Hamle = 0;
				}
				break;
		}
	}


    protected virtual void OnEnable()
	{
		LeanTouch.OnFingerHeldSet += OnFingerHeldSet;
		LeanTouch.OnFingerUp      += OnFingerUp;
	}

	protected virtual void OnDisable()
	{
		LeanTouch.OnFingerHeldSet -= OnFingerHeldSet;
		LeanTouch.OnFingerUp      -= OnFingerUp;
	}
	
	IEnumerator showHelp()
	{
		while(hamle == 2)
		{
			if (GetComponent<SpriteRenderer>().color.a == 1)
			{
				GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.6f);
			}
			else
			{
				GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	#region ACCESSORS
	public int CardSayi
	{
		get
		{
			return cardSayi;
		}
		set
		{
			cardSayi = value;
		}
	}
	
	public int Puan
	{
		get
		{
			return puan;
		}
		set
		{
			puan = value;
		}
	}
	
	#endregion
	
	#region PUBLIC
	
	/// <summary>
	/// Sprites are grouped 13 per sheet: CardSayi 27 gives sheet "Cards3", index 1. Deste is
	/// 1-based, and the card starts face down.
	/// </summary>
	public void CardSetup()
	{
		int i = CardSayi / 13;
		int j = CardSayi % 13;
		onYuz = Resources.LoadAll<Sprite>("Cards" + (i + 1))[j];
		kapaliYuz = GameManager.Settings.Desteler[GameManager.Settings.Deste - 1];
		GetComponent<SpriteRenderer>().sprite = kapaliYuz;
	}
	
	public void CardAtama()
	{
		if(isBig)
		{
			transform.localScale = new Vector3(0.9f, 0.83f, 1);
		}
		else
		{
			transform.localScale = new Vector3(0.65f, 0.6f, 1);
		}
		
		if (transparent)
		{
			GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.4f);
		}
		else
		{
			GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		}
	}

	public void KartiAc(bool acikmi)
	{
		GetComponent<SpriteRenderer>().sprite = acikmi ? onYuz : kapaliYuz;
	}
	
	/// <summary>
	/// Hamle becomes 1 only after the wait, and the start direction is measured from where the card
	/// is at that moment, not when the call was made.
	/// </summary>
	public IEnumerator CardMove(Vector3 hedef, float aci, float velocity, float rInc, int layer, float bekle, EVENT_TYPE eventType)
	{
		totalRotate = 0;
		cardVelocity = new Vector3(velocity, velocity, 0);
		oldAngle = gameObject.transform.localRotation.w;
		rotate = 0;
		rotationInc = rInc;
		hedefPosition = hedef;
		sortingLayer = layer;
		hedefAci = aci;
		yield return new WaitForSeconds(bekle);
		EventType = eventType;
		counter = 0;
		Vector3 currentPosition = trans.position;
		oldDirectionOfTravel = hedefPosition - currentPosition;
		oldDirectionOfTravel.Normalize();
		dur = false;
		kartiAtadim = false;
		Hamle = 1;
	}
	
	private void PlaySound(int index)
	{
		if (GameManager.Settings.Sound && !GameManager.Settings.Mute)
		{
			AudioClip c = Resources.Load("Audio/punch" + index) as AudioClip;
			soundSource.clip = c;
			soundSource.Play();
		}
		punch = 0;
	}
	#endregion
	
	/// <summary>
	/// Every enabled card subscribes, so one touch reaches all of them; the first call that finds a
	/// card clears TIKLA and the rest return. After a hold marks a card bloflu, the finger lift
	/// posts nothing more.
	/// </summary>
	public void OnFingerHeldSet(LeanFinger finger)
	{
		if(TIKLA)
		{
			GameObject g = determineTouchedCard(finger);
			if(g != null)
			{
				TIKLA = false;
				Card c = g.GetComponent<Card>();
				c.bloflu = true;
				GameManager.Events.PostNotification(EVENT_TYPE.CARD_TIKLANDI, c);
			}
		}
	}
	
	public void OnFingerUp(LeanFinger finger)
	{
		if(TIKLA)
		{
			GameObject g = determineTouchedCard(finger);
			if(g != null)
			{
				TIKLA = false;
				GameManager.Events.PostNotification(EVENT_TYPE.CARD_TIKLANDI, g.GetComponent<Card>());
			}
		}
	}
	
	private GameObject determineTouchedCard(LeanFinger finger)
	{
		Vector3 position= finger.GetWorldPosition(1.0f);
		RaycastHit2D[] hits;
		// A zero direction and distance make this a point test at the finger's world position; the
		// highest sorting order wins, an earlier hit wins ties, and null means no card.
		hits = Physics2D.RaycastAll(position, Vector2.zero,0);
		GameObject touchedGameObject = null;
		for(int i = 0; i < hits.Length;i++)
		{
			if(hits[i].collider.gameObject.CompareTag("Card"))
			{
				GameObject logicsObject = hits[i].collider.gameObject;
				if(touchedGameObject == null)
				{
					touchedGameObject = logicsObject;
				}
				else
				{
					if(touchedGameObject.GetComponent<SpriteRenderer>().sortingOrder < logicsObject.GetComponent<SpriteRenderer>().sortingOrder)
					{
						touchedGameObject = logicsObject;
					}
				}
			}
		}
		return touchedGameObject;
	}
}
