/*
 * Plain data holder that pairs a type string with a position.
 */
using UnityEngine;

namespace MyFunctions
{
	public class Entity
	{
		public string type;
		public Vector3 pos;
	}
}
