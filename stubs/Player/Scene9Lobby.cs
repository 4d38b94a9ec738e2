// Console player: scene 9, the lobby (Lobby): the room list it fills, its heading, the hourglass, refresh and back
// buttons, and the room entry prefab (ConnectToRoom, whose `room` is the entry itself; its Masa button joins).
using UnityEngine;
using UnityEngine.UI;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static partial void BuildLobby()
		{
			var canvas = Make.Obj("Canvas");
			var list = Make.Obj("RoomList", canvas);
			var s = list.AddComponent<Lobby>();
			s.room = RoomEntry();
			s.LobbyImage = Make.Obj("LobbyImage", canvas, 0, 4);
			Make.Text("Baslik", s.LobbyImage);
			s.KumSaati = Make.Hidden("KumSaati", canvas);
			s.KumSaati.AddComponent<Text>().text = "(waiting)";
			Make.Button("RefreshButton", canvas, s.refresh, "", 2.5f, 4.5f);
			Make.Button("BackButton", canvas, s.exit, "<", -2.5f, 4.5f);
		}

		/// <summary>One room of the list: Masa with the hidden room name, title, score, closed mark and four seats.</summary>
		static GameObject RoomEntry()
		{
			var room = Engine.Prefab("Room");
			var c = room.AddComponent<ConnectToRoom>();
			c.room = room;
			var masa = Make.Obj("Masa", room);
			masa.AddComponent<Image>();
			masa.AddComponent<Button>().onClick.AddListener(c.OnEnter);
			Make.Text("RoomName", masa);
			Make.Text("BaslikText", masa, "", 0, 0.5f);
			Make.Text("ScoreText", masa, "", 0, -0.5f);
			Make.Text("Stop", masa, "(closed)", 1, 0);
			for (int i = 1; i <= 4; i++) Make.Image("Koltuk" + i, masa, i - 2.5f, -1);
			return room;
		}
	}
}
