// Console player: scene 10, the online game (MultiGameManager with its PhotonView): score labels, sound and back
// buttons, the result, pause and chat screens and the hourglass; the table comes from the shared prefab (Prefabs.Masa).
using UnityEngine;
using UnityEngine.UI;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildOnlineGame()
		{
			var canvas = Make.Obj("Canvas");
			var gm = Make.Obj("MultiGame", canvas);
			gm.AddComponent<PhotonView>();
			var s = gm.AddComponent<MultiGameManager>();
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
			Make.Text("OnlineText", si, "", 0, -0.5f);
			Make.Button("RateButton", si, s.OnClickRating, "Rate", -1, -2.5f).gameObject.SetActive(false);
			Make.Button("OKButton", si, s.exit, "OK", 1, -2.5f);

			s.pauseScreen = Make.Obj("PauseScreen", canvas);
			var pi = Make.Obj("PauseImage", s.pauseScreen);
			Make.Text("Baslik", pi, "", 0, 1);
			Make.Button("OKButton", pi, s.OnPauseOKEvent, "", -1, 0);
			Make.Button("CancelButton", pi, s.OnPauseCancelEvent, "", 1, 0);

			s.talkScreen = Make.Obj("TalkScreen", canvas);
			var ti = Make.Obj("TalkImage", s.talkScreen);
			Make.Input("TalkInputField", ti, null, 0, 1);
			Make.Toggle("Toggle", ti, v => s.setAllGamersToggle(), "", 0, 0);
			Make.Button("SendButton", ti, s.sendTalk, "", 1, -1);
			Make.Button("CloseButton", ti, s.exitTalk, "X", -1, -1);

			s.KumSaati = Make.Hidden("KumSaati", canvas);
			s.KumSaati.AddComponent<Text>().text = "(waiting)";
		}
	}
}
