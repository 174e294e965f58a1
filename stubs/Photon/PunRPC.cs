// Stand-in for Photon PUN 1's PunRPC attribute: marks the methods PhotonView.RPC may call.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
