// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour (UnityEngine): components, activation, messages, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere, Capsule, Cylinder, Cube, Plane, Quad
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool asset;
		internal bool dying;
		Transform ownTransform;

		public GameObject () : this("New Game Object") { }

		public GameObject (string name)
		{
			this.name = name;
			PlayerLoop.objects.Add(this);
			ownTransform = new Transform();
			Attach(ownTransform);
		}

		public int layer { get; set; }
		public Transform transform { get { return ownTransform; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = ownTransform; (object)t != null; t = t.parentTransform)
				{
					GameObject g = t.gameObject;
					if (!g.active || g.asset || g.destroyed)
						return false;
				}
				return true;
			}
		}

		public void SetActive (bool value)
		{
			if (active != value)
			{
				List<KeyValuePair<GameObject, bool>> before = PlayerLoop.ActiveStates(this);
				active = value;
				PlayerLoop.ApplyActivation(before);
			}
		}

		internal void Attach (Component c)
		{
			c.owner = this;
			components.Add(c);
			PlayerLoop.components.Add(c);
		}

		/// <summary>
		/// In this stub every type gets a BoxCollider and no MeshFilter. Unity adds a MeshFilter
		/// and a collider that matches the shape, such as a SphereCollider for a sphere.
		/// </summary>
		public static GameObject CreatePrimitive (PrimitiveType type)
		{
			GameObject g = new GameObject(type.ToString());
			g.AddComponent<MeshRenderer>().sharedMaterial = Material.DefaultMaterial;
			g.AddComponent<BoxCollider>();
			return g;
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent (Type componentType)
		{
			if (componentType == typeof(TextMesh) && GetComponent(typeof(Renderer)) == null)
				AddComponent(typeof(MeshRenderer));
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			c.Added();
			if (c is MonoBehaviour mb && activeInHierarchy)
				PlayerLoop.Wake(mb);
			return c;
		}

		public T GetComponent<T> ()
		{
			foreach (Component c in components)
				if (c is T found && !c.destroyed)
					return found;
			return default(T);
		}

		public Component GetComponent (Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T> ()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					found.Add(t);
			return found.ToArray();
		}

		public T GetComponentInChildren<T> ()
		{
			if (activeInHierarchy)
			{
				T here = GetComponent<T>();
				if (here != null)
					return here;
			}
			foreach (Transform child in ownTransform.children)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public void SendMessage (string methodName) { Send(methodName, null, false); }
		public void SendMessage (string methodName, object value) { Send(methodName, value, true); }

		void Send (string methodName, object value, bool hasValue)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = c is MonoBehaviour && !c.destroyed ? PlayerLoop.FindMessage(c.GetType(), methodName, hasValue) : null;
				if (m != null)
				{
					received = true;
					PlayerLoop.Invoke((MonoBehaviour)c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
				}
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		internal override string GetName () { return (object)owner != null ? owner.name : base.GetName(); }
		internal override void SetName (string value) { if ((object)owner != null) owner.name = value; else base.SetName(value); }
		internal virtual void Added () { }

		internal override Object Copy ()
		{
			Component c = (Component)base.Copy();
			c.owner = null;
			return c;
		}

		public T GetComponent<T> () { return owner.GetComponent<T>(); }
		public Component GetComponent (Type type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T> () { return owner.GetComponentInChildren<T>(); }
		public void SendMessage (string methodName) { owner.SendMessage(methodName); }
		public void SendMessage (string methodName, object value) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			// This stub only stores the flag and calls no OnEnable or OnDisable, unlike Unity.
			set { isEnabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public static void print (object message) { Debug.Log(message); }
		public Coroutine StartCoroutine (IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal Coroutine () { }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
}
