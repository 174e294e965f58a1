// Stand-in for Unity's Transform (UnityEngine): parent/child hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World, Self
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform () { }
		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public int childCount { get { return children.Count; } }

		public Vector3 position
		{
			get { return (object)parentTransform == null ? lp : parentTransform.TransformPoint(lp); }
			set { lp = (object)parentTransform == null ? value : parentTransform.InversePoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentTransform == null ? lr : parentTransform.rotation * lr; }
			set { lr = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// In this stub, parent and local scales multiply axis by axis with rotation ignored.
			// Unity derives lossyScale from the world matrix, so rotated parents with uneven scale
			// give other values there.
			get { return (object)parentTransform == null ? ls : Vector3.Scale(parentTransform.lossyScale, ls); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent (Transform p, bool worldPositionStays)
		{
			for (Transform t = p; (object)t != null; t = t.parentTransform)
				if (ReferenceEquals(t, this))
					return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			List<KeyValuePair<GameObject, bool>> before = PlayerLoop.ActiveStates(gameObject);
			Link(p);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 s = (object)p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
			}
			PlayerLoop.ApplyActivation(before);
		}

		internal void Link (Transform p)
		{
			if ((object)parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = p;
			if ((object)p != null)
				p.children.Add(this);
		}

		public Transform GetChild (int index) { return children[index]; }

		public IEnumerator GetEnumerator ()
		{
			for (int i = 0; i < children.Count; i++)
				yield return children[i];
		}

		public Vector3 TransformDirection (Vector3 direction) { return rotation * direction; }

		public Vector3 TransformPoint (Vector3 point)
		{
			Vector3 v = lr * Vector3.Scale(ls, point) + lp;
			return (object)parentTransform == null ? v : parentTransform.TransformPoint(v);
		}

		internal Vector3 InversePoint (Vector3 point)
		{
			if ((object)parentTransform != null)
				point = parentTransform.InversePoint(point);
			Vector3 v = Quaternion.Inverse(lr) * (point - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}

		static float Div (float a, float b) { return b == 0f ? 0f : a / b; }
		public void Translate (Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate (Vector3 translation, Space relativeTo)
		{
			position = position + (relativeTo == Space.World ? translation : TransformDirection(translation));
		}

		public void Rotate (Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z, Space.Self); }
		public void Rotate (float xAngle, float yAngle, float zAngle) { Rotate(xAngle, yAngle, zAngle, Space.Self); }

		public void Rotate (float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			Quaternion e = Quaternion.Euler(xAngle, yAngle, zAngle);
			if (relativeTo == Space.Self)
				lr = lr * e;
			else
				rotation = e * rotation;
		}
	}
}
