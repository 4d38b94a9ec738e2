/*
 * Login screen: Start fills in localized labels and prefills the user ID, and the login button
 * checks both fields, shows KumSaati and sends both values to GameManager.WebUrl.USER_GET.
 * WaitForRequest1 waits for the WWW request, stores the reply in result and hands it to ParseUser.
 * On success ParseUser saves the ID and avatar to Settings and PlayerPrefs and returns to
 * OldScene. KumSaati also works as the busy flag, and each failure path hides it. Escape or
 * BackQuote leads to the intro, and two more buttons open scenes 12 and 13.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class Login : ScreenManager
{

    public GameObject KumSaati;

    private GameObject UserId;
    private GameObject Password;
    private GameObject Message;

    internal class PishtiUser
    {
        public string UserId;
        public string Password;
        public string Name;
        public int Avatar;
        public int Sex;
        public string Email;
        public string message;
    }

    private PishtiUser pishtiUser;

    /// <summary>
    /// Raw reply text, set by WaitForRequest1 before onComplete and read by ParseUser.
    /// </summary>
    private string result; 



    // Use this for initialization
    void Start()
    {
        getLanguage();
        UserId = gameObject.transform.Find("UserIdInputField").gameObject;
        UserId.GetComponent<InputField>().placeholder.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserAlt1");
        // Only an ID of at most 12 characters is prefilled, the same limit ParseUser applies when
        // saving.
        UserId.GetComponent<InputField>().text = (GameManager.Settings.UserId.Length <= 12 ? GameManager.Settings.UserId : string.Empty);

        Password = gameObject.transform.Find("PasswordInputField").gameObject;
        Password.GetComponent<InputField>().placeholder.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserAlt2");

        GameObject LoginButton = gameObject.transform.Find("LoginButton").gameObject;
        LoginButton.transform.Find("Text").GetComponent<Text>().text = languageManager.GetTextValue("LoginUserMessage1");

        GameObject ForgotButton = gameObject.transform.Find("ForgotButton").gameObject;
        ForgotButton.transform.Find("Text").GetComponent<Text>().text = languageManager.GetTextValue("LoginUserMessage2");

        GameObject CreateButton = gameObject.transform.Find("CreateButton").gameObject;
        CreateButton.transform.Find("Text").GetComponent<Text>().text = languageManager.GetTextValue("LoginUserMessage3");

        Message = gameObject.transform.Find("MessageText").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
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

    public void OnLoginButtonPressed()
    {
        // KumSaati is active while a request runs, so repeated presses send nothing.
        if (!KumSaati.activeSelf)
        {
            LoginToUser();
        }
    }

    private void LoginToUser()
    {
        string _UserId = UserId.GetComponent<InputField>().text;
        string _Password = Password.GetComponent<InputField>().text;
        // Blank means empty after Trim; the ID is checked first, so with both fields blank only
        // CreateUserMessage4 shows.
        if (_UserId.Trim().Equals(string.Empty))
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage4");
            return;
        }
        else if (_Password.Trim().Equals(string.Empty))
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage3");
            return;
        }
        else
        {
            Message.GetComponent<Text>().text = string.Empty;
        }
        KumSaati.SetActive(true);
        // Both values go through Uri.EscapeDataString so a character such as / stays inside its
        // path segment ("a/b" becomes "a%2Fb"); the path ends in id/password/1.
        WWW isOk = GetUsers1(GameManager.WebUrl.USER_GET + System.Uri.EscapeDataString(_UserId) + "/" + System.Uri.EscapeDataString(_Password) + "/1", onComplete);

    }

    /// <summary>
    /// Starts the request and returns it at once; WaitForRequest1 handles completion.
    /// </summary>
    public WWW GetUsers1(string url, System.Action onComplete)
    {
        WWW www = new WWW(url);
        StartCoroutine(WaitForRequest1(www,onComplete));
        return www;
    }

    IEnumerator WaitForRequest1(WWW www, System.Action onComplete)
    {
        // Yielding the WWW resumes after the download ends; a null error counts as success, and
        // ParseUser later hides KumSaati.
        yield return www;

        if (www.error == null)
        {
            Message.GetComponent<Text>().text = string.Empty;
            result = www.text;
            onComplete();
        }
        else
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
            KumSaati.SetActive(false);
        }
        yield break;
     }

     void onComplete()
     {
        ParseUser();
     }

    private void ParseUser()
    {
        // Deserialize yields null for text that is not a JSON object, which shows System1; an
        // empty message field means success.
        Dictionary<string, object> newData = Json.Deserialize(result) as Dictionary<string, object>;

        if (newData != null)
        {
            string _message = (string)newData["message"];
            if (_message.Equals(string.Empty))
            {
                string id = (string)newData["UserId"];
                // IDs longer than 12 characters are cut to their first 12, so a 15-character ID
                // keeps characters 0 to 11.
                if (id.Length > 12)
                {
                    id = id.Substring(0, 12);
                }

                // MiniJSON returns whole numbers as long, so the value is unboxed as long before
                // the int cast; a null Avatar becomes 0.
                long l = (newData["Avatar"] != null ? (long)newData["Avatar"] : 0);
                int _avatar = (int)l;

                GameManager.Settings.UserId = id;
                PlayerPrefs.SetString("UserId", id);

                GameManager.Settings.Avatar = _avatar;
                PlayerPrefs.SetInt("Avatar", _avatar);

                GameManager.Instance.Scene = GameManager.Instance.OldScene;
                GameManager.Instance.changeScene();
            }
            else if(_message.Substring(0,1).Equals("K"))
            {
                // A non-empty message starting with K shows LoginUserMessage4, and any other shows
                // LoginUserMessage6.
                Message.GetComponent<Text>().text = languageManager.GetTextValue("LoginUserMessage4");
            }
            else
            {
                Message.GetComponent<Text>().text = languageManager.GetTextValue("LoginUserMessage6");
            }
        }
        else
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
        }
        // Runs after every branch, including success after changeScene was requested.
        KumSaati.SetActive(false);
    }

    public void OnRememberButtonPressed()
    {
        // The typed ID is passed on in Settings.newUserId; a blank ID shows CreateUserMessage4 and
        // the screen stays.
        GameManager.Settings.newUserId = UserId.GetComponent<InputField>().text;
        if (!GameManager.Settings.newUserId.Trim().Equals(string.Empty))
        {
            GameManager.Instance.OldScene = 6;
            GameManager.Instance.Scene = 12;
            GameManager.Instance.changeScene();
        }
        else
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage4");
        }
    }

    public void OnCreateButtonPressed()
    {
        // Sets OldScene to 6 before opening scene 13, as OnRememberButtonPressed does for scene
        // 12.
        GameManager.Instance.OldScene = 6;
        GameManager.Instance.Scene = 13;
        GameManager.Instance.changeScene();
    }
}
