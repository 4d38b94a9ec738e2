// Console player: scene 12, password reminder (PasswordRemember): question, answer field, password text, buttons.
using UnityEngine;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildPasswordReminder()
		{
			var canvas = Make.Obj("Canvas");
			var panel = Make.Obj("ReminderPanel", canvas);
			var s = panel.AddComponent<PasswordRemember>();
			Make.Text("UserIdText", panel, "", 0, 90);
			Make.Text("SoruText", panel, "", 0, 60);
			Make.Input("CevapInputField", panel, null, 0, 30);
			Make.Button("SendButton", panel, s.OnSendButtonPressed, "", 0, 0);
			Make.Text("PasswordText", panel, "", 0, -30);
			Make.Text("MessageText", panel, "", 0, -60);
			Make.Button("BackButton", canvas, s.exit, "<", -200, 200);
			s.KumSaati = KumSaati(canvas);
		}
	}
}
