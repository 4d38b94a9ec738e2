/*
 * Lets the logged-in user change their password. ChangePassword checks the two input fields, shows
 * the KumSaati indicator and sends one GET request with the user id, the old password and the new
 * password escaped into the URL path. WaitForUpdate hides the indicator; on success it stores the
 * response in result and calls ParseResult through the callback, which moves to scene 7 only when
 * the body is exactly "true". While KumSaati is active, CancelChange does nothing, so the screen
 * cannot be left through it during a pending request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using SmartLocalization;

public class PasswordChange : ScreenManager {

	public GameObject KumSaati;
	GameObject UserId;
	GameObject Password;
	GameObject NewPassword;
	GameObject Message;
	string userId;
	string password;
	string newPassword;
	string result = null;

	void Start () {

		getLanguage();
		
		UserId = gameObject.transform.Find("UserIdText").gameObject;
		Password = gameObject.transform.Find("PasswordInputField").gameObject;
		Password.GetComponent<InputField>().placeholder.GetComponent<Text>().text = languageManager.GetTextValue("UpdatePasswordMessage1");
		NewPassword = gameObject.transform.Find("NewPassword").gameObject;
		NewPassword.GetComponent<InputField>().placeholder.GetComponent<Text>().text = languageManager.GetTextValue("UpdatePasswordMessage2");
		Message = gameObject.transform.Find("MessageText").gameObject;
		
		gameObject.transform.Find("UpdateButton").transform.Find("Text").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("UpdatePasswordMessage3");
		gameObject.transform.Find("CancelButton").transform.Find("Text").gameObject.GetComponent<Text>().text = languageManager.GetTextValue("UpdatePasswordMessage4");
	
		userId = GameManager.Settings.UserId;
		UserId.GetComponent<Text>().text = userId;

	}

	void Update () {
		
		if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Escape)) {
			exit();
		}	
		
	}
	
	public void exit() {
		GameManager.Instance.Scene = SCENES.INTRO;
		GameManager.Instance.changeScene();
	}

	public void ChangePassword() {
		
		password = Password.GetComponent<InputField>().text;
		newPassword = NewPassword.GetComponent<InputField>().text;
		
		// Entries made only of whitespace count as empty. The old password is checked first, so
		// only one message shows at a time.
		if (password.Trim().Equals(string.Empty)) {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("UpdatePasswordMessage7");
			return;
		}
		
		else if (newPassword.Trim().Equals(string.Empty)) {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("UpdatePasswordMessage6");
			return;
		}

		Message.GetComponent<Text>().text = string.Empty;
		KumSaati.SetActive(true);
		// Uri.EscapeDataString encodes characters such as '/' so that a value cannot split the
		// path into extra segments.
		WWW www = SetPassword(GameManager.WebUrl.PASSWORD_SET + Uri.EscapeDataString(userId) + "/" + Uri.EscapeDataString(password) + "/" + Uri.EscapeDataString(newPassword), onCompleteUpdate);
			
	}
	
	public void CancelChange() {
		// Cancel is ignored while the indicator is visible, so the scene does not change under a
		// pending request.
		if (!KumSaati.activeSelf) {
			GameManager.Instance.Scene = 7;
			GameManager.Instance.changeScene();
		}
	}

	public WWW SetPassword(string url, Action onCompleteUpdate) {
		WWW www = new WWW(url);
		StartCoroutine(WaitForUpdate(www, onCompleteUpdate));
		return www;
	}

	IEnumerator WaitForUpdate(WWW www, Action onCompleteUpdate) {
		yield return www;
		KumSaati.SetActive(false);
		// On a transport error the generic System1 message is shown, result keeps its old value,
		// and ParseResult is not called.
		if (www.error == null) {
			result = www.text;
			onCompleteUpdate();
		} else {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("System1");
		}
	}

	void onCompleteUpdate() {
		ParseResult();
	}
	
	void ParseResult() {
		// Any other body, including "True" or text with surrounding spaces, is treated as a failed
		// change.
		if (result.Equals("true")) {

			GameManager.Instance.Scene= 7;
			GameManager.Instance.changeScene();
		}
		else {
			Message.GetComponent<Text>().text = languageManager.GetTextValue("LoginUserMessage6");
			return;
		}
			
	}

}
