/*
 * Recovers a password through a security question for the user id stored in
 * GameManager.Settings.newUserId. Start requests the question at once, and OnSendButtonPressed
 * later sends the typed answer. Each request runs in its own coroutine, which stores the response
 * body in the shared result field before its callback parses it. Both parsers drop the first and
 * last characters of the body, so "xabcx" is shown as abc.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using SmartLocalization;

public class PasswordRemember : ScreenManager {

	public GameObject KumSaati;
	GameObject UserId;
	GameObject Soru;
	GameObject Cevap;
	GameObject Password;
	GameObject Message;
	string userId;
	string soru;
	string cevap;
	string password;
	string result = null;



	void Start () {

		getLanguage();
		
		UserId = gameObject.transform.Find("UserIdText").gameObject;
		Soru = gameObject.transform.Find("SoruText").gameObject;
		Cevap = gameObject.transform.Find("CevapInputField").gameObject;
		Cevap.GetComponent<InputField>().placeholder.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage12");
		
		Password = gameObject.transform.Find("PasswordText").gameObject;
		Message = gameObject.transform.Find("MessageText").gameObject;
		
		gameObject.transform.Find("SendButton").transform.Find("Text").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("ForgotPasswordAlt1");
		
		userId = GameManager.Settings.newUserId;
		UserId.GetComponent<Text>().text = userId;
		
		// The question is requested as soon as the screen opens, before the user can type an
		// answer.
		ReadQuestion();

	}

	void Update () {
		
		if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Escape)) {
			exit();
		}	
	}
	
	public void exit() {
		GameManager.Instance.Scene = 6;
		GameManager.Instance.changeScene();
	}
	
	void ReadQuestion() {

		KumSaati.SetActive(true);
		// The indicator shown here is turned off in ParseResult, after either the question or an
		// error message has been set.
		WWW www = GetQuestion(GameManager.WebUrl.QUESTION_GET + Uri.EscapeDataString(userId), onCompleteRead);
		
	}

	public WWW GetQuestion(string url, Action onCompleteRead) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForReadQuestion(www, onCompleteRead));
		return www;
	}

	IEnumerator WaitForReadQuestion(WWW www, Action onCompleteRead) {
		yield return www;
		if (www.error == null) {
			result = www.text;
			onCompleteRead();
		} else {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
		}
	}

	void onCompleteRead() {
		ParseResult();
	}
	
	void ParseResult() {
		if (result != null) {
			// A body whose first character is "0" is treated as having no question and shows the
			// System1 message; otherwise, for example, "xWhat?x" displays What?.
			if(!result.Substring(0,1).Equals("0")) {
				soru = result.Substring(1,result.Length-2);
				Soru.GetComponent<Text>().text = soru;
			}
			else {
				Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
			}
		}
		else {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
		}
		
		KumSaati.SetActive(false);
	}
	
	public void OnSendButtonPressed() {

		
		cevap = Cevap.GetComponent<InputField>().text;
		// An answer made only of whitespace is rejected with a message, and no request is sent.
		if (!cevap.Trim().Equals(string.Empty)) {

			KumSaati.SetActive(true);
			ReadAnswer();
		}
		else {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("CreateUserMessage14");
		}
	}

	void ReadAnswer() {

		// Clears any earlier message so that only this request's outcome is shown.
		Message.GetComponent<Text>().text = string.Empty;
		KumSaati.SetActive(true);
		WWW www = GetAnswer(GameManager.WebUrl.ANSWER_GET + Uri.EscapeDataString(userId) + "/" + Uri.EscapeDataString(cevap), onCompleteSend);
		
	}
	
	public WWW GetAnswer(string url, Action onCompleteSend) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForReadAnswer(www, onCompleteSend));
		return www;
	}
	
	IEnumerator WaitForReadAnswer(WWW www, Action onCompleteSend) {
		yield return www;
		// Unlike the question request, the indicator here is hidden before the body is checked.
		KumSaati.SetActive(false);
		if (www.error == null) {

			result = www.text;
			onCompleteSend();
		} else {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
		}
	}
	
	void onCompleteSend() {
		ParseResult2();
	}
	
	void ParseResult2() {
		if (result != null) {
			// "-9999" anywhere in the body marks a wrong answer; otherwise the body without its
			// first and last characters is shown as the password.
			int bulundu = result.IndexOf("-9999");
			if (bulundu<0) {
				password = result.Substring(1,result.Length-2);
				Password.GetComponent<Text>().text = password;
			}
			else {
				Message.GetComponent<Text>().text = languageManager.GetTextValue("ForgotPasswordAlt2");
				return;
			}
		}
		else {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
			return;
		}
		
	}

}
