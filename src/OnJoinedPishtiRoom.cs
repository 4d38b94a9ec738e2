/*
 * Switches to scene 10 when OnJoinedRoom is invoked.
 */
using UnityEngine;

public class OnJoinedPishtiRoom : MonoBehaviour {

	public void OnJoinedRoom()
	{
		GameManager.Instance.Scene= 10;
		GameManager.Instance.changeScene();
	}

}
