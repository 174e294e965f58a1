/*
 * Groups a player's Transform, PhotonView and Player script for MainNetwork.PlayersComponents.
 */
using UnityEngine;

namespace MyFunctions
{
	public class PlayerComponents
	{
		public Transform _Transform;
		public PhotonView _PhotonView;
		public Player _Player;
	}
}
