/*
 * Drives the single-player setup screen. Start drops any open Photon connection, finds child UI
 * objects by name, fills their labels with localized text and copies GameManager.Settings into the
 * controls. The UI callbacks write each control's state back into Settings and persist it through
 * PlayerPrefs. The card-help option stays locked until cardHelpOdulCount is positive: showAward
 * plays a rewarded video, a finished view grants one count and unlocks the toggle, and GameStart
 * spends that count if the option was ticked. Every scene switch sets GameManager.Instance.Scene
 * first and then calls changeScene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Advertisements;

public class CreateSingleGame : ScreenManager
{
    /// <summary>
    /// Child objects located by name in Start; the handlers below dereference them without checks,
    /// so they depend on Start having run first.
    /// </summary>
    private GameObject userButton;
    private GameObject scoreLimit;
    private GameObject esliToggle;
    private GameObject blofToggle;
    private GameObject cardHelpToggle;
    private GameObject award;
    private GameObject gameButton;
    private GameObject Message;

    private string userId;
    
    private string result;

    // Use this for initialization
    void Start()
    {
        getLanguage();

        // A connection left open by an earlier screen is closed before the offline game is set up.
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        userButton = gameObject.transform.Find("UserButton").gameObject;
        userId = GameManager.Settings.UserId;
        // An id longer than 12 characters is treated like an empty one, because GameSettings falls
        // back to the device identifier (up to 32 characters) when no UserId is stored; in both
        // cases the button shows the localized login prompt instead of an id.
        if (userId.Equals(string.Empty) || userId.Length > 12)
        {
            userButton.transform.Find("Text").GetComponent<Text>().text = languageManager.GetTextValue("CSPLoginButton");
        }
        else
        {
            userButton.transform.Find("Text").GetComponent<Text>().text = userId;
        }

        scoreLimit = gameObject.transform.Find("PuanTextField").gameObject;
        // The field shows the stored limit as-is; typed text is only checked when SetScoreLimit
        // runs.
        scoreLimit.GetComponent<InputField>().text = GameManager.Settings.scoreLimit.ToString();

        esliToggle = gameObject.transform.Find("EsliToggle").gameObject;
        esliToggle.transform.Find("Label").GetComponent<Text>().text = languageManager.GetTextValue("CSPMaxPlayer");
        esliToggle.GetComponent<Toggle>().isOn = GameManager.Settings.esliMi ? true : false;

        blofToggle = gameObject.transform.Find("BlofToggle").gameObject;
        blofToggle.transform.Find("Label").GetComponent<Text>().text = languageManager.GetTextValue("CSPBluff");
        blofToggle.GetComponent<Toggle>().isOn = GameManager.Settings.blofluMu ? true : false;

        // The flag is reset on every visit, so the player must tick the option again each time;
        // GameStart only spends a count when this flag is set.
        GameManager.Settings.cardHelpOdul = false;
        award = gameObject.transform.Find("Award").gameObject;

        cardHelpToggle = gameObject.transform.Find("HelpToggle").gameObject;
        cardHelpToggle.transform.Find("Label").GetComponent<Text>().text = languageManager.GetTextValue("CardHelp1");
        cardHelpToggle.SetActive(true);
        // With no earned count (zero or below), the award button appears, the Toggle component is
        // disabled and its label is dimmed to half alpha; otherwise the award is hidden and the
        // label is fully opaque.
        if (GameManager.Settings.cardHelpOdulCount <= 0)
        {
            award.SetActive(true);

            cardHelpToggle.GetComponent<Toggle>().enabled = false;
            cardHelpToggle.transform.Find("Label").GetComponent<Text>().color = new Color(0f, 0f, 0f, 0.5f);
        }
        else
        {
            award.SetActive(false);

            cardHelpToggle.GetComponent<Toggle>().enabled = true;
            cardHelpToggle.transform.Find("Label").GetComponent<Text>().color = new Color(0f, 0f, 0f, 1f);
        }

        Message = gameObject.transform.Find("MessageText").gameObject;

        gameButton = gameObject.transform.Find("GameButton").gameObject;
        gameButton.transform.Find("Text").GetComponent<Text>().text = languageManager.GetTextValue("MMMessage4");
    }

    // Update is called once per frame
    void Update()
    {
        // Both BackQuote and Escape leave for the intro scene.
        if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Escape))
        {
            exit();
        }
    }

    public void exit()
    {
        GameManager.Instance.Scene = SCENES.INTRO;
        GameManager.Instance.changeScene();
    }

    /// <summary>
    /// On gives MaxPlayer 4, off gives 2, the same mapping GameSettings.Awake derives at launch.
    /// </summary>
    public void SetEsliOnOff()
    {
        if (esliToggle.GetComponent<Toggle>().isOn == true)
        {
            GameManager.Settings.MaxPlayer = 4;
            GameManager.Settings.esliMi = true;
        }
        else
        {
            GameManager.Settings.MaxPlayer = 2;
            GameManager.Settings.esliMi = false;
        }
        // The flag is stored as "E" for true and as an empty string for false, matching how
        // GameSettings.Awake reads it back by comparing with "E".
        PlayerPrefs.SetString("Eslimi", GameManager.Settings.esliMi ? "E" : string.Empty);
        PlayerPrefs.Save();
    }

    public void SetBlofluOnOff()
    {
        if (blofToggle.GetComponent<Toggle>().isOn == true)
        {
            GameManager.Settings.blofluMu = true;
        }
        else
        {
            GameManager.Settings.blofluMu = false;
        }
        // Uses the same "E"/empty encoding as the other toggle, read back under the same key in
        // GameSettings.
        PlayerPrefs.SetString("Bloflumu", GameManager.Settings.blofluMu ? "E" : string.Empty);
        PlayerPrefs.Save();
    }

    public void showAward()
    {
        // Clears any earlier failure text before a new ad attempt.
        Message.GetComponent<Text>().text = string.Empty;

        showAd();
    }

    void showAd()
    {
        StartCoroutine(showAdWhenReady("rewardedVideo"));
    }

    /// <summary>
    /// An empty zone is passed on as null. The loop checks IsReady once per frame and shows the ad
    /// only after it reports true, with AdCallBackHandler as the result callback.
    /// </summary>
    IEnumerator showAdWhenReady(string zone = "")
    {
        if (string.Equals(zone, string.Empty))
        {
            zone = null;
        }
        while (!Advertisement.IsReady(zone))
        {
            yield return null;
        }
        
        ShowOptions options = new ShowOptions();
        options.resultCallback = AdCallBackHandler;
        Advertisement.Show(zone, options);
    }

    /// <summary>
    /// Finished sets the count to exactly 1 rather than adding to it, so repeated views never bank
    /// more than one use. It saves the count and unlocks the toggle the same way Start does.
    /// Skipped only logs, and Failed shows the localized System1 text.
    /// </summary>
    void AdCallBackHandler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                GameManager.Settings.cardHelpOdulCount = 1;
                GameManager.Settings.unityAds = -1;
                PlayerPrefs.SetInt("CardHelpOdulCount", GameManager.Settings.cardHelpOdulCount);
                PlayerPrefs.Save();

                award.SetActive(false);
                cardHelpToggle.GetComponent<Toggle>().enabled = true;
                cardHelpToggle.transform.Find("Label").GetComponent<Text>().color = new Color(0f, 0f, 0f, 1f);
                break;
            case ShowResult.Skipped:
                Debug.Log("Uyanık, video'yu atlarsan ödül mödül alamazsın");
                break;
            case ShowResult.Failed:
                Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
                break;
        }
    }

    /// <summary>
    /// Only records the choice; the earned count is consumed later in GameStart.
    /// </summary>
    public void SetCardHelpOnOff()
    {
        if (cardHelpToggle.GetComponent<Toggle>().isOn == true)
        {
            GameManager.Settings.cardHelpOdul = true;
        }
        else
        {
            GameManager.Settings.cardHelpOdul = false;
        }
    }

    /// <summary>
    /// Starts from the current limit and raises anything below 16 to 16. For example, "10" becomes
    /// 16, "-5" becomes 16 and "40" stays 40. Text that won't parse or overflows an int keeps the
    /// old value, and PlayerPrefs is written only when the value actually changes.
    /// </summary>
    public void SetScoreLimit()
    {
        int scoreLimitValue = GameManager.Settings.scoreLimit;
        try
        {
            scoreLimitValue = int.Parse(scoreLimit.GetComponent<InputField>().text);
            if (scoreLimitValue < 16)
            {
                scoreLimitValue = 16;
            }
        }
        catch (System.FormatException) { }
        catch (System.OverflowException) { }

        if (scoreLimitValue != GameManager.Settings.scoreLimit)
        {
            GameManager.Settings.scoreLimit = scoreLimitValue;
            PlayerPrefs.SetInt("ScoreLimit", GameManager.Settings.scoreLimit);
            PlayerPrefs.Save();
        }
    }

    public void GameStart()
    {
        if (GameManager.Settings.cardHelpOdul)
        {
            // Spending the reward zeroes the saved count, so the next visit shows the award button
            // again.
            GameManager.Settings.cardHelpOdulCount = 0;
            PlayerPrefs.SetInt("CardHelpOdulCount", GameManager.Settings.cardHelpOdulCount);
            PlayerPrefs.Save();
        }

        GameManager.Instance.Scene = 5;
        GameManager.Instance.changeScene();
    }

    public void Login()
    {
        // OldScene is recorded so that CreateUser.exit can return here. The target scene depends
        // on the same empty-or-longer-than-12 test that Start uses.
        GameManager.Instance.OldScene = 1;
        if (userId.Equals(string.Empty) || userId.Length > 12)
        {
            GameManager.Instance.Scene = 6;
        }
        else
        {
            GameManager.Instance.Scene = 7;
        }
        GameManager.Instance.changeScene();
    }
}
