// Console player: scene 7, profile (UserUpdate): the user's texts, avatar, avatar buttons calling SetAvatar, and buttons.
using System;
using UnityEngine;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		/// <summary>Buttons AvatarButton0..12, one per avatar Gamer.SpriteSec knows, each calling set(index).</summary>
		static void AvatarButtons(GameObject parent, Action<int> set)
		{
			var row = Make.Obj("Avatars", parent, 0, -150);
			for (int i = 0; i <= 12; i++)
			{
				int k = i;
				Make.Button("AvatarButton" + k, row, () => set(k), "", 30 * k - 180, 0).GetComponent<UnityEngine.UI.Image>().sprite = Gamer.SpriteSec(k);
			}
		}

		static partial void BuildProfile()
		{
			var canvas = Make.Obj("Canvas");
			var panel = Make.Obj("ProfilePanel", canvas);
			var s = panel.AddComponent<UserUpdate>();
			Make.Text("UserIdText", panel, "", 0, 120);
			Make.Image("AvatarImage", panel, -100, 120);
			Make.Text("OfflineText", panel, "", 0, 90);
			Make.Text("OnlineText", panel, "", 0, 60);
			Make.Text("GunlukText", panel, "", 0, 30);
			Make.Text("AylikText", panel, "", 0, 0);
			Make.Text("YillikText", panel, "", 0, -30);
			Make.Text("OnlineSiralamaText", panel, "", 0, -60);
			Make.Text("MessageText", panel, "", 0, -90);
			Make.Button("SifreButton", panel, s.OnPasswordChangeButtonPressed, "", -60, -120);
			Make.Button("UserButton", panel, s.OnLoginButtonPressed, "", 60, -120);
			AvatarButtons(panel, s.SetAvatar);
			Make.Button("BackButton", canvas, s.exit, "<", -200, 200);
			s.KumSaati = KumSaati(canvas);
		}
	}
}
