/*
 * Joins the Photon room named by the RoomName text under the room object, first publishing the
 * avatar as a player property. On success GameManager switches to scene 10.
 */
using System.Collections;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using models;
using Hashtable = ExitGames.Client.Photon.Hashtable;


public class ConnectToRoom : MonoBehaviour{
	public GameObject room;
	
	public void OnEnter(){
		var roomName = room.transform.Find("Masa").transform.Find("RoomName").GetComponent<Text>().text;
		Hashtable hash =new Hashtable();
		hash.Add("Avatar",GameManager.Settings.Avatar);
		PhotonNetwork.SetPlayerCustomProperties(hash);
		// User ids longer than 12 characters fall back to the device name.
		PhotonNetwork.playerName=GameManager.Settings.UserId.Length<=12?GameManager.Settings.UserId:GameManager.Settings.deviceName;
		PhotonNetwork.JoinRoom(roomName);
	}
	
	public virtual void OnJoinedRoom()
	{
		GameManager.Instance.Scene = 10;
		GameManager.Instance.changeScene();
	}
	public virtual void OnPhotonJoinRoomFailed()
	{
		
	}
}
