// Console player: scene 10, the online game (MultiGameManager with its PhotonView): score labels, sound and back
// buttons, the result, pause and chat screens and the hourglass; the table comes from the shared prefab (Prefabs.Masa).
using UnityEngine;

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
			var si = GameScreens(canvas, gm, s.setVolume, s.exit, s.OnClickRating, s.OnPauseOKEvent, s.OnPauseCancelEvent,
				out s.sonucScreen, out s.pauseScreen, out s.KumSaati);
			Make.Text("OnlineText", si, "", 0, -0.5f);

			s.talkScreen = Make.Obj("TalkScreen", canvas);
			var ti = Make.Obj("TalkImage", s.talkScreen);
			Make.Input("TalkInputField", ti, null, 0, 1);
			Make.Toggle("Toggle", ti, v => s.setAllGamersToggle(), "", 0, 0);
			Make.Button("SendButton", ti, s.sendTalk, "", 1, -1);
			Make.Button("CloseButton", ti, s.exitTalk, "X", -1, -1);
		}
	}
}
