// Stand-in for Photon PUN 1's PhotonNetwork: this client alone, master of an offline room.
using System.Collections.Generic;
using UnityEngine;

public static class PhotonNetwork
{
	public static bool offlineMode { get; set; }
	public static PhotonPlayer player { get; private set; }
	public static Room room { get; private set; }
	internal static int NextViewID;
	internal static readonly List<PhotonView> Views = new List<PhotonView>();

	static PhotonNetwork ()
	{
		player = new PhotonPlayer(1);
		Clear();
		PlayerLoop.Resetting += Clear;
	}

	static void Clear ()
	{
		offlineMode = true;
		room = new Room();
		NextViewID = 1001;
		Views.Clear();
	}

	/// <summary>
	/// Always true in this stub, unlike PUN, where only the room's master client gets true.
	/// </summary>
	public static bool isMasterClient
	{
		get { return true; }
	}

	public static GameObject Instantiate (string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
			return null;
		}
		GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
		foreach (PhotonView view in go.GetComponents<PhotonView>())
		{
			view.instantiationData = data;
			view.ownerId = player.ID;
		}
		return go;
	}

	public static void Destroy (GameObject targetGo)
	{
		Object.Destroy(targetGo);
	}
}
