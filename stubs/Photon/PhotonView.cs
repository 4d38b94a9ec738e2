// Stand-in for PUN's PhotonView: the component through which a scene sends and receives RPCs. One per scene is
// enough here (no view ids): received RPCs go to the last view made that still lives.
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	static readonly List<PhotonView> views = new List<PhotonView>();

	void Awake()
	{
		views.Add(this);
	}

	internal static PhotonView Current()
	{
		views.RemoveAll(v => v == null);
		return views.Count > 0 ? views[views.Count - 1] : null;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, parameters);
	}
}
