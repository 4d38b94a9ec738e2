using System;
using System.Collections;
using System.Linq;
using PishtiPlayer;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The single-game setup and the single game as the player builds scenes 1 and 5, and the
// rules the game rests on (deck, the computer's choice, pişti and bluff scoring, end of a deal, teams).
public class SingleGameTests : PlayerTest
{
	/// <summary>Main menu, then the setup screen.</summary>
	static void ToSetup()
	{
		Runner.Boot();
		Do("click SingleGameButton");
		Runner.Run(0.1f);
	}

	/// <summary>Sets partner and bluff on the setup screen and starts the game; returns the table once it is laid.</summary>
	static Masa StartGame(bool partner, bool bluff)
	{
		ToSetup();
		if (GameManager.Settings.esliMi != partner) Do("toggle EsliToggle");
		if (GameManager.Settings.blofluMu != bluff) Do("toggle BlofToggle");
		Do("click GameButton");
		Runner.Run(0.05f);
		return Get<Masa>();
	}

	/// <summary>A started table whose deal is held (nothing listens for the table cards landing), for the rules.</summary>
	static Masa Table(bool partner, bool bluff)
	{
		var masa = StartGame(partner, bluff);
		GameManager.Events.RemoveEvent(EVENT_TYPE.CARD_OK);
		return masa;
	}

	/// <summary>A new card n (suit n/13, rank n%13) with the points the deck gives it.</summary>
	static Card C(Masa masa, int n)
	{
		var c = UnityEngine.Object.Instantiate(masa.card).GetComponent<Card>();
		c.CardSayi = n;
		c.Puan = Points(n);
		c.CardSetup();
		return c;
	}

	/// <summary>Aces and jacks 1, the two of suit 0 2, the ten of suit 3 3, the rest 0.</summary>
	static int Points(int n) => n % 13 == 0 || n % 13 == 10 ? 1 : n == 1 ? 2 : n == 48 ? 3 : 0;

	static Stack Pile(params Card[] cards)
	{
		var s = new Stack();
		foreach (var c in cards) s.Push(c);
		return s;
	}

	[Fact]
	public void SetupKeepsPartnerBluffScoreLimitUnlocksCardHelpByAdAndStarts()
	{
		ToSetup();
		var s = GameManager.Settings;
		Assert.False(s.esliMi || s.blofluMu);
		Do("toggle EsliToggle", "toggle BlofToggle");
		Assert.Equal((true, 4, true), (s.esliMi, s.MaxPlayer, s.blofluMu));
		Assert.Equal(("E", "E"), (PlayerPrefs.GetString("Eslimi"), PlayerPrefs.GetString("Bloflumu")));

		Do("type PuanTextField 40");
		Assert.Equal(40, PlayerPrefs.GetInt("ScoreLimit"));
		Do("type PuanTextField 10");
		Assert.Equal(16, s.scoreLimit);
		Assert.Equal("10", Get<InputField>("PuanTextField").text);
		Do("type PuanTextField abc");
		Assert.Equal((16, 16), (s.scoreLimit, PlayerPrefs.GetInt("ScoreLimit")));

		// Card help stays locked until a rewarded ad is watched to its end (skipped: nothing; failed: a message).
		foreach (var r in new[] { ShowResult.Skipped, ShowResult.Failed })
		{
			Advertisement.NextResult = r;
			Do("click Award", "wait 0.1");
			Assert.Equal("toggle HelpToggle is locked", Runner.Exec("toggle HelpToggle"));
		}
		Assert.Equal(L("System1"), Txt("MessageText"));
		Advertisement.NextResult = ShowResult.Finished;
		Do("click Award", "wait 0.1", "toggle HelpToggle");
		Assert.Null(Get<Button>("Award"));
		Assert.True(s.cardHelpOdul);
		Assert.Equal(1, PlayerPrefs.GetInt("CardHelpOdulCount"));

		// No user logged in: the user button opens login; a logged-in user sees his name and gets the profile.
		Assert.Equal(L("CSPLoginButton"), Txt("UserButton/Text"));
		Do("click UserButton", "wait 0.05");
		Assert.Equal(6, Scene);
		s.UserId = "ayse";
		GameManager.Instance.Scene = 1;
		GameManager.Instance.changeScene();
		Do("wait 0.05");
		Assert.Equal("ayse", Txt("UserButton/Text"));
		Assert.True(s.esliMi && s.blofluMu);
		Do("click UserButton", "wait 0.05");
		Assert.Equal((7, 1), (Scene, GameManager.Instance.OldScene));

		// The help bought is spent by starting a game.
		GameManager.Instance.Scene = 1;
		GameManager.Instance.changeScene();
		Do("wait 0.05", "toggle HelpToggle", "click GameButton", "wait 0.05");
		Assert.Equal(5, Scene);
		Assert.NotNull(Get<SingleGameManager>());
		Assert.Equal(0, PlayerPrefs.GetInt("CardHelpOdulCount"));
	}

