// Console player: scene 13, create user (CreateUser): the fields, avatar image and buttons calling SetAvatar.
using UnityEngine;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildCreateUser()
		{
			var canvas = Make.Obj("Canvas");
			var panel = Make.Obj("CreateUserPanel", canvas);
			var s = panel.AddComponent<CreateUser>();
			Make.Text("Baslik", panel, "", 0, 150);
			Make.Input("UserIdInputField", panel, null, 0, 120);
			Make.Input("PasswordInputField", panel, null, 0, 90);
			Make.Input("QuestionInputField", panel, null, 0, 60);
			Make.Input("AnswerInputField", panel, null, 0, 30);
			Make.Image("Avatar", panel, 0, 0, Gamer.SpriteSec(0));
			Make.Button("CreateButton", panel, s.OnCreateButtonPressed, "", 0, -30);
			Make.Text("MessageText", panel, "", 0, -60);
			AvatarButtons(panel, s.SetAvatar);
			Make.Button("BackButton", canvas, s.exit, "<", -200, 200);
			s.KumSaati = KumSaati(canvas);
		}
	}
}
