// Stand-in for Photon PUN 1's PhotonMessageInfo: the (empty) details of a message in an offline room.
public struct PhotonMessageInfo
{
}
