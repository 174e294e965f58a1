// Stand-in for Unity's Object (UnityEngine): names, destroyed objects equal null, Instantiate copies a hierarchy and remaps references, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		string objectName = string.Empty;
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName () { return objectName; }
		internal virtual void SetName (string value) { objectName = value; }

		public static bool operator == (Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object exists) { return (object)exists != null && !exists.destroyed; }
		public override bool Equals (object other) { return other == null ? destroyed : other is Object o && this == o; }
		public override int GetHashCode () { return id; }
		public override string ToString () { return name + " (" + GetType().FullName + ")"; }

		internal virtual Object Copy ()
		{
			Object copy = (Object)MemberwiseClone();
			copy.id = ++lastId;
			copy.destroyed = false;
			return copy;
		}

		public static Object Instantiate (Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, true, position, rotation);
		}

		public static void Destroy (Object obj) { Destroy(obj, 0f); }

		public static void Destroy (Object obj, float t)
		{
			if ((object)obj != null)
				PlayerLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate (Object obj)
		{
			if ((object)obj != null)
				PlayerLoop.DestroyNow(obj);
		}

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject g in PlayerLoop.objects)
				if (g is T t && g.activeInHierarchy)
					found.Add(t);
			foreach (Component c in PlayerLoop.components)
				if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy)
					found.Add(t);
			return found.ToArray();
		}

		static Object Clone (Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (original is Component component)
				source = component.gameObject;
			if ((object)source == null)
			{
				Object copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> order = new List<Component>();
			GameObject root = CloneTree(source, null, map, order);
			root.name = source.name + "(Clone)";
			root.transform.lp = placed ? position : source.transform.position;
			root.transform.lr = placed ? rotation : source.transform.rotation;
			foreach (Component c in order)
			{
				if (c is MonoBehaviour)
				{
					CopyFields(c, map[c], map, 0);
					((Behaviour)map[c]).isEnabled = ((Behaviour)c).isEnabled;
				}
			}
			foreach (Component c in order)
				if (map[c] is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
					PlayerLoop.Wake(mb);
			return original is Component ? map[original] : root;
		}

		static GameObject CloneTree (GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> order)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = source.active;
			copy.layer = source.layer;
			Transform from = source.transform, to = copy.transform;
			to.lp = from.lp;
			to.lr = from.lr;
			to.ls = from.ls;
			to.Link(parent);
			map[source] = copy;
			map[from] = to;
			foreach (Component c in source.components.ToArray())
			{
				if (c is Transform || c.destroyed)
					continue;
				Component made = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType(), true) : (Component)c.Copy();
				copy.Attach(made);
				map[c] = made;
				order.Add(c);
			}
			foreach (Transform child in from.children.ToArray())
				CloneTree(child.gameObject, to, map, order);
			return copy;
		}

		static void CopyFields (object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
			}
		}

		static bool Serialized (Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Element(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine"))
				return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !(t.Namespace ?? string.Empty).StartsWith("System");
		}

		static bool Element (Type t) { return !t.IsArray && !t.IsGenericType && Serialized(t); }

		static object CopyValue (object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a plain serializable class stays null in the clone, whereas Unity's
			// serializer gives the clone a new empty instance.
			if (value == null)
				return null;
			if (value is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			// The value is copied by its runtime type, so a subclass held in a base-typed field
			// keeps its subclass; Unity serializes such a field by its declared type.
			Type t = value.GetType();
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list)
					copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			// Past seven levels of nested plain objects the clone shares the original's instance,
			// while Unity's serializer stops at a depth of ten.
			if (t.IsPrimitive || t.IsEnum || value is string || t.Namespace == "UnityEngine" || depth >= 7)
				return value;
			object made = t.IsValueType ? value : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(value, made, map, depth + 1);
			return made;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
