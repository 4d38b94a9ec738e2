/*
 * Runs an account-creation form. Start localizes the title, the input placeholders and the button.
 * OnCreateButtonPressed checks the four fields, normalizes them and sends them as path segments of
 * a request built on GameManager.WebUrl.CREATE_USER. SetUser starts WaitForRequest, which stores
 * the response body in result and calls onCompleteCreate, then ParseUser. KumSaati is shown while
 * the request is pending and hidden on both the error and the response path. Only a body of
 * exactly "true" saves UserId and Avatar into Settings and switches to scene 7.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CreateUser : ScreenManager
{
    /// <summary>
    /// Public, so it is assigned from outside this class; it is activated when a request starts and
    /// deactivated when it ends.
    /// </summary>
    public GameObject KumSaati;

    private GameObject Message;
    private GameObject UserId;
    private GameObject Password;
    private GameObject Question;
    private GameObject Answer;
    private GameObject Avatar;

    private string userId;
    private string password;
    private string question;
    private string answer;
    /// <summary>
    /// Index chosen through SetAvatar; if none is picked it stays at the int default of 0 and is
    /// still sent.
    /// </summary>
    private int avatar;

    private string result;

    private int oldAvatar;

	// Use this for initialization
	void Start () {
        getLanguage();

        GameObject baslik = gameObject.transform.Find("Baslik").gameObject;
        baslik.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserBaslik");

        Message = gameObject.transform.Find("MessageText").gameObject;

        UserId = gameObject.transform.Find("UserIdInputField").gameObject;
        UserId.GetComponent<InputField>().placeholder.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserAlt1");
        Password = gameObject.transform.Find("PasswordInputField").gameObject;
        Password.GetComponent<InputField>().placeholder.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserAlt2");
        Question = gameObject.transform.Find("QuestionInputField").gameObject;
        Question.GetComponent<InputField>().placeholder.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage11");
        Answer = gameObject.transform.Find("AnswerInputField").gameObject;
        Answer.GetComponent<InputField>().placeholder.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage12");

        Avatar = gameObject.transform.Find("Avatar").gameObject;

        GameObject createButton = gameObject.transform.Find("CreateButton").gameObject;
        createButton.transform.Find("Text").GetComponent<Text>().text = languageManager.GetTextValue("CSPCreateButton");
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Escape))
        {
            exit();
        }
    }

    public void exit()
    {
        // Returns to whichever scene the caller stored, for example the value 1 set by
        // CreateSingleGame.Login.
        GameManager.Instance.Scene = GameManager.Instance.OldScene;
        GameManager.Instance.changeScene();
    }

    public void OnCreateButtonPressed()
    {
        userId = UserId.GetComponent<InputField>().text;
        password = Password.GetComponent<InputField>().text;
        question = Question.GetComponent<InputField>().text;
        answer = Answer.GetComponent<InputField>().text;

        // Fields are checked in order and only the first blank one is reported. Trim is used only
        // for this test, so surrounding spaces survive into the sent value, where they become
        // underscores.
        if (userId.Trim().Equals(string.Empty))
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage4");
        }
        else if(password.Trim().Equals(string.Empty))
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage3");
        }
        else if (question.Trim().Equals(string.Empty))
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage13");
        }
        else if (answer.Trim().Equals(string.Empty))
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage14");
        }
        else
        {
            // Spaces and slashes become underscores before escaping, so "my pass/1" is sent as
            // "my_pass_1", the same normalization GameSettings applies to deviceName.
            userId = userId.Replace(" ", "_")
                .Replace("/", "_");
            password = password.Replace(" ", "_")
                .Replace("/", "_");
            question = question.Replace(" ", "_")
                .Replace("/", "_");
            answer = answer.Replace(" ", "_")
                .Replace("/", "_");

            Message.GetComponent<Text>().text = string.Empty;
            KumSaati.SetActive(true);
            // Segment order is userId/password/deviceName/avatar/0/email/question/answer, and
            // every text segment is URI-escaped.
            WWW www = SetUser(GameManager.WebUrl.CREATE_USER + System.Uri.EscapeDataString(userId) + "/" + System.Uri.EscapeDataString(password) + "/" + System.Uri.EscapeDataString(GameManager.Settings.deviceName) + "/" + avatar + "/0/email/" + System.Uri.EscapeDataString(question) + "/" + System.Uri.EscapeDataString(answer), onCompleteCreate);
        } 
    }

    /// <summary>
    /// Returns the request immediately; the result arrives later through the coroutine and the
    /// callback.
    /// </summary>
    public WWW SetUser(string url, System.Action onCompleteCreate)
    {
        WWW www = new WWW(url);
        StartCoroutine(WaitForRequest(www, onCompleteCreate));

        return www;
    }

    /// <summary>
    /// Yielding the WWW suspends until the download ends. On error the callback is skipped, so the
    /// hourglass must be hidden here.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www, System.Action onCompleteCreate)
    {
        yield return www;
        // check for errors
        if (www.error == null)
        {
            result = www.text;
            onCompleteCreate();
        }
        else
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
            KumSaati.SetActive(false);
        }
        yield break;
    }


    private void onCompleteCreate()
    {
        ParseUser();
    }

    private void ParseUser()
    {
        if (result != null)
        {
            // An exact, case-sensitive match with no trimming; any other body, including "True" or
            // "true\n", counts as failure.
            if (result.Equals("true"))
            {
                GameManager.Settings.UserId = userId;
                GameManager.Settings.Avatar = avatar;

                GameManager.Instance.Scene = 7;
                GameManager.Instance.changeScene();
            }
            else
            {
                Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
            }
        }
        else
        {
            Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
        }

        KumSaati.SetActive(false);
    }

    public void SetAvatar(int index)
    {
        avatar = index;
        // Stores the index and previews the matching sprite from Gamer.SpriteSec.
        Avatar.GetComponent<Image>().sprite = Gamer.SpriteSec(index);
    }
}
