// Console player: scene 1, single-game setup (CreateSingleGame): the toggles, score field and buttons the script looks
// up or is wired to, as the scene file holds them.
using UnityEngine;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildSingleSetup()
		{
			var canvas = Make.Obj("Canvas");
			var panel = Make.Obj("SinglePanel", canvas);
			var s = panel.AddComponent<CreateSingleGame>();
			Make.Button("UserButton", panel, s.Login, "", 0, 120);
			Make.Toggle("EsliToggle", panel, v => s.SetEsliOnOff(), "", 0, 80);
			Make.Toggle("BlofToggle", panel, v => s.SetBlofluOnOff(), "", 0, 50);
			Make.Input("PuanTextField", panel, v => s.SetScoreLimit(), 0, 20);
			Make.Toggle("HelpToggle", panel, v => s.SetCardHelpOnOff(), "", 0, -10);
			Make.Button("Award", panel, s.showAward, "", 80, -10);
			Make.Text("MessageText", panel, "", 0, -40);
			Make.Button("GameButton", panel, s.GameStart, "", 0, -80);
			Make.Button("BackButton", canvas, s.exit, "<", -200, 200);
		}
	}
}
