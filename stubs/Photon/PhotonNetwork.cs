// Stand-in for the Photon Unity Networking (PUN) client's PhotonNetwork, talking to the room server stand-in
// (stubs/Server/PhotonRoomServer.cs) over TCP at env PHOTON_SERVER=host:port, one JSON object per line.
// The TCP connect is made inside ConnectUsingSettings (2 s at most); unset or unreachable: connected stays false and
// OnFailedToConnectToPhoton(DisconnectCause), then OnDisconnectedFromPhoton, follow. A background thread only queues
// what arrives; state changes, callbacks (Unity-message style, through Engine.SendToAll) and RPCs happen on the main
// thread in Engine.BetweenFrames. Disconnect or a new connect drops whatever is still queued (so a connect made in
// the same frame as a Disconnect swallows its OnDisconnectedFromPhoton). The game version is ignored: one lobby for all.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	public static bool autoJoinLobby = true;
	public static bool connected { get; private set; }
	public static int countOfPlayers { get; private set; }
	public static int countOfPlayersInRooms { get; private set; }
	public static Room room { get; private set; }
	public static PhotonPlayer player { get; } = new PhotonPlayer { ID = -1 };

	/// <summary>True in a room when the local player has the lowest actor number there.</summary>
	public static bool isMasterClient => room != null && players.Count > 0 && player.ID == players.Min(p => p.ID);

	public static string playerName
	{
		get { return player.name; }
		set { player.name = value ?? ""; Send(new JsonObject { ["op"] = "setname", ["name"] = player.name }); }
	}

	static readonly ConcurrentQueue<(int gen, JsonObject msg)> inbox = new ConcurrentQueue<(int, JsonObject)>();
	static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	static readonly List<JsonObject> pendingRpcs = new List<JsonObject>();
	static RoomInfo[] roomList = new RoomInfo[0];
	static TcpClient client;
	static StreamWriter writer;
	static int generation;

	public static RoomInfo[] GetRoomList() => roomList.ToArray();

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connected) return false;
		Reset();
		Hook();
		int gen = generation;
		var c = new TcpClient { NoDelay = true };
		try
		{
			string address = Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "";
			int colon = address.LastIndexOf(':');
			if (colon < 0 || !c.ConnectAsync(address.Substring(0, colon), int.Parse(address.Substring(colon + 1))).Wait(2000))
				throw new IOException("no room server at '" + address + "'");
		}
		catch (Exception)
		{
			c.Dispose();
			inbox.Enqueue((gen, new JsonObject { ["op"] = "fail" }));
			return false;
		}
		client = c;
		writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
		connected = true;
		new Thread(() => ReadLoop(c, gen)) { IsBackground = true, Name = "photon-client" }.Start();
		Send(new JsonObject { ["op"] = "hello", ["name"] = player.name, ["props"] = EncodeProps(player.customProperties) });
		return true;
	}

	public static void Disconnect()
	{
		if (!connected) return;
		Reset();
		Hook();
		inbox.Enqueue((generation, new JsonObject { ["op"] = "disconnected" }));
	}

	/// <summary>The server names the room (the scripts pass no name).</summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connected || room != null) return false;
		var o = roomOptions ?? new RoomOptions();
		return Send(new JsonObject
		{
			["op"] = "create", ["max"] = (int)o.maxPlayers, ["open"] = o.isOpen,
			["props"] = EncodeProps(o.customRoomProperties), ["lobbyKeys"] = new JsonArray((o.customRoomPropertiesForLobby ?? new string[0]).Select(k => (JsonNode)k).ToArray()),
		});
	}

	public static bool JoinRoom(string roomName)
	{
		if (!connected || room != null) return false;
		return Send(new JsonObject { ["op"] = "join", ["name"] = roomName });
	}

	public static bool LeaveRoom()
	{
		if (room == null) return false;
		return Send(new JsonObject { ["op"] = "leave" });
	}

	/// <summary>Merges into the local player's properties (a null value removes the key), and tells the server when connected.</summary>
	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		Merge(player.customProperties, customProperties);
		Send(new JsonObject { ["op"] = "setprops", ["props"] = EncodeProps(customProperties) });
	}

	internal static void SetRoomOpen(Room r, bool open)
	{
		if (r == room) Send(new JsonObject { ["op"] = "setroom", ["open"] = open });
	}

	/// <summary>All/AllBuffered and MasterClient on the master run here at once; the rest goes through the server.</summary>
	internal static void RPC(PhotonView view, string method, PhotonTargets target, object[] args)
	{
		if (room == null) return;
		bool toMaster = target == PhotonTargets.MasterClient;
		if (!(toMaster && isMasterClient))
			Send(new JsonObject
			{
				["op"] = "rpc", ["method"] = method, ["args"] = new JsonArray((args ?? new object[0]).Select(Encode).ToArray()),
				["target"] = toMaster ? "master" : target == PhotonTargets.All || target == PhotonTargets.AllBuffered ? "all" : "others",
				["buffered"] = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered,
			});
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (toMaster && isMasterClient))
			Execute(view, method, args ?? new object[0]);
	}

	static void Reset()
	{
		generation++;
		connected = false;
		try { client?.Close(); } catch (Exception) { }
		client = null;
		writer = null;
		while (inbox.TryDequeue(out _)) { }
		LeftRoom();
		roomList = new RoomInfo[0];
	}

	static void LeftRoom()
	{
		room = null;
		players.Clear();
		pendingRpcs.Clear();
		player.ID = -1;
	}

	/// <summary>Engine.Reset drops BetweenFrames subscribers, so every call from the game subscribes again (once).</summary>
	static void Hook()
	{
		Engine.BetweenFrames -= Pump;
		Engine.BetweenFrames += Pump;
	}

	static bool Send(JsonObject msg)
	{
		if (!connected) return false;
		Hook();
		try { writer.WriteLine(msg.ToJsonString()); return true; }
		catch (Exception) { return false; }
	}

	static void ReadLoop(TcpClient c, int gen)
	{
		try
		{
			var reader = new StreamReader(c.GetStream(), Encoding.UTF8);
			string line;
			while ((line = reader.ReadLine()) != null)
				inbox.Enqueue((gen, (JsonObject)JsonNode.Parse(line)));
		}
		catch (Exception) { }
		inbox.Enqueue((gen, new JsonObject { ["op"] = "lost" }));
	}

	static void Pump()
	{
		DeliverPending();
		while (inbox.TryDequeue(out var e))
			if (e.gen == generation) Handle(e.msg);
	}

	static void Handle(JsonObject m)
	{
		switch ((string)m["op"])
		{
			case "fail":
				Engine.SendToAll("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				Engine.SendToAll("OnDisconnectedFromPhoton");
				break;
			case "disconnected":
				Engine.SendToAll("OnDisconnectedFromPhoton");
				break;
			case "lost":
				Reset();
				Engine.SendToAll("OnDisconnectedFromPhoton");
				break;
			case "welcome":
				ToMaster();
				break;
			case "counts":
				countOfPlayers = (int)m["players"];
				countOfPlayersInRooms = (int)m["inRooms"];
				break;
			case "rooms":
				roomList = m["list"].AsArray().Select(r => new RoomInfo
				{
					name = (string)r["name"], playerCount = (int)r["count"], maxPlayers = (byte)(int)r["max"], open = (bool)r["open"],
					customProperties = DecodeProps(r["props"]),
				}).ToArray();
				break;
			case "lobby":
				Engine.SendToAll("OnJoinedLobby");
				break;
			case "joined":
				roomList = new RoomInfo[0];
				room = new Room { name = (string)m["room"]["name"] };
				UpdateRoom(m["room"]);
				player.ID = (int)m["actor"];
				players.Clear();
				foreach (var p in m["room"]["players"].AsArray())
					players.Add((int)p["id"] == player.ID ? player : ToPlayer(p));
				room.playerCount = players.Count;
				Engine.SendToAll("OnJoinedRoom");
				break;
			case "joinfail":
				Engine.SendToAll("OnPhotonJoinRoomFailed");
				break;
			case "enter":
				if (room == null) break;
				var entered = ToPlayer(m["player"]);
				players.Add(entered);
				room.playerCount = players.Count;
				Engine.SendToAll("OnPhotonPlayerConnected", entered);
				break;
			case "leave":
				var gone = players.FirstOrDefault(p => p.ID == (int)m["actor"]);
				if (room == null || gone == null) break;
				players.Remove(gone);
				room.playerCount = players.Count;
				Engine.SendToAll("OnPhotonPlayerDisconnected", gone);
				break;
			case "player":
				var changed = players.FirstOrDefault(p => p.ID == (int)m["player"]["id"]);
				if (changed == null) break;
				changed.name = (string)m["player"]["name"];
				changed.customProperties = DecodeProps(m["player"]["props"]);
				break;
			case "room":
				if (room != null) UpdateRoom(m["room"]);
				break;
			case "rpc":
				if (room == null) break;
				pendingRpcs.Add(m);
				DeliverPending();
				break;
			case "left":
				LeftRoom();
				Engine.SendToAll("OnLeftRoom");
				ToMaster();
				break;
		}
	}

	static void ToMaster()
	{
		if (autoJoinLobby) Send(new JsonObject { ["op"] = "joinlobby" });
		else Engine.SendToAll("OnConnectedToMaster");
	}

	static void UpdateRoom(JsonNode r)
	{
		room.maxPlayers = (byte)(int)r["max"];
		((RoomInfo)room).open = (bool)r["open"];
		room.customProperties = DecodeProps(r["props"]);
	}

	static PhotonPlayer ToPlayer(JsonNode p) =>
		new PhotonPlayer { ID = (int)p["id"], name = (string)p["name"], customProperties = DecodeProps(p["props"]) };

	/// <summary>RPCs wait, in order, until the scene has a PhotonView (the last one made that still lives).</summary>
	static void DeliverPending()
	{
		int gen = generation;
		while (pendingRpcs.Count > 0 && gen == generation)
		{
			var view = PhotonView.Current();
			if (view == null) return;
			var m = pendingRpcs[0];
			pendingRpcs.RemoveAt(0);
			Execute(view, (string)m["method"], m["args"].AsArray().Select(Decode).ToArray());
		}
	}

	/// <summary>Calls the [PunRPC] method of that name and arity (any access, most derived first) on each MonoBehaviour of the
	/// view's object; an exception is printed, as the engine does for messages, and the rest go on.</summary>
	static void Execute(PhotonView view, string method, object[] args)
	{
		foreach (var mb in view.GetComponents<MonoBehaviour>())
			for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.IsDefined(typeof(PunRPC), true) && x.GetParameters().Length == args.Length);
				if (mi == null) continue;
				try { mi.Invoke(mb, args); }
				catch (Exception e) { Console.Error.WriteLine("Exception in RPC " + t.Name + "." + method + ": " + (e.InnerException ?? e)); }
				break;
			}
	}

	static void Merge(Hashtable into, Hashtable from)
	{
		foreach (var kv in from)
			if (kv.Value == null) into.Remove(kv.Key);
			else into[kv.Key] = kv.Value;
	}

	// Typed values on the wire (the kinds the game sends): [tag, value] with n null, b byte, i int, s string, y byte[] (base64).
	static JsonNode Encode(object v)
	{
		switch (v)
		{
			case null: return new JsonArray("n");
			case byte x: return new JsonArray("b", (int)x);
			case int x: return new JsonArray("i", x);
			case string x: return new JsonArray("s", x);
			case byte[] x: return new JsonArray("y", Convert.ToBase64String(x));
			default: throw new ArgumentException("Photon stand-in cannot send a " + v.GetType());
		}
	}

	static object Decode(JsonNode n)
	{
		switch ((string)n[0])
		{
			case "b": return (byte)(int)n[1];
			case "i": return (int)n[1];
			case "s": return (string)n[1];
			case "y": return Convert.FromBase64String((string)n[1]);
			default: return null;
		}
	}

	static JsonArray EncodeProps(Hashtable h) =>
		new JsonArray((h ?? new Hashtable()).Select(kv => (JsonNode)new JsonArray(Encode(kv.Key), Encode(kv.Value))).ToArray());

	static Hashtable DecodeProps(JsonNode pairs)
	{
		var h = new Hashtable();
		foreach (var p in pairs.AsArray()) h[Decode(p[0])] = Decode(p[1]);
		return h;
	}
}
