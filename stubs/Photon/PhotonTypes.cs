// Stand-in for the Photon Unity Networking (PUN) client's small types: rooms, players, room options, RPC targets,
// the PunRPC attribute, the disconnect cause and the serialization types that src/PhotonTypes.cs's IPunObservable names.
using System;
using ExitGames.Client.Photon;

public enum PhotonTargets { All, MasterClient, AllBuffered, OthersBuffered }

public enum DisconnectCause { ExceptionOnConnect }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

/// <summary>Only named by IPunObservable; nothing is serialized through it here.</summary>
public class PhotonStream { }

/// <summary>Only named by IPunObservable.</summary>
public struct PhotonMessageInfo { }

/// <summary>Lobbies are not told apart here: every client shares one lobby.</summary>
public class TypedLobby { }

public class RoomOptions
{
	public byte maxPlayers;
	public bool isVisible = true;
	public bool isOpen = true;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public string name { get; internal set; } = "";
	public Hashtable customProperties { get; internal set; } = new Hashtable();
}

/// <summary>A room as listed in the lobby (only its lobby-visible properties).</summary>
public class RoomInfo
{
	public string name { get; internal set; }
	public int playerCount { get; internal set; }
	public byte maxPlayers { get; internal set; }
	public bool open { get; internal set; }
	public Hashtable customProperties { get; internal set; } = new Hashtable();
}

/// <summary>The room the local player is in (all its properties); setting open tells the server.</summary>
public class Room : RoomInfo
{
	public new bool open
	{
		get { return base.open; }
		set { base.open = value; PhotonNetwork.SetRoomOpen(this, value); }
	}
}
