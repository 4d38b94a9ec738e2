using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The one persistent object (DontDestroyOnLoad), made by scene 0. Its object carries GameSettings,
/// WebServiceURL, GameManager, EventManager and an AudioSource for the music. A second copy, brought when scene 0 is loaded again, destroys itself.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance { get; private set; }
	public static GameSettings Settings { get; private set; }
	public static EventManager Events { get; private set; }
	public static WebServiceURL WebUrl { get; private set; }

	/// <summary>The scene changeScene loads; OldScene is where the login/profile screens go back to.</summary>
	public int Scene;
	public int OldScene;
	public bool Pause;
	public int MasaLayer;

	private AudioSource music;

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);

		// The components are looked up, not used, here: their own Awake may not have run yet.
		Settings = GetComponent<GameSettings>();
		WebUrl = GetComponent<WebServiceURL>();
		Events = GetComponent<EventManager>();
		music = GetComponent<AudioSource>();
		music.playOnAwake = false;
		music.loop = true;
	}

	void Start()
	{
		// The settings are read by now, so the music starts as they say.
		if (Instance == this)
		{
			PlayIntroMusic();
		}
	}

	public void changeScene()
	{
		SceneManager.LoadScene(Scene);
	}

	public void SetVolume(float volume)
	{
		music.volume = volume;
	}

	/// <summary>Plays the menu music only while the Music setting is on, at the set volume and mute.</summary>
	public void PlayIntroMusic()
	{
		if (!Settings.Music)
		{
			return;
		}
		music.volume = Settings.Volume;
		music.mute = Settings.Mute;
		if (music.clip == null)
		{
			music.clip = Resources.Load("Audio/intro") as AudioClip;
		}
		if (!music.isPlaying)
		{
			music.Play();
		}
	}

	public void StopMusic()
	{
		music.Stop();
	}

	public void MuteMusic(bool mute)
	{
		music.mute = mute;
	}
}
