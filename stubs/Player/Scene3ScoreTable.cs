// Console player: scene 3, score table (ScoreManager on the list's content, the ScoreEntry prefab, SagButton).
using UnityEngine;
using UnityEngine.UI;

namespace PishtiPlayer
{
	public static partial class Scenes
	{
		static GameObject scoreEntry;

		static partial void BuildScoreTable()
		{
			if (scoreEntry == null)
			{
				scoreEntry = Engine.Prefab("ScoreEntry");
				Make.Text("No", scoreEntry, "", -90);
				Make.Image("Bayrak", scoreEntry, -60);
				Make.Text("Name", scoreEntry, "", 0);
				Make.Text("Score", scoreEntry, "", 90);
			}
			var canvas = Make.Obj("Canvas");
			var back = Make.Obj("ScoreBackgroundPanel", canvas);
			Make.Text("Baslik", back, "", 0, 180);
			Make.Text("AltBaslik", back, "", 0, 150);
			Make.Text("MessageText", back, "", 0, 120);
			var content = Make.Obj("Content", Make.Obj("ScrollView", back));
			var s = content.AddComponent<ScoreManager>();
			s.scoreBackgroundPanel = back;
			s.ScoreEntry = scoreEntry;
			Make.Button("SagButton", canvas, s.OnSagButtonPressed, ">", 200, 180);
			Make.Button("BackButton", canvas, s.exit, "<", -200, 200);
			s.KumSaati = KumSaati(canvas);
		}
	}
}