	[Fact]
	public void WholeGamePlayedByTapsEndsOnTheResultScreenWithTheSubmittedScore()
	{
		using var web = WebService.Start(0);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + web.Port);
		UnityEngine.Random.InitState(12);
		ToSetup();
		GameManager.Settings.deviceName = "Pixel#7";    // the name the score is sent under
		Do("toggle BlofToggle", "click Award", "wait 0.1", "toggle HelpToggle", "click GameButton", "wait 0.05");
		var masa = Get<Masa>();
		var game = Get<SingleGameManager>();
		var human = (HumanGamer)masa.gamers[0];
		var cpu = masa.gamers[1];
		Assert.Equal(2, masa.gamers.Length);
		Assert.Equal(L("CSPScoreLimit") + " : 16", Txt("ScoreLimit"));

		// Pause: Escape shows the pause screen, cancel returns to the game; the sound button mutes.
		Do("key Escape", "wait 0.05");
		Assert.True(game.pauseScreen.activeSelf && GameManager.Instance.Pause);
		Do("click CancelButton");
		Assert.False(game.pauseScreen.activeSelf || GameManager.Instance.Pause);
		Do("click SesButton");
		Assert.True(GameManager.Settings.Mute);
		Assert.Equal("GameItems_28", Get<Image>("SesButton").sprite.name);

		int plays = 0, bluffs = 0, guesses = 0, helped = 0, turn = 0, chances = 0;
		for (int step = 0; step < 6000 && !game.sonucScreen.activeSelf; step++)
		{
			var tiles = human.transform.Cast<Transform>().Where(t => t.CompareTag("Karo")).ToList();
			if (tiles.Count > 0)
			{
				// The computer bluffed: two tiles over the human; answer "Bluff!" and "No bluff" in turn.
				Assert.Equal(2, tiles.Count);
				var p = tiles[guesses % 2].position;
				if (tiles.All(t => t.position.y < 0.65f))
				{
					Assert.Equal(L("Guess" + (guesses % 2 + 1)), tiles[guesses % 2].Find("KaroCanvas").Find("GuessText").GetComponent<Text>().text);
					Do(FormattableString.Invariant($"tap {p.x} {p.y}"));
					guesses++;
				}
			}
			else if (human.siraBende && Card.TIKLA)
			{
				var hand = human.el.Where(c => c != null).ToList();
				if (hand.Any(c => c.Hamle == 2)) helped++;
				var card = hand[turn++ % hand.Count];
				var p = card.transform.position;
				bool hold = masa.masaDeck.Count == 1 && chances++ % 2 == 0;
				int before = human.atilanCardSayisi;
				Do(FormattableString.Invariant($"{(hold ? "hold" : "tap")} {p.x} {p.y}"));
				if (human.atilanCardSayisi == before + 1)
				{
					plays++;
					if (masa.BluffMode) bluffs++;
				}
			}
			Runner.Run(0.1f);
		}
		Assert.True(game.sonucScreen.activeSelf);
		Assert.True(masa.KupaPuan >= 16 || masa.MacaPuan >= 16);
		Assert.True(plays >= 24 && bluffs > 0 && guesses > 0 && helped > 0, $"{plays} {bluffs} {guesses} {helped}");
		Assert.Equal(masa.KupaPuan.ToString(), Txt("KupaScore"));
		bool won = masa.KupaPuan >= masa.MacaPuan;
		Assert.Equal(L(won ? "MasaMessage2" : "MasaMessage6"), Txt("SonucImage/Baslik"));

