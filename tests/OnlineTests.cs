using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using PishtiPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The online menu, room creation, the lobby, the online game and the main menu's online counts, with the room
// server and the web service started here on loopback ports.
// The local player is driven through the console player's commands; the other players are Peers: plain clients
// of the room server that send and receive what the other players' games would (the same RPCs, same arguments).
public class OnlineTests : PlayerTest
{
	readonly string data = Path.GetTempFileName();
	readonly WebService web;
	readonly PhotonRoomServer photon;
	readonly List<Peer> peers = new List<Peer>();

	public OnlineTests()
	{
		File.WriteAllText(prefs, "s\tUserId\tali\ni\tAvatar\t3\n");
		File.Delete(data);
		Environment.SetEnvironmentVariable("PISHTI_SERVER_DATA", data);
		web = WebService.Start(0);
		photon = PhotonRoomServer.Start(0);
		Environment.SetEnvironmentVariable("PISHTI_SERVER_DATA", null);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + web.Port);
		Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + photon.Port);
		Runner.Boot();
	}

	public override void Dispose()
	{
		base.Dispose();
		foreach (var p in peers) p.Dispose();
		photon.Dispose();
		web.Dispose();
		File.Delete(data);
	}

	static string At(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.x, p.y);

	static void Open(string button, int scene)
	{
		Do("click " + button);
		Until(() => Scene == scene && Engine.Roots.Any());
		Runner.Run(0.1f);
	}

	Peer NewPeer(string name, int avatar)
	{
		var p = new Peer(photon.Port, name, avatar);
		peers.Add(p);
		Until(() => p.Has("welcome"));
		return p;
	}

	/// <summary>The local player creates a room from scene 8 (after the given toggles) and waits in scene 10.</summary>
	static MultiGameManager CreateRoom(params string[] toggles)
	{
		Open("MultiGameButton", 2);
		Open("CreateButton", 8);
		Do(toggles.Select(t => "toggle " + t).Append("click GameButton").ToArray());
		Until(() => Scene == 10 && PhotonNetwork.room != null && Get<MultiGameManager>() != null);
		Runner.Run(0.1f);
		return Get<MultiGameManager>();
	}

	/// <summary>The lobby's entry for the room named name, counted from 1 (0: not listed).</summary>
	static int RoomIndex(string name) =>
		Runner.Active().Where(o => o.path.EndsWith("Masa/RoomName")).Select(o => o.go.GetComponent<Text>().text).ToList().IndexOf(name) + 1;

	/// <summary>The local player joins the room named name from the lobby (scene 9).</summary>
	static void JoinFromLobby(string name)
	{
		if (Scene == 0) Open("MultiGameButton", 2);
		Open("JoinButton", 9);
		Until(() => RoomIndex(name) > 0);
		Do("click Masa " + RoomIndex(name));
		Until(() => Scene == 10 && Get<MultiGameManager>() != null && PhotonNetwork.room != null);
		Runner.Run(0.1f);
	}

	[Fact]
	public void MainMenuShowsTheOnlineCounts()
	{
		var p = NewPeer("veli", 5);
		Until(() => Txt("OnlinePlayers/OnlineCount") == "2");
		p.Create(2, 16, true);
		Until(() => Txt("ActiveOnlines/ActiveOnlineCount") == "1");
	}

	[Fact]
	public void OnlineMenuButtonsWork()
	{
		Open("MultiGameButton", 2);
		Assert.False(PhotonNetwork.connected);
		Assert.Equal("ali", Txt("UserButton/Text"));
		Do("click HelpButton");
		Assert.Equal(L("HelpGame1"), Txt("HelpImage/Text1"));
		Do("click HelpImage/OKButton");
		Assert.Null(Get<Text>("HelpImage/Text1"));
		Assert.Equal("toggle HelpToggle is locked", Runner.Exec("toggle HelpToggle"));
		Do("click Award", "wait 0.1", "toggle HelpToggle");
		Assert.True(GameManager.Settings.cardHelpOdul);
		Open("CreateButton", 8);
		Do("key Escape");
		Until(() => Scene == 2);
		Runner.Run(0.1f);
		Open("JoinButton", 9);
		Open("BackButton", 2);
		Open("UserButton", 7); // a logged-in user opens the profile
		Assert.Equal(2, GameManager.Instance.OldScene);
	}

	[Fact]
	public void CreateRoomKeepsTheOptionsAndEntersTheRoom()
	{
		Open("MultiGameButton", 2);
		Open("CreateButton", 8);
		Do("type PuanTextField 10");
		Assert.Equal(16, GameManager.Settings.scoreLimit);
		Do("type PuanTextField 24", "type PuanTextField abc");
		Assert.Equal(24, GameManager.Settings.scoreLimit);
		Do("toggle EsliToggle", "toggle BlofToggle", "toggle TalkToggle");
		Assert.True(GameManager.Settings.esliMi && GameManager.Settings.blofluMu && GameManager.Settings.talk);
		Assert.Equal(4, GameManager.Settings.MaxPlayer);
		Assert.Equal("E", PlayerPrefs.GetString("Eslimi"));
		Assert.Equal(24, PlayerPrefs.GetInt("ScoreLimit"));
		Assert.False(PhotonNetwork.connected); // the screen connects only on GameButton
		Do("click GameButton");
		Until(() => Scene == 10 && Get<MultiGameManager>() != null);
		var r = PhotonNetwork.room;
		Assert.Equal(4, r.maxPlayers);
		Assert.Equal(L("LobbyMessage4") + ":ali", r.customProperties["roomName"]);
		Assert.Equal(24, r.customProperties["scoreLimit"]);
		Assert.Equal("E", r.customProperties["blof"]);
		Assert.Equal("E", r.customProperties["chat"]);
		Assert.True(PhotonNetwork.isMasterClient);
	}

	[Fact]
	public void LobbyListsTheRoomsAndJoinsAnOpenOne()
	{
		var host = NewPeer("veli", 5);
		host.Create(2, 20, true);
		var shut = NewPeer("can", 7);
		shut.Create(4, 30, false);
		Until(() => host.Has("joined") && shut.Has("joined"));
		Open("MultiGameButton", 2);
		Open("JoinButton", 9);
		Until(() => Runner.Active().Count(o => o.path.EndsWith("Room(Clone)")) == 2);
		var rooms = Runner.Active().Where(o => o.path.EndsWith("Room(Clone)")).Select(o => o.go.transform.Find("Masa")).ToList();
		string T(Transform m, string n) => m.Find(n).GetComponent<Text>().text;
		var open = rooms.Single(m => T(m, "RoomName") == host.Room);
		var closed = rooms.Single(m => T(m, "RoomName") == shut.Room);
		Assert.Equal("Room:veli", T(open, "BaslikText"));
		Assert.Equal("Score : 20", T(open, "ScoreText"));
		Assert.Equal("Score : 30", T(closed, "ScoreText"));
		Assert.False(open.Find("Stop").gameObject.activeSelf);
		Assert.True(closed.Find("Stop").gameObject.activeSelf);
		Assert.False(open.Find("Koltuk2").GetComponent<Image>().enabled); // two seats only
		Assert.True(closed.Find("Koltuk2").GetComponent<Image>().enabled);
		Assert.NotNull(open.Find("Koltuk1").GetComponent<Image>().sprite);
		Assert.Null(open.Find("Koltuk3").GetComponent<Image>().sprite);
		Do("click RefreshButton");
		Runner.Run(0.1f);
		Assert.NotNull(Get<Text>("KumSaati"));
		Until(() => Runner.Active().Count(o => o.path.EndsWith("Room(Clone)")) == 2 && Get<Text>("KumSaati") == null);
		Do("click Masa " + RoomIndex(shut.Room)); // closed: the join fails, the lobby stays
		Runner.Run(1);
		Assert.Equal(9, Scene);
		Do("click Masa " + RoomIndex(host.Room));
		Until(() => Scene == 10 && Get<MultiGameManager>() != null);
		Until(() => host.Has("enter"));
		Assert.Equal(host.Room, PhotonNetwork.room.name);
	}

	[Fact]
	public void TwoPlayersPlayAWholeGameInStep()
	{
		UnityEngine.Random.InitState(5); // one deck every run
		var mgr = CreateRoom("BlofToggle", "TalkToggle");
		var masa = Get<Masa>();
		var p = NewPeer("veli", 5);
		p.Join(PhotonNetwork.room.name);
		Until(() => p.Rpcs("GamerSetup").Count >= 2); // the master sends the setup again until every player is ready
		Assert.True(mgr.KumSaati.activeSelf && PhotonNetwork.room.open);
		Assert.Empty(p.Rpcs("DeckCreate"));
		var me = (HumanGamer)masa.gamers[0];
		var him = (HumanGamer)masa.gamers[1];
		Assert.Equal(new object[] { (byte)1, (byte)p.Actor, (byte)masa.Sira, (byte)2 }, p.Rpcs("GamerSetup")[0]);
		Assert.Equal("veli", him.transform.Find("NameCanvas").Find("Name").GetComponent<Text>().text);
		Assert.Equal(new Vector3(0, 3.4f, 0), him.transform.position); // facing the local player
		p.Rpc("Hazirim", "master", (byte)1);
		Until(() => p.Rpcs("DeckCreate").Count == 1);
		Assert.False(mgr.KumSaati.activeSelf);
		Assert.Equal(masa.deck, (byte[])p.Rpcs("DeckCreate")[0][0]);
		Assert.Equal(52, masa.deck.Distinct().Count());
		Assert.False(PhotonNetwork.room.open);
		var late = NewPeer("can", 7); // a latecomer does not get in
		late.Join(PhotonNetwork.room.name);
		Until(() => late.Has("joinfail"));

		int guessed = 0, localGuess = 0, timedOut = 0, chat = 0, myBluffs = 0, guessAt = -1, karoAt = -1;
		int hisBluffs = 0;
		bool quit = false;
		var done = new HashSet<string>();
		for (int f = 0; !mgr.sonucScreen.activeSelf; f++)
		{
			Assert.True(f < 300000, "the game did not end");
			Runner.Frame();
			if (masa.Hamle != 3) continue;
			string key = masa.elSayisi + "/" + masa.cardDeck.Count + "/" + masa.CardSayi;
			var table = masa.masaDeck.Count > 0 ? (Card)masa.masaDeck.Peek() : null;
			if (masa.BluffMode)
			{
				if (me.BlofYaptimi && him.siraBende && !quit && done.Add("g" + key)) guessAt = f + 90;
				if (f == guessAt) // he guesses my bluff, a second and a half later
				{
					int before = masa.KupaPuan;
					p.Rpc("BlofGuessed", "others", (byte)p.Actor, (byte)1, (byte)1, (byte)0);
					Until(() => masa.KupaPuan == before - 10, 10); // caught: it costs 10
					guessed++;
				}
				var karo = me.transform.Cast<Transform>().FirstOrDefault(t => t.CompareTag("Karo"));
				if (karo != null && done.Add("k" + key)) karoAt = f + 30;
				if (f == karoAt) // I guess his: first the time runs out ("no bluff" is sent), then a tile is tapped
				{
					int sent = p.Rpcs("BlofGuessed").Count;
					if (localGuess > 0) Do("tap " + At(karo.position));
					Until(() => quit ? karo == null : p.Rpcs("BlofGuessed").Count > sent);
					if (localGuess == 0) Assert.Equal(new object[] { (byte)PhotonNetwork.player.ID, (byte)0, (byte)0, (byte)0 }, p.Rpcs("BlofGuessed").Last());
					localGuess++;
				}
				continue;
			}
			if (masa.Sira == 1 && me.slider.activeSelf && done.Add("m" + key))
			{
				var card = me.el.First(c => c != null);
				int sent = p.Rpcs("CardTiklandi").Count;
				if (timedOut == 0) // the time runs out: a card is played for me
				{
					Until(() => p.Rpcs("CardTiklandi").Count > sent);
					Assert.DoesNotContain(card, me.el);
					Assert.Equal((byte)card.CardSayi, p.Rpcs("CardTiklandi").Last()[2]);
					timedOut++;
					continue;
				}
				// A real bluff: neither the table card's rank nor a jack (a jack takes the table anyway).
				var other = me.el.FirstOrDefault(c => c != null && table != null && c.CardSayi % 13 != table.CardSayi % 13 && c.CardSayi % 13 != 10);
				bool bluff = myBluffs < (quit ? 2 : 1) && masa.masaDeck.Count == 1 && other != null;
				if (bluff) card = other;
				Do((bluff ? "hold " : "tap ") + At(card.transform.position));
				if (bluff) myBluffs++;
				if (!quit) Until(() => p.Rpcs("CardTiklandi").Count > sent);
			}
			else if (masa.Sira == 0 && !quit && him.siraBende && done.Add("h" + key))
			{
				if (chat == 0)
				{
					Do("tap 0 3.4");
					Assert.True(mgr.talkScreen.activeSelf);
					Do("type TalkInputField selam veli");
					Do("click SendButton");
					Until(() => p.Rpcs("TalkToGamers").Count == 1);
					Assert.Equal(new object[] { "selam veli", (byte)PhotonNetwork.player.ID, (byte)p.Actor }, p.Rpcs("TalkToGamers")[0]);
					p.Rpc("TalkToGamers", "others", "merhaba", (byte)p.Actor, (byte)0);
					Until(() => him.talk1.activeSelf);
					Assert.Equal("merhaba", him.talkText1.text);
					chat++;
				}
				// He takes the table when he can (same rank or a jack), else plays his first card.
				var card = him.el.Where(c => c != null).OrderBy(c => table != null && (c.CardSayi % 13 == table.CardSayi % 13 || c.CardSayi % 13 == 10) ? 0 : 1).First();
				bool bluff = hisBluffs < 2 && masa.masaDeck.Count == 1;
				p.Rpc("CardTiklandi", "others", (byte)p.Actor, (byte)1, (byte)card.CardSayi, (byte)(bluff ? 1 : 0));
				if (bluff) hisBluffs++;
				Until(() => !him.el.Contains(card));
				if (masa.elSayisi > 2 || (myBluffs > 0 && hisBluffs == 2 && guessed > 0 && localGuess == 2)) // he quits: the computer plays his seat
				{
					p.Rpc("GamerLeft", "others", (byte)1, (byte)p.Actor);
					p.Send(new JsonObject { ["op"] = "leave" });
					Until(() => him.isDisconnected);
					Assert.Equal(Gamer.SpriteSec(21), him.GetComponent<SpriteRenderer>().sprite);
					quit = true;
				}
			}
		}
		Assert.True(myBluffs > 0 && hisBluffs == 2 && quit && guessed == 1 && localGuess >= 2, $"{myBluffs} {hisBluffs} {quit} {guessed} {localGuess}");
		Assert.True(masa.KupaPuan >= 16 || masa.MacaPuan >= 16);
		Assert.Equal(masa.KupaPuan.ToString(), Txt("Kupa/KupaScore"));
		Until(() => Txt("SonucImage/ToplamPuan") is string t && t != "" && Txt("SonucImage/OnlineText") != null);
		int points = (masa.KupaPuan >= masa.MacaPuan ? 10 : -10) + Math.Abs(me.pistiSayisi - him.pistiSayisi) + 2 * Math.Abs(me.doublePistiSayisi - him.doublePistiSayisi);
		Assert.Equal(points.ToString(), Txt("SonucImage/ToplamPuan"));
		Assert.Contains("selam_veli", File.ReadAllText(data)); // the web service logged the chat
		Do("click SonucImage/OKButton");
		Until(() => Scene == 2);
		Assert.False(PhotonNetwork.connected);
	}

	[Fact]
	public void SeatsAreNumberedFromTheLocalPlayerAndReadyIsSentWhenAllAreSeated()
	{
		// Peers play the master (ali, gamer 0), veli (1) and deniz (3) of a partner room; the local player (can) is gamer 2.
		GameManager.Settings.UserId = "can";
		GameManager.Settings.Avatar = 7;
		var m = NewPeer("ali", 3);
		m.Create(4, 16, true);
		Until(() => m.Has("joined"));
		var v = NewPeer("veli", 5);
		v.Join(m.Room);
		Until(() => m.Peers("enter") == 1);
		var seats = new List<(byte no, int id, string name)> { (0, m.Actor, "ali") };
		void Seat(byte no, int id, string name) // what the master's game sends when a player enters
		{
			m.Rpc("GamerSetup", "others", no, (byte)id, (byte)1, (byte)4);
			seats.Add((no, id, name));
			foreach (var s in seats) m.Rpc("AllGamersSetup", "all", s.no, (byte)s.id, (byte)3, s.name, (byte)2);
		}
		Seat(1, v.Actor, "veli"); // buffered: the local player gets these before its own GamerSetup
		JoinFromLobby(m.Room);
		Assert.False(PhotonNetwork.isMasterClient);
		Until(() => m.Peers("enter") == 2);
		Seat(2, PhotonNetwork.player.ID, "can");
		var masa = Get<Masa>();
		Until(() => masa.gamers[2] != null && masa.gamers[3] != null);
		Runner.Run(1);
		Assert.Null(masa.gamers[1]);
		Assert.Empty(m.Rpcs("Hazirim")); // not before every seat is taken
		var d = NewPeer("deniz", 9);
		d.Join(m.Room);
		Until(() => m.Peers("enter") == 3);
		Seat(3, d.Actor, "deniz");
		Until(() => m.Rpcs("Hazirim").Count == 1);
		Assert.Equal((byte)2, m.Rpcs("Hazirim")[0][0]); // to the master only
		Assert.Empty(v.Rpcs("Hazirim"));
		string Name(int i) => masa.gamers[i].transform.Find("NameCanvas").Find("Name").GetComponent<Text>().text;
		Assert.Equal(new[] { "can", "deniz", "ali", "veli" }, Enumerable.Range(0, 4).Select(Name));
		Assert.Equal(new Vector3(0, 3.4f, 0), masa.gamers[2].transform.position); // the partner across the table
		Assert.Equal(new Vector3(1.97f, 1, 0), masa.gamers[1].transform.position);
		Assert.Equal(3, masa.Sira); // the master's turn index 1, seen from gamer 2
		Assert.Equal(2, masa.thisGamer.GetComponent<Gamer>().pishtiPlayer.GamerNo);
		Runner.Run(3);
		Assert.Single(m.Rpcs("Hazirim"));
	}

	[Fact]
	public void PlayersLeaving()
	{
		// Before the start: the room's creator (actor 1) leaves and the other player leaves too.
		var m = NewPeer("veli", 5);
		m.Create(2, 16, true);
		Until(() => m.Has("joined"));
		JoinFromLobby(m.Room);
		int me = PhotonNetwork.player.ID;
		m.Rpc("GamerSetup", "others", (byte)1, (byte)me, (byte)1, (byte)2);
		m.Rpc("AllGamersSetup", "all", (byte)0, (byte)m.Actor, (byte)5, "veli", (byte)2);
		m.Rpc("AllGamersSetup", "all", (byte)1, (byte)me, (byte)3, "ali", (byte)2);
		Until(() => m.Rpcs("Hazirim").Count == 1);
		m.Rpc("GamerLeft", "others", (byte)0, (byte)m.Actor);
		Until(() => Scene == 2);
		Assert.False(PhotonNetwork.connected);

		// During the game: the master leaves in its own turn and this player's table plays its seat.
		var m2 = NewPeer("can", 7);
		m2.Create(2, 16, true);
		Until(() => m2.Has("joined"));
		JoinFromLobby(m2.Room);
		me = PhotonNetwork.player.ID;
		m2.Rpc("GamerSetup", "others", (byte)1, (byte)me, (byte)1, (byte)2);
		m2.Rpc("AllGamersSetup", "all", (byte)0, (byte)m2.Actor, (byte)7, "can", (byte)2);
		m2.Rpc("AllGamersSetup", "all", (byte)1, (byte)me, (byte)3, "ali", (byte)2);
		Until(() => m2.Rpcs("Hazirim").Count == 1);
		m2.Rpc("DeckCreate", "others", Enumerable.Range(0, 52).Select(i => (byte)i).ToArray());
		var masa = Get<Masa>();
		var master = (HumanGamer)masa.gamers[1];
		Until(() => masa.Hamle == 3 && master.siraBende);
		Assert.Equal(4, master.el.Count(c => c != null));
		m2.Rpc("GamerLeft", "others", (byte)0, (byte)m2.Actor);
		m2.Send(new JsonObject { ["op"] = "leave" });
		Until(() => master.el.Count(c => c != null) == 3, 10);
		Assert.True(master.isDisconnected);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(1, GameManager.Settings.masterClientNo);
	}

	/// <summary>Peers seat a room as the master's game does (the master is gamer 0, the rest in the order they enter) with
	/// the local player as gamer `local`, then deal `deck`, changed at the given places; seat sira + 1 has the first turn.
	/// Returns the peers by gamer number (null for the local player).</summary>
	Peer[] Seat(int players, int local, byte sira, params (int at, int card)[] changes)
	{
		var seats = new Peer[players];
		var ids = new int[players];
		for (int i = 0; i < players; i++)
		{
			if (i == local)
			{
				JoinFromLobby(seats[0].Room);
				ids[i] = PhotonNetwork.player.ID;
				continue;
			}
			var p = seats[i] = NewPeer("p" + i, 5);
			if (i == 0) p.Create(players, 16, true);
			else p.Join(seats[0].Room);
			Until(() => p.Has("joined"));
			ids[i] = p.Actor;
		}
		for (int i = 1; i < players; i++) seats[0].Rpc("GamerSetup", "others", (byte)i, (byte)ids[i], sira, (byte)players);
		for (int i = 0; i < players; i++) seats[0].Rpc("AllGamersSetup", "all", (byte)i, (byte)ids[i], (byte)5, "p" + i, (byte)2);
		Until(() => seats[0].Rpcs("Hazirim").Count == 1);
		var deck = Enumerable.Range(0, 52).Select(i => (byte)i).ToArray();
		foreach (var c in changes) (deck[c.at], deck[Array.IndexOf(deck, (byte)c.card)]) = ((byte)c.card, deck[c.at]);
		seats[0].Rpc("DeckCreate", "others", deck);
		return seats;
	}

	/// <summary>A peer plays when its seat has the turn on the local table, as its own table would have it by then.</summary>
	static void Plays(Peer p, HumanGamer seat, int card, bool bluff = false)
	{
		var masa = seat.masa;
		Until(() => seat.siraBende && seat.slider.activeSelf && masa.gamers[(masa.Sira + masa.oyuncuSayisi - 1) % masa.oyuncuSayisi] == seat);
		p.Rpc("CardTiklandi", "others", (byte)p.Actor, (byte)seat.pishtiPlayer.GamerNo, (byte)card, (byte)(bluff ? 1 : 0));
		Until(() => !seat.el.Any(c => c != null && c.CardSayi == card));
	}

	[Fact]
	public void TheNextDeckWaitsForTheLastCollection()
	{
		var m = Seat(2, 1, 1)[0];
		var masa = Get<Masa>();
		var me = (HumanGamer)masa.gamers[0];
		var him = (HumanGamer)masa.gamers[1];
		Until(() => masa.Hamle == 3);
		while (masa.cardDeck.Count > 0 || masa.masaDeck.Count > 0 || me.el.Concat(him.el).Any(c => c != null))
		{
			Runner.Frame();
			var table = masa.masaDeck.Count == 1 ? (Card)masa.masaDeck.Peek() : null; // no pisti claims: bluff is on
			if (me.slider.activeSelf && me.siraBende)
				Do("tap " + At(me.el.Where(c => c != null).OrderBy(c => table != null && c.CardSayi % 13 == table.CardSayi % 13).First().transform.position));
			else if (him.slider.activeSelf && him.siraBende)
				Plays(m, him, him.el.First(c => c != null).CardSayi);
		}
		m.Rpc("DeckCreate", "others", Enumerable.Range(0, 52).Select(i => (byte)i).ToArray()); // while the last cards fly
		Until(() => masa.elSayisi == 2 && masa.Hamle == 3);
		int pisti = 10 * (me.pistiSayisi + him.pistiSayisi) + 20 * (me.doublePistiSayisi + him.doublePistiSayisi);
		Assert.Equal(13 + 3 + pisti, masa.KupaPuan + masa.MacaPuan); // the deck's points and 3 for most cards
	}

	[Fact]
	public void ARemotePlayWaitsUntilTheTableHasCollected()
	{
		var m = Seat(2, 1, 0, (47, 10), (43, 23))[0]; // both hold a jack; the local player starts
		var masa = Get<Masa>();
		var me = (HumanGamer)masa.gamers[0];
		var him = (HumanGamer)masa.gamers[1];
		Until(() => me.slider.activeSelf);
		Do("tap " + At(me.el[0].transform.position)); // the jack takes the table, slowly: the round's first collection
		m.Rpc("CardTiklandi", "others", (byte)m.Actor, (byte)0, (byte)23, (byte)0); // his table has collected already
		Until(() => me.slider.activeSelf);
		Assert.Equal(new[] { 23 }, masa.masaDeck.Cast<Card>().Select(c => c.CardSayi)); // his jack lies alone on the empty table
		Assert.Equal(0, masa.MacaPuan);
	}

	[Fact]
	public void APishtiBelievedLeavesTheHandFaceUp()
	{
		var m = Seat(2, 1, 0, (47, 10), (46, 14), (43, 1))[0]; // the local player starts
		var masa = Get<Masa>();
		var me = (HumanGamer)masa.gamers[0];
		void Tap(int card)
		{
			Until(() => me.slider.activeSelf);
			Do("tap " + At(me.el.First(c => c != null && c.CardSayi == card).transform.position));
		}
		Tap(10);
		Plays(m, (HumanGamer)masa.gamers[1], 1);
		Tap(14); // a real pisti, claimed face down: he believes it
		Until(() => masa.gamers[1].siraBende);
		m.Rpc("BlofGuessed", "others", (byte)m.Actor, (byte)0, (byte)0, (byte)0);
		Until(() => masa.masaDeck.Count == 0);
		Plays(m, (HumanGamer)masa.gamers[1], 40);
		Tap(45);
		Runner.Run(1);
		Assert.Equal("Cards4_5", me.el.Single(c => c != null).GetComponent<SpriteRenderer>().sprite.name);
	}

	[Fact]
	public void ACaughtBluffCostsTheBluffersTeamOnce()
	{
		// Gamers: 0 master, 1 a, 2 the local player, 3 b; a starts. Seen from here: b and a are the other team.
		var p = Seat(4, 2, 0, (47, 10), (46, 1), (43, 4), (42, 5), (39, 8), (35, 23));
		var masa = Get<Masa>();
		HumanGamer SeatOf(int gamerNo) => (HumanGamer)masa.gamers[(gamerNo + 2) % 4];
		var me = SeatOf(2);
		void Guess(Peer g, int gamerNo) // caught
		{
			Until(() => SeatOf(gamerNo).siraBende && SeatOf(gamerNo).slider.activeSelf);
			Runner.Run(1);
			g.Rpc("BlofGuessed", "others", (byte)g.Actor, (byte)gamerNo, (byte)1, (byte)0);
		}
		Plays(p[1], SeatOf(1), 10); // a's jack takes the table
		Until(() => me.slider.activeSelf);
		Do("tap " + At(me.el.First(c => c != null && c.CardSayi == 4).transform.position));
		Plays(p[3], SeatOf(3), 8, true); // b bluffs, the master catches it
		Guess(p[0], 0);
		Until(() => masa.MacaPuan == 5 - 10);
		Plays(p[0], SeatOf(0), 23); // the master's jack takes the table
		Plays(p[1], SeatOf(1), 1);
		Until(() => me.slider.activeSelf);
		Do("hold " + At(me.el.First(c => c != null && c.CardSayi == 5).transform.position)); // the local player bluffs, b catches it
		Guess(p[3], 3);
		Until(() => masa.KupaPuan < 1);
		Runner.Run(3);
		Assert.Equal(1 - 10, masa.KupaPuan);
		Assert.Equal(5 - 10, masa.MacaPuan);
	}

	/// <summary>A client of the room server sending what another player's game sends (typed values as ["b",1]).</summary>
	sealed class Peer : IDisposable
	{
		readonly TcpClient tcp;
		readonly StreamWriter w;
		readonly ConcurrentQueue<JsonObject> inbox = new ConcurrentQueue<JsonObject>();
		readonly List<JsonObject> got = new List<JsonObject>();
		public int Actor;
		public string Room;

		public Peer(int port, string name, int avatar)
		{
			Name = name;
			tcp = new TcpClient("127.0.0.1", port) { NoDelay = true };
			w = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
			var r = new StreamReader(tcp.GetStream());
			new Thread(() => { try { for (string l; (l = r.ReadLine()) != null;) inbox.Enqueue((JsonObject)JsonNode.Parse(l)); } catch (Exception) { } }) { IsBackground = true }.Start();
			Send(new JsonObject { ["op"] = "hello", ["name"] = name, ["props"] = new JsonArray(new JsonArray(Enc("Avatar"), Enc(avatar)), new JsonArray(Enc("System"), Enc(2))) });
		}

		public void Dispose() => tcp?.Dispose();
		public void Send(JsonObject m) => w.WriteLine(m.ToJsonString());

		static JsonNode Enc(object v) => v switch
		{
			byte b => new JsonArray("b", (int)b), int i => new JsonArray("i", i), string s => new JsonArray("s", s),
			byte[] y => new JsonArray("y", Convert.ToBase64String(y)), _ => throw new ArgumentException(),
		};

		static object Dec(JsonNode n) => (string)n[0] switch
		{
			"b" => (byte)(int)n[1], "i" => (int)n[1], "s" => (string)n[1], "y" => Convert.FromBase64String((string)n[1]), _ => null,
		};

		List<JsonObject> All()
		{
			while (inbox.TryDequeue(out var m))
			{
				got.Add(m);
				if ((string)m["op"] == "joined") { Actor = (int)m["actor"]; Room = (string)m["room"]["name"]; }
			}
			return got;
		}

		public bool Has(string op) => All().Any(m => (string)m["op"] == op);
		public int Peers(string op) => All().Count(m => (string)m["op"] == op);
		public List<object[]> Rpcs(string method) =>
			All().Where(m => (string)m["op"] == "rpc" && (string)m["method"] == method).Select(m => m["args"].AsArray().Select(Dec).ToArray()).ToList();

		public void Join(string room) => Send(new JsonObject { ["op"] = "join", ["name"] = room });

		public void Rpc(string method, string target, params object[] args) => Send(new JsonObject
		{
			["op"] = "rpc", ["method"] = method, ["target"] = target, ["buffered"] = target != "master",
			["args"] = new JsonArray(args.Select(Enc).ToArray()),
		});

		/// <summary>Creates a room as CreateMultiGame does (title, score limit, bluff and chat visible in the lobby).</summary>
		public void Create(int max, int score, bool open)
		{
			var props = new JsonArray(
				new JsonArray(Enc("roomName"), Enc("Room:" + Name)), new JsonArray(Enc("scoreLimit"), Enc(score)),
				new JsonArray(Enc("blof"), Enc("E")), new JsonArray(Enc("chat"), Enc("E")));
			Send(new JsonObject
			{
				["op"] = "create", ["max"] = max, ["open"] = open, ["visible"] = true, ["props"] = props,
				["lobbyKeys"] = new JsonArray("roomName", "scoreLimit", "blof", "chat"),
			});
		}

		public string Name;
	}
}
