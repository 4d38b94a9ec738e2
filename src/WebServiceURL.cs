/*
 * Holds the base addresses of the game's web API as public strings that callers extend with
 * escaped path segments. Awake assigns every field except SIRALAMA_GET... except none; every route
 * is set in Awake, replacing any inspector values, so other scripts must not read them before this
 * object has awoken.
 */
using UnityEngine;

public class WebServiceURL : MonoBehaviour {

	//Web Call Routes
	public string SCORES_GET;
	public string SCORE_GET;
	public string RATING_GET;
	public string SIRALAMA_GET;
	public string SCORE_SET;
	public string USER_GET;
	public string USER_PUT;
	public string PASSWORD_SET;
	public string QUESTION_GET;
	public string ANSWER_GET;
	public string CREATE_USER;
	public string CREATE_MESSAGE;

	/// <summary>
	/// Runs before any Start, so the score and user screens that build requests from these fields
	/// find them filled.
	/// </summary>
	void Awake(){
		SCORES_GET				= "http://www.cardgames.example/Pisti/api/getscores/";
		SCORE_GET				= "http://www.cardgames.example/Pisti/api/getscore/";
		SCORE_SET				= "http://www.cardgames.example/Pisti/api/updatescore/";
		RATING_GET		        = "http://www.cardgames.example/Pisti/api/getrating/";
		SIRALAMA_GET		    = "http://www.cardgames.example/Pisti/api/getsiralamalar/";
		//Web Requests
		USER_GET				= "http://www.cardgames.example/Pisti/api/getuser/";
		USER_PUT				= "http://www.cardgames.example/Pisti/api/updateuser/";
		PASSWORD_SET			= "http://www.cardgames.example/Pisti/api/updatepassword/";
		QUESTION_GET			= "http://www.cardgames.example/Pisti/api/selectquestion/";
		ANSWER_GET				= "http://www.cardgames.example/Pisti/api/controlanswer/";
		CREATE_USER				= "http://www.cardgames.example/Pisti/api/createuser/";
        CREATE_MESSAGE          = "http://www.cardgames.example/Pisti/api/createmessage/";

	}

}
