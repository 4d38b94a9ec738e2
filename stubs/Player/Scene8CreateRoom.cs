// Console player: scene 8, room creation (CreateMultiGame, with OnJoinedPishtiRoom to enter the room): the score
// field, the partner, bluff and chat toggles and the buttons, as the scene file holds them.
using UnityEngine;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildCreateRoom()
		{
			var canvas = Make.Obj("Canvas");
			var panel = Make.Obj("CreatePanel", canvas);
			var s = panel.AddComponent<CreateMultiGame>();
			panel.AddComponent<OnJoinedPishtiRoom>();
			Make.Text("LimitText", panel, "", -1, 2);
			Make.Input("PuanTextField", panel, v => s.SetScoreLimit(), 1, 2);
			Make.Toggle("EsliToggle", panel, v => s.SetEsliOnOff(), "", 0, 1);
			Make.Toggle("BlofToggle", panel, v => s.SetBlofluOnOff(), "", 0, 0);
			Make.Toggle("TalkToggle", panel, v => s.SetTalkOnOff(), "", 0, -1);
			Make.Button("GameButton", panel, s.GameStart, "", 0, -2.5f);
			Make.Button("BackButton", canvas, s.exit, "<", -2.5f, 4.5f);
		}
	}
}
