/*
 * Holds two tunable floats, Rnd_amount and visibility (default 1), and declares no methods.
 */
using UnityEngine;

public class MyRgbSplit : MonoBehaviour
{
	public float Rnd_amount;
	public float visibility = 1;
}
