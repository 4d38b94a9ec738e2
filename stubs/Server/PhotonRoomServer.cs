// Stand-in for the Photon cloud (master + game server) that the Photon client stand-in (stubs/Photon) talks to, on
// loopback. Protocol: one JSON object per line each way, field "op" naming the message. Property values are opaque
// to the server: the client sends them already typed (["i",5], ["s","x"], ...) and gets them back unchanged.
//
// Plain rules:
// - A connection says "hello" (name, props) and gets "welcome"; every connection then gets "counts" (players
//   connected, players in rooms) whenever either changes.
// - "joinlobby": the connection is a lobby member until it enters a room; members get "rooms" (every room:
//   name, count, max, open, and only its lobby-visible properties) at once and whenever a room changes, then "lobby".
// - "create": a room with the given options, under a new name ("Room1", "Room2", ...). "join": fails ("joinfail")
//   when the player is in a room already (a second click before the answer) or the room is gone, full or closed.
// - In a room: actor numbers from 1, never reused in that room; the joiner gets "joined" (room, all players) and
//   then the room's buffered RPCs in the order sent; the others get "enter". The master client is the lowest actor
//   present (the clients work it out from the player list). Name and property changes go to the room ("player",
//   "room"); a null property value removes the key.
// - "rpc": to the other players (target all/others) or to the master (target master; nothing when the sender is the
//   master, who ran it itself); buffered ones are kept for the room's lifetime and replayed to later joiners.
// - "leave" (answered by "left") or a closed socket drops the player: the others get "leave"; an empty room is gone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public sealed class PhotonRoomServer : IDisposable
{
	sealed class Conn
	{
		public TcpClient Client;
		public StreamWriter Writer;
		public bool Hello, InLobby;
		public string Name = "";
		public Dictionary<string, JsonNode> Props = new Dictionary<string, JsonNode>();
		public Room Room;
		public int Actor;
	}

	sealed class Room
	{
		public string Name;
		public int Max, NextActor = 1;
		public bool Open = true;
		public Dictionary<string, JsonNode> Props = new Dictionary<string, JsonNode>();
		public string[] LobbyKeys = new string[0];
		public List<Conn> Players = new List<Conn>();
		public List<JsonObject> Buffered = new List<JsonObject>();
	}

	readonly TcpListener listener;
	readonly object gate = new object();
	readonly List<Conn> conns = new List<Conn>();
	readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	int roomSeq;
	volatile bool stopped;

	public int Port { get; }

	public static PhotonRoomServer Start(int port) => new PhotonRoomServer(port);

	PhotonRoomServer(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		new Thread(AcceptLoop) { IsBackground = true, Name = "photon-accept" }.Start();
	}

	public void Dispose()
	{
		stopped = true;
		listener.Stop();
		lock (gate)
			foreach (var c in conns.ToList()) c.Client.Close();
	}

	void AcceptLoop()
	{
		while (!stopped)
		{
			TcpClient client;
			try { client = listener.AcceptTcpClient(); }
			catch (Exception) { return; }
			client.NoDelay = true;
			var c = new Conn { Client = client, Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true } };
			lock (gate) conns.Add(c);
			new Thread(() => ReadLoop(c)) { IsBackground = true, Name = "photon-conn" }.Start();
		}
	}

	void ReadLoop(Conn c)
	{
		try
		{
			var reader = new StreamReader(c.Client.GetStream(), Encoding.UTF8);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				JsonObject m;
				try { m = JsonNode.Parse(line) as JsonObject; }
				catch (Exception) { continue; }
				if (m != null)
					lock (gate) Handle(c, m);
			}
		}
		catch (Exception) { }
		lock (gate)
		{
			LeaveRoom(c);
			conns.Remove(c);
			c.Client.Close();
			if (c.Hello) SendCounts();
		}
	}

	void Handle(Conn c, JsonObject m)
	{
		switch ((string)m["op"])
		{
			case "hello":
				c.Hello = true;
				c.Name = (string)m["name"] ?? "";
				Merge(c.Props, m["props"] as JsonArray);
				Send(c, new JsonObject { ["op"] = "welcome" });
				SendCounts();
				break;
			case "joinlobby":
				c.InLobby = c.Room == null;
				if (c.InLobby)
				{
					Send(c, RoomList());
					Send(c, new JsonObject { ["op"] = "lobby" });
				}
				break;
			case "create":
				Create(c, m);
				break;
			case "join":
				string name = (string)m["name"] ?? "";
				rooms.TryGetValue(name, out var room);
				if (c.Room != null || room == null || (room.Players.Count >= room.Max && room.Max > 0) || !room.Open)
					Send(c, new JsonObject { ["op"] = "joinfail" });
				else Enter(c, room);
				break;
			case "leave":
				LeaveRoom(c);
				Send(c, new JsonObject { ["op"] = "left" });
				break;
			case "setname":
				c.Name = (string)m["name"] ?? "";
				PlayerChanged(c);
				break;
			case "setprops":
				Merge(c.Props, m["props"] as JsonArray);
				PlayerChanged(c);
				break;
			case "setroom":
				if (c.Room == null) break;
				Merge(c.Room.Props, m["props"] as JsonArray);
				if (m["open"] != null) c.Room.Open = (bool)m["open"];
				foreach (var p in c.Room.Players) Send(p, new JsonObject { ["op"] = "room", ["room"] = RoomState(c.Room, false) });
				SendLobbies();
				break;
			case "rpc":
				Rpc(c, m);
				break;
		}
	}

	void Create(Conn c, JsonObject m)
	{
		string name = "Room" + ++roomSeq;
		var room = new Room
		{
			Name = name,
			Max = (int?)m["max"] ?? 0,
			Open = (bool?)m["open"] ?? true,
			LobbyKeys = (m["lobbyKeys"] as JsonArray)?.Select(k => (string)k).ToArray() ?? new string[0],
		};
		Merge(room.Props, m["props"] as JsonArray);
		rooms[name] = room;
		Enter(c, room);
	}

	void Enter(Conn c, Room room)
	{
		c.InLobby = false;
		c.Room = room;
		c.Actor = room.NextActor++;
		room.Players.Add(c);
		Send(c, new JsonObject
		{
			["op"] = "joined", ["actor"] = c.Actor, ["room"] = RoomState(room, true),
		});
		foreach (var rpc in room.Buffered) Send(c, (JsonObject)rpc.DeepClone());
		foreach (var p in room.Players)
			if (p != c) Send(p, new JsonObject { ["op"] = "enter", ["player"] = PlayerState(c) });
		SendLobbies();
		SendCounts();
	}

	void LeaveRoom(Conn c)
	{
		var room = c.Room;
		if (room == null) return;
		room.Players.Remove(c);
		c.Room = null;
		foreach (var p in room.Players) Send(p, new JsonObject { ["op"] = "leave", ["actor"] = c.Actor });
		c.Actor = 0;
		if (room.Players.Count == 0) rooms.Remove(room.Name);
		SendLobbies();
		SendCounts();
	}

	void Rpc(Conn c, JsonObject m)
	{
		var room = c.Room;
		if (room == null) return;
		var msg = new JsonObject { ["op"] = "rpc", ["method"] = (string)m["method"], ["args"] = m["args"]?.DeepClone(), ["sender"] = c.Actor };
		string target = (string)m["target"];
		if (target == "master")
		{
			var master = room.Players.OrderBy(p => p.Actor).First();
			if (master != c) Send(master, msg);
			return;
		}
		foreach (var p in room.Players)
			if (p != c) Send(p, (JsonObject)msg.DeepClone());
		if ((bool?)m["buffered"] == true) room.Buffered.Add(msg);
	}

	void PlayerChanged(Conn c)
	{
		if (c.Room == null) return;
		foreach (var p in c.Room.Players)
			if (p != c) Send(p, new JsonObject { ["op"] = "player", ["player"] = PlayerState(c) });
	}

	static void Merge(Dictionary<string, JsonNode> props, JsonArray pairs)
	{
		if (pairs == null) return;
		foreach (var pair in pairs)
		{
			string key = pair[0].ToJsonString();
			if ((string)pair[1][0] == "n") props.Remove(key);
			else props[key] = pair.DeepClone();
		}
	}

	static JsonArray Pairs(IEnumerable<JsonNode> pairs) => new JsonArray(pairs.Select(p => p.DeepClone()).ToArray());

	static JsonObject PlayerState(Conn c) =>
		new JsonObject { ["id"] = c.Actor, ["name"] = c.Name, ["props"] = Pairs(c.Props.Values) };

	static JsonObject RoomState(Room r, bool withPlayers)
	{
		var o = new JsonObject
		{
			["name"] = r.Name, ["max"] = r.Max, ["open"] = r.Open, ["props"] = Pairs(r.Props.Values),
		};
		if (withPlayers) o["players"] = new JsonArray(r.Players.Select(p => (JsonNode)PlayerState(p)).ToArray());
		return o;
	}

	JsonObject RoomList()
	{
		var list = rooms.Values.Select(r => (JsonNode)new JsonObject
		{
			["name"] = r.Name, ["count"] = r.Players.Count, ["max"] = r.Max, ["open"] = r.Open,
			["props"] = Pairs(r.Props.Values.Where(p => (string)p[0][0] == "s" && r.LobbyKeys.Contains((string)p[0][1]))),
		});
		return new JsonObject { ["op"] = "rooms", ["list"] = new JsonArray(list.ToArray()) };
	}

	void SendLobbies()
	{
		foreach (var c in conns)
			if (c.InLobby) Send(c, RoomList());
	}

	void SendCounts()
	{
		int all = conns.Count(c => c.Hello), inRooms = rooms.Values.Sum(r => r.Players.Count);
		foreach (var c in conns)
			if (c.Hello) Send(c, new JsonObject { ["op"] = "counts", ["players"] = all, ["inRooms"] = inRooms });
	}

	static void Send(Conn c, JsonObject m)
	{
		try { c.Writer.WriteLine(m.ToJsonString()); }
		catch (Exception) { c.Client.Close(); }
	}
}
