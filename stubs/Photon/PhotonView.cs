// Stand-in for Photon PUN 1's PhotonView: offline room, RPCs run at once on this GameObject.
using System.Collections;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	public int viewID;
	public int ownerId = PhotonNetwork.player.ID;
	public object[] instantiationData;

	public bool isMine
	{
		get { return ownerId == PhotonNetwork.player.ID; }
	}

	void Awake ()
	{
		PhotonNetwork.Views.RemoveAll(v => v == null);
		if (viewID <= 0 || Find(viewID) != null)
		{
			while (Find(PhotonNetwork.NextViewID) != null)
			{
				PhotonNetwork.NextViewID++;
			}
			viewID = PhotonNetwork.NextViewID++;
		}
		PhotonNetwork.Views.Add(this);
	}

	public static PhotonView Find (int viewID)
	{
		foreach (PhotonView view in PhotonNetwork.Views)
		{
			if (view != null && view.viewID == viewID)
			{
				return view;
			}
		}
		return null;
	}

	/// <summary>
	/// In this stub, Others and OthersBuffered do nothing, and every other target runs the method
	/// at once on this client only. PUN also sends the call to the other players in the room.
	/// </summary>
	public void RPC (string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered)
		{
			return;
		}
		if (parameters == null)
		{
			parameters = new object[0];
		}
		bool found = false;
		foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name != methodName || method.GetParameters().Length != parameters.Length || !method.IsDefined(typeof(PunRPC), false))
				{
					continue;
				}
				found = true;
				IEnumerator routine = method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, parameters, null) as IEnumerator;
				if (routine != null)
				{
					behaviour.StartCoroutine(routine);
				}
			}
		}
		if (!found)
		{
			Debug.Log("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute that takes " + parameters.Length + " argument(s).");
		}
	}
}
