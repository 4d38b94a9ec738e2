/*
 * Holds global settings as public fields, filled in Awake from device information and PlayerPrefs.
 * Defaults are written back when a stored number is missing. Boolean preferences use "E" for true
 * and an empty string for false. Awake also starts an IP lookup: GetIP starts WaitForRequestIP,
 * and onCompleteIP trims the response body down to the text after the first colon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameSettings : MonoBehaviour
{
    public string VERSION = "5.2.1.2";
    public string gameTypeName = "NorsarixGamesPishti";
    public int SYSTEM;
    public string IP;
    public string deviceId;
    public string deviceName;
    public string deviceModel;
    public bool esliMi;
    public bool blofluMu;
    public bool talk;
    public int scoreLimit;
    public int MaxPlayer;
    public int Deste;
    public Sprite[] Desteler;

    public float Volume;
    public bool Music;
    public bool Sound;
    public bool Mute;

    public string UserId;
    public int Avatar;
    public string newUserId;

    public int unityAds;
    public int cardHelpOdulCount;
    public bool cardHelpOdul;

    public bool isMultiplayer;
    public int masterClientNo;

    public int offlineSonuc;
    public int onlineSonuc;

    public int rated;

    void Awake()
    {
        SYSTEM = 2;

        deviceId = string.Empty;
        deviceName = string.Empty;
        deviceModel = string.Empty;

        // The device id is cut to 32 characters. The device name comes from the model, is cut to
        // 30 characters, and has spaces and slashes turned into underscores, so "Model 7/Pro"
        // becomes "Model_7_Pro".
        deviceId = SystemInfo.deviceUniqueIdentifier;
        if (deviceId != null && deviceId.Length > 32)
        {
            deviceId = deviceId.Substring(0, 32);
        }
        deviceModel = SystemInfo.deviceModel;
        deviceName = deviceModel;
        if (deviceName != null)
        {
            if (deviceName.Length > 30)
            {
                deviceName = deviceName.Substring(0, 30);
            }
            deviceName = deviceName.Replace(" ", "_")
                .Replace("/", "_");
        }
        
        // GetInt returns 0 for a missing key, so 0 means unset and the default of 16 is stored,
        // the same minimum SetScoreLimit enforces.
        scoreLimit = PlayerPrefs.GetInt("ScoreLimit");
        if (scoreLimit == 0)
        {
            scoreLimit = 16;
            PlayerPrefs.SetInt("ScoreLimit", scoreLimit);
        }
        esliMi = PlayerPrefs.GetString("Eslimi").Equals("E") ? true : false;
        blofluMu = PlayerPrefs.GetString("Bloflumu").Equals("E") ? true : false;
        talk = PlayerPrefs.GetString("Talk").Equals("E") ? true : false;
        MaxPlayer = esliMi ? 4 : 2;

        Deste = PlayerPrefs.GetInt("Deste");
        // A Deste of 0 is treated the same way and defaults to 1.
        if (Deste == 0)
        {
            Deste = 1;
            PlayerPrefs.SetInt("Deste", Deste);
        }

        // Fixed indices into the sprites under Resources "GameItems"; the folder must hold at
        // least 26 sprites or these lines throw.
        Desteler = new Sprite[4];
        Desteler[0] = Resources.LoadAll<Sprite>("GameItems")[6];
        Desteler[1] = Resources.LoadAll<Sprite>("GameItems")[20];
        Desteler[2] = Resources.LoadAll<Sprite>("GameItems")[24];
        Desteler[3] = Resources.LoadAll<Sprite>("GameItems")[25];

        Mute = PlayerPrefs.GetString("Mute").Equals("E") ? true : false;
        Volume = PlayerPrefs.GetFloat("Volume");
        Music = PlayerPrefs.GetString("Music").Equals("E") ? true : false;
        Sound = PlayerPrefs.GetString("Sound").Equals("E") ? true : false;

        UserId = PlayerPrefs.GetString("UserId");
        // With no stored id, the device identifier stands in, which can be longer than the 12
        // characters the menus accept as a logged-in id.
        if (UserId.Trim().Equals(string.Empty))
        {
            UserId = deviceId;
        }
        Avatar = PlayerPrefs.GetInt("Avatar");
        offlineSonuc = PlayerPrefs.GetInt("offlineSonuc");
        onlineSonuc = PlayerPrefs.GetInt("onlineSonuc");
        cardHelpOdulCount = PlayerPrefs.GetInt("CardHelpOdulCount");
        rated = PlayerPrefs.GetInt("rated");
        // Flushes the defaults written above.
        PlayerPrefs.Save();

        // These are not persisted and reset on every launch.
        cardHelpOdul = false;
        unityAds = 0;

        masterClientNo = 0;

        StartCoroutine(IPCheck());
    }

    IEnumerator IPCheck()
    {
        // The coroutine yields only once; the real wait happens in WaitForRequestIP.
        WWW www = GetIP("http://checkip.dyndns.org", onCompleteIP);
        yield return null;
    }

    private WWW GetIP(string url, System.Action onCompleteIP)
    {
        WWW www = new WWW(url);
        StartCoroutine(WaitForRequestIP(www, onCompleteIP));

        return www;
    }

    private IEnumerator WaitForRequestIP(WWW www, System.Action onCompleteIP)
    {
        // On error, IP is left unset and the callback is not called.
        yield return www;
        // check for errors
        if (www.error == null)
        {
            IP = www.text;
            onCompleteIP();
        }
        yield break;
    }

    /// <summary>
    /// A body like "Address: X&lt;/body&gt;" is cut two characters past the first colon, which
    /// skips the colon and a space, giving "X&lt;/body&gt;", and then cut at the first "&lt;" to
    /// give "X". Without a colon, IP keeps the raw body.
    /// </summary>
    private void onCompleteIP()
    {
        if (IP != null)
        {
            int indexStart = IP.IndexOf(":");
            if (indexStart != -1)
            {
                IP = IP.Substring(indexStart + 2);

                int indexEnd = IP.IndexOf("<");
                if (indexEnd != -1)
                {
                    IP = IP.Substring(0, indexEnd);
                }
            }
        }
    }
}
