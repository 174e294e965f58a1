// Stand-in for Photon PUN 1's PhotonPlayer: a player of the room, known by its ID.
public class PhotonPlayer
{
	public int ID { get; private set; }

	internal PhotonPlayer (int id)
	{
		ID = id;
	}
}
