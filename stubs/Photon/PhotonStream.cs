// Stand-in for Photon PUN 1's PhotonStream: the values OnPhotonSerializeView writes or reads, in order.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
	bool write;
	List<object> data;
	int currentItem;

	public PhotonStream (bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting
	{
		get { return write; }
	}

	public void SendNext (object obj)
	{
		if (!write)
		{
			// Debug.Log here, unlike PUN, which uses Debug.LogError.
			Debug.Log("Error: you cannot write/send to a stream that is in read mode");
			return;
		}
		data.Add(obj);
	}

	public object ReceiveNext ()
	{
		if (write)
		{
			Debug.Log("Error: you cannot read this stream that you are writing!");
			return null;
		}
		return data[currentItem++];
	}

	public object[] ToArray ()
	{
		return data.ToArray();
	}
}
