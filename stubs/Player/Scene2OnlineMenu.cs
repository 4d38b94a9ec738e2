// Console player: scene 2, the online menu (MultiMenu): its buttons, the card-help toggle with the ad button, the
// message line and the help screen, as the scene file holds them.
using UnityEngine;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildOnlineMenu()
		{
			var canvas = Make.Obj("Canvas");
			var panel = Make.Obj("MultiPanel", canvas);
			var s = panel.AddComponent<MultiMenu>();
			Make.Button("UserButton", panel, s.Login, "", 0, 3);
			Make.Button("CreateButton", panel, s.CreateGame, "", 0, 1.5f);
			Make.Button("JoinButton", panel, s.JoinGame, "", 0, 0.5f);
			Make.Toggle("HelpToggle", panel, v => s.SetCardHelpOnOff(), "", 0, -0.5f);
			Make.Button("Award", panel, s.showAward, "", 2, -0.5f);
			Make.Text("MessageText", panel, "", 0, -1.5f);
			Make.Button("HelpButton", canvas, s.HelpGame, "?", 2.5f, 4.5f);
			Make.Button("BackButton", canvas, s.exit, "<", -2.5f, 4.5f);
			s.helpScreen = Make.Hidden("HelpScreen", canvas);
			var hi = Make.Obj("HelpImage", s.helpScreen);
			Make.Text("Text1", hi);
			Make.Button("OKButton", hi, s.HelpExit, "", 0, -2);
		}
	}
}
