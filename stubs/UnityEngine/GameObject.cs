// Stand-in for UnityEngine.GameObject: name, tag, active state, components, SendMessage, Find by name or tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool blank;
		internal bool described, childrenDescribed;
		bool _activeSelf = true;
		Transform _transform;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			renamed = false;
			_transform = new Transform();
			_transform.Attach(this);
			components.Add(_transform);
			Engine.Register(this);
		}

		public GameObject(string name, params Type[] types) : this(name)
		{
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t.parentRaw)
					if (!t.gameObject._activeSelf) return false;
				return !destroyed;
			}
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		internal void SetActiveQuiet(bool value) { _activeSelf = value; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			if (!before && activeInHierarchy) Engine.OnActivated(this);
			else if (before && !activeInHierarchy) Engine.OnDeactivated(this);
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: class '" + className + "' not found");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return _transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			Engine.OnComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type) { return Engine.GetOrBlank(this, type); }
		public T GetComponent<T>() where T : class { return Engine.GetOrBlank(this, typeof(T)) as T; }

		public Component GetComponent(string typeName)
		{
			return components.FirstOrDefault(c => IsAlive(c) && c.GetType().Name == typeName);
		}

		internal Component FindComponent(Type type)
		{
			return components.FirstOrDefault(c => IsAlive(c) && type.IsInstanceOfType(c));
		}

		public T GetComponentInChildren<T>() where T : class { return (T)(object)GetComponentInChildren(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			foreach (GameObject go in transform.SelfAndDescendants())
			{
				if (!go.activeInHierarchy) continue;
				Component c = go.FindComponent(type);
				if (c != null) return c;
			}
			return Engine.IsOutsideType(type) ? Engine.GetOrBlank(this, type) : null;
		}

		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			var list = new List<T>();
			foreach (GameObject go in transform.SelfAndDescendants())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is T t && IsAlive(c)) list.Add(t);
			}
			return list.ToArray();
		}

		public T[] GetComponents<T>() where T : class
		{
			return components.Where(c => IsAlive(c)).OfType<T>().ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (GameObject go in transform.SelfAndDescendants().ToList())
				if (go.activeInHierarchy) any |= Engine.Send(go, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string rootName = path.Split('/')[0];
				foreach (GameObject root in Engine.RootObjects())
				{
					if (root.name != rootName || !root.activeInHierarchy) continue;
					Transform t = root.transform.FindExisting(path.Substring(rootName.Length).TrimStart('/'));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// Any tag, even one never defined, just gives the first active match or null in this
			// stub; Unity throws for a tag that is not defined.
			return Engine.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

	}
}
