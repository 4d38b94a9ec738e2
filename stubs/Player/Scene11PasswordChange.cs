// Console player: scene 11, password change (PasswordChange): the fields, buttons and hourglass the script uses.
using UnityEngine;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildPasswordChange()
		{
			var canvas = Make.Obj("Canvas");
			var panel = Make.Obj("PasswordPanel", canvas);
			var s = panel.AddComponent<PasswordChange>();
			Make.Text("UserIdText", panel, "", 0, 90);
			Make.Input("PasswordInputField", panel, null, 0, 60);
			Make.Input("NewPassword", panel, null, 0, 30);
			Make.Button("UpdateButton", panel, s.ChangePassword, "", -60, 0);
			Make.Button("CancelButton", panel, s.CancelChange, "", 60, 0);
			Make.Text("MessageText", panel, "", 0, -30);
			Make.Button("BackButton", canvas, s.exit, "<", -200, 200);
			s.KumSaati = KumSaati(canvas);
		}
	}
}
