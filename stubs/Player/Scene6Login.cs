// Console player: scene 6, login (Login): the fields, buttons and hourglass the script looks up or is wired to.
using UnityEngine;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		/// <summary>The hourglass every account screen shows while it waits for the web service (starts hidden).</summary>
		static GameObject KumSaati(GameObject canvas)
		{
			var k = Make.Hidden("KumSaati", canvas);
			k.AddComponent<UnityEngine.UI.Text>().text = "(waiting)";
			return k;
		}

		static partial void BuildLogin()
		{
			var canvas = Make.Obj("Canvas");
			var panel = Make.Obj("LoginPanel", canvas);
			var s = panel.AddComponent<Login>();
			Make.Input("UserIdInputField", panel, null, 0, 60);
			Make.Input("PasswordInputField", panel, null, 0, 30);
			Make.Button("LoginButton", panel, s.OnLoginButtonPressed, "", 0, 0);
			Make.Button("ForgotButton", panel, s.OnRememberButtonPressed, "", 0, -30);
			Make.Button("CreateButton", panel, s.OnCreateButtonPressed, "", 0, -60);
			Make.Text("MessageText", panel, "", 0, -90);
			Make.Button("BackButton", canvas, s.exit, "<", -200, 200);
			s.KumSaati = KumSaati(canvas);
		}
	}
}
