// Console player: scene 5, the single game (SingleGameManager): score labels, sound button, the result and pause
// screens and the hourglass it looks up or is wired to; the table comes from the shared prefab (Prefabs.Masa).
using UnityEngine;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildSingleGame()
		{
			var canvas = Make.Obj("Canvas");
			var gm = Make.Obj("SingleGame", canvas);
			var s = gm.AddComponent<SingleGameManager>();
			s.masa = Prefabs.Masa;
			var si = GameScreens(canvas, gm, s.setVolume, s.exit, s.OnClickRating, s.OnPauseOKEvent, s.OnPauseCancelEvent,
				out s.sonucScreen, out s.pauseScreen, out s.KumSaati);
			Make.Text("GunlukText", si, "", 0, -0.5f);
			Make.Text("AylikText", si, "", 0, -1);
			Make.Text("YillikText", si, "", 0, -1.5f);
		}

		/// <summary>What the single and the online game share: score labels, sound and back buttons, the result screen
		/// (returns its SonucImage for the game's own lines), the pause screen and the hourglass.</summary>
		static GameObject GameScreens(GameObject canvas, GameObject gm, System.Action setVolume, System.Action exit,
			System.Action rate, System.Action pauseOK, System.Action pauseCancel,
			out GameObject sonucScreen, out GameObject pauseScreen, out GameObject kumSaati)
		{
			Make.Button("SesButton", gm, setVolume, "", 2.5f, 4.5f);
			Make.Button("ExitButton", gm, exit, "<", -2.5f, 4.5f);
			Make.Text("ScoreLimit", gm, "", 0, 4.5f);
			Make.Text("KupaScore", Make.Obj("Kupa", gm));
			Make.Text("MacaScore", Make.Obj("Maca", gm));

			sonucScreen = Make.Obj("SonucScreen", canvas);
			var si = Make.Obj("SonucImage", sonucScreen);
			Make.Text("Baslik", si, "", 0, 2);
			Make.Text("ToplamPuan", si, "", 0, 1.5f);
			Make.Text("Message", si, "", 0, 1);
			Make.Button("RateButton", si, rate, "Rate", -1, -2.5f).gameObject.SetActive(false);
			Make.Button("OKButton", si, exit, "OK", 1, -2.5f);

			pauseScreen = Make.Obj("PauseScreen", canvas);
			var pi = Make.Obj("PauseImage", pauseScreen);
			Make.Text("Baslik", pi, "", 0, 1);
			Make.Button("OKButton", pi, pauseOK, "", -1, 0);
			Make.Button("CancelButton", pi, pauseCancel, "", 1, 0);

			kumSaati = Make.Hidden("KumSaati", canvas);
			kumSaati.AddComponent<UnityEngine.UI.Text>().text = "(waiting)";
			return si;
		}
	}
}
