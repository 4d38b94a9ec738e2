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
			Make.Button("SesButton", gm, s.setVolume, "", 2.5f, 4.5f);
			Make.Button("ExitButton", gm, s.exit, "<", -2.5f, 4.5f);
			Make.Text("ScoreLimit", gm, "", 0, 4.5f);
			Make.Text("KupaScore", Make.Obj("Kupa", gm));
			Make.Text("MacaScore", Make.Obj("Maca", gm));

			s.sonucScreen = Make.Obj("SonucScreen", canvas);
			var si = Make.Obj("SonucImage", s.sonucScreen);
			Make.Text("Baslik", si, "", 0, 2);
			Make.Text("ToplamPuan", si, "", 0, 1.5f);
			Make.Text("Message", si, "", 0, 1);
			Make.Text("GunlukText", si, "", 0, -0.5f);
			Make.Text("AylikText", si, "", 0, -1);
			Make.Text("YillikText", si, "", 0, -1.5f);
			Make.Button("RateButton", si, s.OnClickRating, "Rate", -1, -2.5f).gameObject.SetActive(false);
			Make.Button("OKButton", si, s.exit, "OK", 1, -2.5f);

			s.pauseScreen = Make.Obj("PauseScreen", canvas);
			var pi = Make.Obj("PauseImage", s.pauseScreen);
			Make.Text("Baslik", pi, "", 0, 1);
			Make.Button("OKButton", pi, s.OnPauseOKEvent, "", -1, 0);
			Make.Button("CancelButton", pi, s.OnPauseCancelEvent, "", 1, 0);

			s.KumSaati = Make.Hidden("KumSaati", canvas);
			s.KumSaati.AddComponent<UnityEngine.UI.Text>().text = "(waiting)";
		}
	}
}
