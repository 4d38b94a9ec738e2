/*
 * Base class for the menu screens. It fills this object's Image over a few frames and selects the
 * localization language for subclasses that call getLanguage.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using UnityEngine.UI;

public class ScreenManager : MonoBehaviour {

	public LanguageManager languageManager;
	private System.Collections.Generic.List<SmartCultureInfo>	availableLanguages;
	private string culture;

	public float fillAmount;

	void Start () {

		fillAmount = 0f;

		StartCoroutine(PanelDoldur());
	}

	IEnumerator PanelDoldur() {

		// Adds 0.1 per frame, so the image fills in about ten frames; the final assignment sets
		// exactly 1 to absorb float rounding.
		while (fillAmount<1f) {
			GetComponent< Image >().fillAmount = fillAmount;
			fillAmount += 0.1f;
			yield return null;
		}
		GetComponent< Image >().fillAmount = 1f;

	}

	public void getLanguage() {

		languageManager = LanguageManager.Instance;

		// If the device language is supported, it is used directly.
		SmartCultureInfo x = languageManager.GetSupportedSystemLanguage();
		if (x!=null) {
			languageManager.ChangeLanguage(x);
			
		}
		else {
			if (languageManager.NumberOfSupportedLanguages > 0) {
				availableLanguages = languageManager.GetSupportedLanguages();		
			}
			
			// Only "Turkish" selects a language here (tr-TR from the supported list); any other
			// system language leaves the manager's current language unchanged.
			culture = Application.systemLanguage.ToString();
			
			string languageCode = "en-US";
			if ((culture!=null) && (culture.Equals("Turkish"))) {
				languageCode = "tr-TR";
				
			}
			if (!languageCode.Equals("en-US")){
				foreach (SmartCultureInfo item in availableLanguages)
				{
										
					if (item.languageCode.Equals(languageCode))
					{
						languageManager.ChangeLanguage(item);
						break;
					}
				}
			}
			
		}
	}

}
