// Stand-in for Unity's player loop (host-only, not Unity's API): runs frames and drives lifecycle, coroutines and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		sealed class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
			public float until;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static List<Routine> nextFrame = new List<Routine>();
		static List<Routine> endOfFrame = new List<Routine>();
		static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static event Action Resetting;

		public static void Step (float deltaTime = 1f / 60f)
		{
			float dt = deltaTime * Time.timeScale;
			// A zero or negative scaled step is reported as 0.0001 seconds, whereas Unity gives a
			// deltaTime of zero while timeScale is zero.
			Time.deltaTime = dt > 0f ? dt : 0.0001f;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Input.BeginFrame();
			bool started = true;
			while (started)
			{
				started = false;
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour mb && mb.awoken && !mb.started && Running(mb))
					{
						mb.started = true;
						started = true;
						Call(mb, "Start");
					}
				}
			}
			// Only Update, LateUpdate and OnGUI are sent each frame, with no FixedUpdate, OnEnable
			// or OnDisable as Unity would send.
			CallAll("Update");
			ResumeRoutines();
			foreach (Component c in components.ToArray())
				if (c is Animation a && !a.destroyed && a.enabled && a.gameObject.activeInHierarchy)
					a.Advance(Time.deltaTime);
			CallAll("LateUpdate");
			GUI.Drawn.Clear();
			// OnGUI runs once per frame here, while Unity calls it once for each GUI event, such
			// as layout and repaint.
			CallAll("OnGUI");
			List<Routine> ends = endOfFrame;
			endOfFrame = new List<Routine>();
			foreach (Routine r in ends)
				if (Alive(r))
					Advance(r);
			bool destroyed = true;
			while (destroyed)
			{
				destroyed = false;
				List<KeyValuePair<Object, float>> queue = destroyQueue;
				destroyQueue = new List<KeyValuePair<Object, float>>();
				foreach (KeyValuePair<Object, float> item in queue)
				{
					if (item.Value <= Time.time)
					{
						DestroyNow(item.Key);
						destroyed = true;
					}
					else
						destroyQueue.Add(item);
				}
			}
			Input.EndFrame();
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		public static void Run (float seconds)
		{
			int frames = (int)Math.Ceiling(seconds * 60f - 0.001f);
			for (int i = 0; i < frames; i++)
				Step();
		}

		public static void Reset ()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
					c.destroyed = true;
			}
			objects.Clear();
			components.Clear();
			nextFrame.Clear();
			endOfFrame.Clear();
			destroyQueue.Clear();
			Time.time = 0f;
			Time.deltaTime = 1f / 60f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Input.Clear();
			PlayerPrefs.DeleteAll();
			GUI.Clear();
			Resources.Clear();
			LayerMask.Clear();
			Random.InitState(0);
			Material.ClearDefault();
			if (Resetting != null)
				Resetting();
		}

		static bool Running (MonoBehaviour mb) { return !mb.destroyed && mb.isEnabled && mb.gameObject.activeInHierarchy; }

		static void CallAll (string method)
		{
			List<MonoBehaviour> due = new List<MonoBehaviour>();
			foreach (Component c in components)
				if (c is MonoBehaviour mb && mb.started && !mb.destroyed && Find(mb.GetType(), method) != null)
					due.Add(mb);
			foreach (MonoBehaviour mb in due)
			{
				if (Running(mb))
				{
					if (method == "OnGUI")
						GUI.BeginCall();
					Call(mb, method);
				}
			}
		}

		internal static void Wake (MonoBehaviour mb)
		{
			if (!mb.awoken && !mb.destroyed)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
		}

		internal static List<KeyValuePair<GameObject, bool>> ActiveStates (GameObject root)
		{
			List<KeyValuePair<GameObject, bool>> states = new List<KeyValuePair<GameObject, bool>>();
			Collect(root, states);
			return states;
		}

		static void Collect (GameObject g, List<KeyValuePair<GameObject, bool>> states)
		{
			states.Add(new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy));
			foreach (Transform child in g.transform.children)
				Collect(child.gameObject, states);
		}

		internal static void ApplyActivation (List<KeyValuePair<GameObject, bool>> before)
		{
			foreach (KeyValuePair<GameObject, bool> state in before)
			{
				if (state.Value || !state.Key.activeInHierarchy)
					continue;
				foreach (Component c in state.Key.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed)
						Wake(mb);
			}
		}

		internal static MethodInfo Find (Type type, string name)
		{
			(Type, string) key = (type, name);
			if (!methods.TryGetValue(key, out MethodInfo found))
			{
				for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = found;
			}
			return found;
		}

		internal static MethodInfo FindMessage (Type type, string name, bool hasValue)
		{
			(Type, string) key = (type, name + (hasValue ? "(value)" : "()"));
			if (!methods.TryGetValue(key, out MethodInfo found))
			{
				for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						int count = m.GetParameters().Length;
						if (m.Name == name && (count == 0 || (hasValue && count == 1)) && (found == null || count == 1))
							found = m;
					}
				}
				methods[key] = found;
			}
			return found;
		}

		static void Call (MonoBehaviour mb, string method)
		{
			MethodInfo m = Find(mb.GetType(), method);
			if (m != null)
				Invoke(mb, m, null);
		}

		internal static void Invoke (MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine)
					mb.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
			}
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Advance(new Routine { owner = owner, body = routine });
			return new Coroutine();
		}

		static bool Alive (Routine r) { return !r.owner.destroyed && r.owner.gameObject.activeInHierarchy; }

		static void Advance (Routine r)
		{
			try
			{
				if (!r.body.MoveNext())
					return;
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
				return;
			}
			object current = r.body.Current;
			r.frame = Time.frameCount;
			if (current is WaitForEndOfFrame)
				endOfFrame.Add(r);
			else
			{
				// Any yielded value other than WaitForSeconds or WaitForEndOfFrame, a yielded
				// Coroutine included, resumes on the next frame, whereas Unity waits for a nested
				// coroutine to finish.
				r.until = current is WaitForSeconds wait ? Time.time + wait.seconds : float.NegativeInfinity;
				nextFrame.Add(r);
			}
		}

		static void ResumeRoutines ()
		{
			List<Routine> due = new List<Routine>(), waiting = new List<Routine>();
			foreach (Routine r in nextFrame)
				(r.frame < Time.frameCount && Time.time >= r.until ? due : waiting).Add(r);
			nextFrame = waiting;
			foreach (Routine r in due)
				if (Alive(r))
					Advance(r);
		}

		internal static void QueueDestroy (Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void DestroyNow (Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject g)
			{
				if (!g.dying)
				{
					g.dying = true;
					NotifyDestroy(g);
					g.transform.Link(null);
					Mark(g);
				}
			}
			else if (obj is Transform)
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb && mb.awoken)
					Call(mb, "OnDestroy");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else
				obj.destroyed = true;
		}

		static void NotifyDestroy (GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
					Call(mb, "OnDestroy");
			}
			foreach (Transform child in g.transform.children.ToArray())
				if (ReferenceEquals(child.parentTransform, g.transform) && !child.gameObject.destroyed)
					NotifyDestroy(child.gameObject);
		}

		static void Mark (GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.components)
				c.destroyed = true;
			foreach (Transform child in g.transform.children)
				Mark(child.gameObject);
		}
	}
}
