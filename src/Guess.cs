/*
 * Makes a clickable "Karo" tile for choosing a guess. Clicking a tile snaps any other rising tile
 * back and lifts this one until it has risen 0.5 units, then posts KARO_TIKLANDI.
 */
using UnityEngine;
using UnityEngine.UI;

public class Guess : MonoBehaviour {

    private string guessStr;
    public int guess;

    public Gamer human;
    private GameObject tiklananKaro;

    private Vector3 currentPos;
    private Vector3 oldPos;
    private int hamle;

    /// <summary>
    /// Setting the value also writes it into the KaroCanvas/GuessText label.
    /// </summary>
    public string GuessStr
    {
        set { guessStr = value;
        this.transform.gameObject.transform.Find("KaroCanvas").transform.Find("GuessText").gameObject.GetComponent<Text>().text = guessStr;
        }
        get
        {
            return guessStr;
        }
    }

    // Use this for initialization
    void Start () {
        hamle = 0;
	}
	
	void FixedUpdate () {
	    // hamle 1 means rising by 0.01 per physics step, so the event fires after about 51 steps.
	    if(hamle == 1)
        {
            currentPos.y = currentPos.y + 0.01f;
            this.transform.position = currentPos;
            if(currentPos.y - oldPos.y > 0.5f)
            {
                hamle = 0;
                GameManager.Events.PostNotification(EVENT_TYPE.KARO_TIKLANDI, tiklananKaro.GetComponent<Guess>());
            }
        }
	}

    void OnMouseDown()
    {
        // A zero-length raycast at the click point returns every collider there; the last one
        // tagged Karo wins.
        RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y), Vector2.zero, 0f);
        tiklananKaro = null;
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.CompareTag("Karo"))
            {
                tiklananKaro = hits[i].collider.gameObject;
            }
        }

        if (tiklananKaro != null)
        {
            // Only one tile rises at a time: any other tile that is still rising returns to where
            // it started.
            foreach (Transform child in human.transform)
            {

                if (child.tag.Equals("Karo"))
                {
                    Guess karo = child.GetComponent<Guess>();
                    if (karo.hamle == 1)
                    {
                        child.position = karo.oldPos;
                        karo.hamle = 0;
                    }
                }
            }
            this.oldPos = this.transform.position;
            currentPos = this.transform.position;
            hamle = 1;
        }
    }
}
