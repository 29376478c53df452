// Stand-in for UnityEngine.Object (the Unity engine is not rebuilt): names, destruction at the end of the
// frame, DontDestroyOnLoad, FindObjectOfType, Instantiate, and Unity's truth test (null or destroyed is false).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0 }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	public class Object
	{
		static int nextId = 1;
		int id = nextId++;
		string _name = "";
		internal bool destroyed;
		/// The game has set this name itself (not the scene, nor the engine on creating or cloning).
		internal bool renamed;

		public virtual string name { get { return _name; } set { _name = value ?? ""; renamed = true; } }
		public HideFlags hideFlags { get; set; }

		internal void Renew() { id = nextId++; destroyed = false; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static implicit operator bool(Object o) { return IsAlive(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !IsAlive(a), bNull = !IsAlive(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !IsAlive(this)); }

		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj) { Engine.QueueDestroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.QueueDestroy(obj, t); }
		public static void DestroyObject(Object obj) { Engine.QueueDestroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Engine.QueueDestroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.AllObjects())
			{
				// When the type is GameObject or a base of it, every registered GameObject is
				// added, inactive ones included, and components are skipped; Unity's
				// FindObjectsOfType leaves inactive objects out.
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && IsAlive(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return Engine.Clone(go, null);
			if (original is Component c) return Engine.Clone(c.gameObject, null).GetComponent(c.GetType());
			throw new ArgumentException("Instantiate: cannot clone " + original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = clone is GameObject g ? g.transform : ((Component)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}
	}
}