		// The score goes to the web service; its total and the ratings come back.
		Until(() => Txt("YillikText") != "");
		int pisti = Math.Abs(human.pistiSayisi - cpu.pistiSayisi), jacks = Math.Abs(human.doublePistiSayisi - cpu.doublePistiSayisi);
		Assert.Equal((10 * (won ? 1 : -1) + pisti + 2 * jacks).ToString(), Txt("ToplamPuan"));
		Assert.Equal(L("Rating1") + " : 1", Txt("YillikText"));
		Assert.Equal(0, PlayerPrefs.GetInt("offlineSonuc"));
		Assert.Equal(won, Get<Button>("RateButton") != null);
		if (won)
		{
			Do("click RateButton");
			Assert.Equal(1, PlayerPrefs.GetInt("rated"));
		}
		Do("click SonucImage/OKButton", "wait 0.05");
		Assert.Equal(1, Scene);
	}

	[Fact]
	public void DeckOlusturAndDeckAlMakeTheFiftyTwoCardsWithTheirPoints()
	{
		var masa = Table(false, false);
		Assert.Equal(Enumerable.Range(0, 52), masa.deck.Select(b => (int)b).OrderBy(n => n));
		var cards = Runner.Active().Select(o => o.go.GetComponent<Card>()).Where(c => c != null).ToList();
		Assert.Equal(52, cards.Count);
		Assert.All(cards, c => Assert.Equal(Points(c.CardSayi), c.Puan));
		Assert.Equal(13, cards.Sum(c => c.Puan));
		Assert.Equal(4, masa.masaDeck.Count);
		Assert.Equal(48, masa.cardDeck.Count);

		// DeckAl (the online deal, for a new deal) rebuilds the deck in the order given, the last entry on top.
		GameManager.Instance.Scene = 10;
		masa.masaDeck.Clear();
		masa.cardDeck.Clear();
		masa.Hamle = 0; // the round is over: a deck that comes earlier waits for that
		var order = Enumerable.Range(0, 52).Select(n => (byte)((n * 7) % 52)).ToArray();
		masa.DeckAl(order);
		var table = masa.masaDeck.Cast<Card>().Reverse().Select(c => c.CardSayi);
		Assert.Equal(new[] { order[51], order[50], order[49], order[48] }.Select(b => (int)b), table);
		var rest = masa.cardDeck.Cast<GameObject>().Take(48).Select(g => g.GetComponent<Card>()).ToList();
		Assert.Equal(order.Take(48).Reverse().Select(b => (int)b), rest.Select(c => c.CardSayi));
		Assert.All(rest, c => Assert.Equal(Points(c.CardSayi), c.Puan));
	}

	[Fact]
	public void ComputerMatchesBluffsTakesWithAJackOrThrowsTheMostSeenRank()
	{
		var masa = Table(false, false);
		var cpu = (ComputerGamer)masa.gamers[1];
		void Reset(Card table, params int[] hand)
		{
			masa.masaDeck = table == null ? new Stack() : Pile(table);
			masa.BluffMode = false;
			cpu.BlofYaptimi = false;
			cpu.alamamaCount = -1;
			cpu.CardIzle = new int[13];
			cpu.el = hand.Select(n => C(masa, n)).ToArray();
		}

		// The same rank takes, the one worth more first (the two of suit 0 is worth 2).
		Reset(C(masa, 14), 27, 10, 1, 5);
		Assert.Equal(2, cpu.computerPlay());
		Assert.True(cpu.kartlariTopla);
		// No match: the jack takes, and the table card is remembered as missed.
		Reset(C(masa, 5), 27, 10, 3, 4);
		Assert.Equal(1, cpu.computerPlay());
		Assert.True(cpu.kartlariTopla);
		Assert.Equal(5, cpu.alamadigiCards[0]);
		// No match and no jack: the non-jack rank seen most, on a tie the one worth less (3 before the ace).
		Reset(C(masa, 5), 0, 3, 7, 8);
		cpu.CardIzle[0] = cpu.CardIzle[3] = 2;
		Assert.Equal(1, cpu.computerPlay());
		Assert.False(cpu.kartlariTopla);
		// An empty table: the rank the next player could not take.
		Reset(null, 2, 3, 4, 20);
		masa.gamers[0].AlamadigiCard = 33;
		Assert.Equal(3, cpu.computerPlay());

		// With bluff on and one table card: a match is always played face down as a pişti...
		GameManager.Settings.blofluMu = true;
		Reset(C(masa, 14), 27, 3, 4, 5);
		Assert.Equal(0, cpu.computerPlay());
		Assert.True(masa.BluffMode && cpu.BlofYaptimi && cpu.kartlariTopla);
		// ...no match bluffs now and then with the most-seen card, never while the rank is all but gone.
		int bluffed = 0;
		for (int seed = 0; seed < 30; seed++)
		{
			Reset(C(masa, 5), 3, 10, 4, 7);
			cpu.CardIzle[4] = 2;
			UnityEngine.Random.InitState(seed);
			int k = cpu.computerPlay();
			if (masa.BluffMode) bluffed++;
			Assert.Equal(masa.BluffMode ? 2 : 1, k);
			Assert.Equal(masa.BluffMode, cpu.BlofYaptimi);
		}
		Assert.InRange(bluffed, 1, 29);
		Reset(C(masa, 5), 3, 10, 4, 7);
		cpu.CardIzle[5] = 3;
		Assert.Equal(1, cpu.computerPlay());
		Assert.False(masa.BluffMode);
	}

	[Fact]
	public void PishtiScoresTenAJackTwentyDoubledWhenCalledABluffAndACaughtBluffCostsTen()
	{
		var masa = Table(false, true);
		var human = masa.gamers[0];
		var cpu = (ComputerGamer)masa.gamers[1];

		// A pişti of two fives: 10 for the human's side.
		masa.masaDeck = Pile(C(masa, 5), C(masa, 18));
		human.pistiYaptim = true;
		human.CardTopla();
		Assert.Equal(10, masa.KupaPuan);
		Assert.Equal(1, human.pistiSayisi);
		// Three cards on the table are a capture, not a pişti.
		masa.masaDeck = Pile(C(masa, 6), C(masa, 7), C(masa, 20));
		human.pistiYaptim = true;
		human.CardTopla();
		Assert.Equal(10, masa.KupaPuan);

		// A jack pişti played face down and called a bluff: 20 doubled, plus the two jacks.
		masa.masaDeck = Pile(C(masa, 10), C(masa, 23));
		cpu.pistiYaptim = true;
		cpu.BlofYaptimi = true;
		human.setGuess(0);
		cpu.guessedGamer = human;
		cpu.CardTopla();
		Assert.Equal(42, masa.MacaPuan);
		Assert.Equal(1, cpu.doublePistiSayisi);
		Assert.False(cpu.BlofYaptimi || masa.BluffMode);
		// A bluff believed ("No bluff") scores as a pişti.
		masa.masaDeck = Pile(C(masa, 8), C(masa, 3));
		cpu.pistiYaptim = false;
		cpu.BlofYaptimi = true;
		human.setGuess(1);
		cpu.CardTopla();
		Assert.Equal(52, masa.MacaPuan);

		// A bluff caught: the card is turned up, 10 taken off (below zero too) and the turn goes on.
		masa.MacaPuan = 0;
		var bluffCard = C(masa, 9);
		masa.masaDeck = Pile(C(masa, 4), bluffCard);
		masa.blofCard = bluffCard;
		masa.BluffMode = cpu.BlofYaptimi = true;
		cpu.kartlariTopla = false;
		human.setGuess(0);
		cpu.OnEvent(EVENT_TYPE.GUESSED, human);
		Assert.Equal(-10, masa.MacaPuan);
		Assert.Equal("-10", Txt("MacaScore"));
		Assert.Equal("Cards1_9", bluffCard.GetComponent<SpriteRenderer>().sprite.name);
		Assert.False(masa.BluffMode || cpu.BlofYaptimi);
		Assert.Equal(2, masa.masaDeck.Count);
	}

	[Fact]
	public void DealEndsWithTheLastTakerAndThreeForMostCardsButNoneOnATie()
	{
		var masa = Table(false, false);
		var zero = C(masa, 2);
		void Deal(int kupaCards, int macaCards)
		{
			masa.cardDeck.Clear();
			for (int i = 0; i < kupaCards; i++) masa.PuanTopla(zero, 0);
			for (int i = 0; i < macaCards; i++) masa.PuanTopla(zero, 1);
		}

		// 26 cards each: no bonus; the deal is over, a new one is laid.
		masa.masaDeck = new Stack();
		Deal(26, 26);
		masa.CardSayi = 8;
		Assert.Equal(0, masa.KupaPuan + masa.MacaPuan);
		Assert.Equal(2, masa.elSayisi);
		Assert.Equal(48, masa.cardDeck.Count);
		Assert.Equal(4, masa.masaDeck.Count);

		// 24 to 23 with three cards left on the table, the computer took last: it takes them and its 26 get the 3.
		GameManager.Events.RemoveEvent(EVENT_TYPE.CARD_OK);
		GameManager.Events.AddListener(EVENT_TYPE.GAMER_CARD_ATTIM, masa);
		masa.masaDeck = Pile(C(masa, 13), C(masa, 4), C(masa, 5));
		Deal(24, 23);
		masa.CardSayi = 8;
		Until(() => masa.elSayisi == 3, 5);
		Assert.Equal(1 + 3, masa.MacaPuan);
		Assert.Equal(0, masa.KupaPuan);
		Assert.Equal("4", Txt("MacaScore"));
		Assert.Equal(3, masa.elSayisi);
		Assert.False(Get<SingleGameManager>().sonucScreen.activeSelf);
	}

	[Fact]
	public void FourPlayersSitAsTwoTeamsOfPartners()
	{
		var masa = Table(true, false);
		Assert.Equal(4, masa.oyuncuSayisi);
		Assert.IsType<HumanGamer>(masa.gamers[0]);
		Assert.All(masa.gamers.Skip(1), g => Assert.IsType<ComputerGamer>(g));
		Assert.Equal(new[] { -1.7f, 1.97f, 0f, -1.97f }, masa.gamers.Select(g => (float)Math.Round(g.transform.position.x, 2)));

		var ace = C(masa, 0);
		for (int g = 0; g < 4; g++) masa.PuanTopla(ace, g);
		Assert.Equal(2, masa.KupaPuan);
		Assert.Equal(2, masa.MacaPuan);
		Assert.Equal(3, masa.sonAlan);
		masa.PuanSil(2);
		Assert.Equal(-8, masa.KupaPuan);
		masa.PuanSil(1);
		Assert.Equal(-8, masa.MacaPuan);
		Assert.Equal("-8", Txt("KupaScore"));
		// The score of the last taker's side moves beside him.
		Assert.Equal(-1.53f, Get<Text>("MacaScore").transform.position.x, 2);
		// The pause screen's OK leaves for the menu.
		Do("key Escape", "wait 0.05", "click PauseImage/OKButton", "wait 0.1");
		Assert.Equal(0, Scene);
	}
}
