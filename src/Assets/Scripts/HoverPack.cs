/*
 * In Awake, makes every direct child without a ParticleSystem share one material: the _Material
 * set in the inspector, or else the first such child's material.
 */
using UnityEngine;

public class HoverPack : MonoBehaviour
{
	public Material _Material;
	public Transform _Transform;

	public ParticleSystem Trail1;
	public ParticleSystem Trail2;

	void Awake()
	{
		_Transform = transform;

		foreach(Transform child in transform)
		{
			if(!child.GetComponent<ParticleSystem>())
			{
				if(_Material == null)
				{
					_Material = child.GetComponent<Renderer>().material;
				}
				child.GetComponent<Renderer>().material = _Material;
			}
		}
	}
}
