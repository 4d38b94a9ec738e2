// Console player: scene 0, the main menu (stands in for its Unity scene): the persistent GameManager object,
// MenuManager with the table prefab and the leaders board `ilan`, MainMenuAnimation's four buttons.
using UnityEngine;
using UnityEngine.UI;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		/// <summary>The GameManager object: every scene 0 brings one; a second copy destroys itself.</summary>
		static void GameManagerObject()
		{
			var gm = Make.Obj("GameManager");
			gm.AddComponent<GameSettings>();
			gm.AddComponent<WebServiceURL>();
			gm.AddComponent<EventManager>();
			gm.AddComponent<AudioSource>();
			gm.AddComponent<GameManager>();
		}

		static partial void BuildMainMenu()
		{
			GameManagerObject();

			// The leaders board: each section is shown when the web service names a winner, the two
			// count panels once connected to the room server.
			var ilan = Make.Obj("Ilan", null, 0, 2.5f);
			ilan.AddComponent<Rigidbody2D>();
			string[,] parts = {
				{ "Gunlukler", "Gunluk" }, { "Ayliklar", "Aylik" }, { "Yilliklar", "Yillik" }, { "Onlines", "Online" } };
			for (int i = 0; i < 4; i++)
			{
				var s = Make.Hidden(parts[i, 0], ilan, -3 + 2 * i, 0);
				string n = parts[i, 1];
				Make.Text(n + "Baslik", s, "", 0, 0.6f);
				Make.Text(n, s);
				Make.Image(n + "Avatar", s, -0.6f, 0);
				Make.Image(n + "Bayrak", s, 0.6f, 0);
			}
			var op = Make.Hidden("OnlinePlayers", ilan, -1, -1);
			Make.Text("OnlinePlayerBaslik", op);
			Make.Text("OnlineCount", op, "", 1, 0);
			var ao = Make.Hidden("ActiveOnlines", ilan, 1, -1);
			Make.Text("ActiveOnlineBaslik", ao);
			Make.Text("ActiveOnlineCount", ao, "", 1, 0);

			var menu = Make.Obj("MenuManager").AddComponent<MenuManager>();
			menu.masa = Prefabs.Masa;
			menu.ilan = ilan;

			// The buttons start an animation whose last frame calls MainMenuAnimation; here they call it at once.
			var mm = Make.Obj("MainMenu").AddComponent<MainMenuAnimation>();
			var c = mm.gameObject;
			Make.Button("SingleGameButton", c, mm.OnSingleGameAnimationCompleted, "", -3, -3);
			Make.Button("MultiGameButton", c, mm.OnMultiGameAnimationCompleted, "", -1, -3);
			Make.Button("ScoreButton", c, mm.OnScoreAnimationCompleted, "", 1, -3);
			Make.Button("SettingsButton", c, mm.OnSettingsAnimationCompleted, "", 3, -3);
		}
	}
}
