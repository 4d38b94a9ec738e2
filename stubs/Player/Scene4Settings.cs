// Console player: scene 4, settings (stands in for its Unity scene): the Settings screen with its volume slider,
// sound toggles, the four card backs (one toggle group) and the help screen, each wired to Settings' methods.
using UnityEngine;
using UnityEngine.UI;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildSettings()
		{
			var help = Make.Hidden("HelpScreen");
			var hi = Make.Image("HelpImage", help).gameObject;
			Make.Text("Text1", hi, "", 0, 1);
			Make.Text("Text2", hi);

			var go = Make.Obj("Settings");
			go.AddComponent<Image>();
			var s = go.AddComponent<Settings>();
			s.helpScreen = help;
			Make.Button("OKButton", hi, s.HelpExit, "", 0, -2);

			Make.Text("Başlık", go, "", 0, 4);
			var ses = Make.Obj("Sesler", go, 0, 2);
			Make.Text("SliderText", ses, "", -2, 0);
			Make.Slider("VolumeSlider", ses, v => s.SetVolume(), 1, 0);
			Make.Toggle("SesToggle", ses, v => s.SetMute(), "", -2, -1);
			Make.Toggle("MusicToggle", ses, v => s.SetMusic(), "", 0, -1);
			Make.Toggle("OyunSesi", ses, v => s.SetSound(), "", 2, -1);

			var des = Make.Obj("Desteler", go, 0, -1);
			Make.Text("DestelerText", des, "", 0, 1);
			var backs = new Toggle[4];
			for (int i = 0; i < 4; i++)
			{
				backs[i] = Make.Toggle("Deste" + (i + 1), des, null, "", -3 + 2 * i, 0);
				Make.Image("Background", backs[i].gameObject, 0, 0, GameManager.Settings.Desteler[i]);
			}
			Make.Group(k => s.SetDeste(k + 1), backs);

			Make.Text("Version", go, "", 0, -4);
			Make.Button("HelpButton", go, s.HelpGame, "", -3, -3);
			Make.Button("BackButton", go, s.exit, "", 3, -3);
		}
	}
}
