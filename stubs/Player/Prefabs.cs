// Console player: the prefabs a Unity project keeps as assets (the table Masa with its deckPlace, the card, the two
// gamer kinds, the guess tile). Built once per boot as inactive assets (Engine.Prefab), shared by scenes 0, 5 and 10.
using UnityEngine;
using UnityEngine.UI;

namespace PishtiPlayer
{
	public static class Prefabs
	{
		static GameObject masa, card, computerGamer, humanGamer, karo;

		/// <summary>Forgets the built prefabs (Runner.Boot calls it after Engine.Reset).</summary>
		public static void Clear() { masa = card = computerGamer = humanGamer = karo = null; }

		/// <summary>The table: Masa (SpriteRenderer, Masa) with child deckPlace and the card and gamer prefabs wired.</summary>
		public static GameObject Masa
		{
			get
			{
				if (masa != null) return masa;
				masa = Engine.Prefab("Masa");
				masa.AddComponent<SpriteRenderer>();
				var m = masa.AddComponent<Masa>();
				m.deckPlace = Make.Obj("deckPlace", masa);
				m.card = Card;
				m.computerGamer = ComputerGamer;
				m.humanGamer = HumanGamer;
				return masa;
			}
		}

		/// <summary>A card: SpriteRenderer, AudioSource, Card, tag Card (Masa adds the collider to the human's hand).</summary>
		public static GameObject Card
		{
			get
			{
				if (card != null) return card;
				card = Engine.Prefab("card");
				card.tag = "Card";
				card.AddComponent<SpriteRenderer>();
				card.AddComponent<AudioSource>();
				card.AddComponent<Card>();
				return card;
			}
		}

		public static GameObject ComputerGamer
		{
			get
			{
				if (computerGamer != null) return computerGamer;
				computerGamer = Gamer("computerGamer");
				computerGamer.AddComponent<ComputerGamer>();
				return computerGamer;
			}
		}

		/// <summary>The human seat: tag Player, NameCanvas with Slider (turn timer), Talk1 and Talk2 bubbles; its guess tile prefab wired.</summary>
		public static GameObject HumanGamer
		{
			get
			{
				if (humanGamer != null) return humanGamer;
				humanGamer = Gamer("humanGamer");
				humanGamer.tag = "Player";
				var nc = humanGamer.transform.Find("NameCanvas").gameObject;
				Make.Slider("Slider", nc, null, 0, -0.6f).maxValue = 10; // the turn timer counts to 10
				Make.Text("Text", Make.Obj("Talk1", nc, 0, 1));
				Make.Text("Text", Make.Obj("Talk2", nc, 0, 1.5f));
				var h = humanGamer.AddComponent<HumanGamer>();
				h.karo = Karo;
				return humanGamer;
			}
		}

		/// <summary>The guess tile: SpriteRenderer, BoxCollider2D, Guess, tag Karo, KaroCanvas/GuessText.</summary>
		public static GameObject Karo
		{
			get
			{
				if (karo != null) return karo;
				karo = Engine.Prefab("karo");
				karo.tag = "Karo";
				karo.AddComponent<SpriteRenderer>();
				karo.AddComponent<BoxCollider2D>();
				karo.AddComponent<Guess>();
				Make.Text("GuessText", Make.Obj("KaroCanvas", karo));
				return karo;
			}
		}

		/// <summary>What both gamer kinds share: SpriteRenderer, AudioSource, NameCanvas (Blof bubble with Text, Name), Bayrak.</summary>
		static GameObject Gamer(string name)
		{
			var g = Engine.Prefab(name);
			g.AddComponent<SpriteRenderer>();
			g.AddComponent<AudioSource>();
			var nc = Make.Obj("NameCanvas", g);
			var blof = Make.Image("Blof", nc, 0, 0.8f);
			Make.Text("Text", blof.gameObject);
			Make.Text("Name", nc, "", 0, -0.5f);
			Make.Obj("Bayrak", g, 0.5f, 0.5f).AddComponent<SpriteRenderer>();
			return g;
		}
	}
}
