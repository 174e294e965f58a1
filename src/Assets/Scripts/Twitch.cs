/*
 * Declares only a static Hashtable named ViewerBitsDrones.
 */
using System.Collections;
using UnityEngine;

public class Twitch : MonoBehaviour
{
	public static Hashtable ViewerBitsDrones = new Hashtable();
}
