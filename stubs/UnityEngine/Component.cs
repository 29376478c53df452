// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: component access, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject _gameObject;

		internal void Attach(GameObject go) { _gameObject = go; }

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

		public Collider collider { get { return gameObject.GetComponent<Collider>(); } }
		public Animation animation { get { return gameObject.GetComponent<Animation>(); } }
		public Camera camera { get { return gameObject.GetComponent<Camera>(); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string typeName) { return gameObject.GetComponent(typeName); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
					Engine.CallMagic(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }

		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentRaw;
		internal readonly List<Transform> children = new List<Transform>();

		public const int BlankFamilySize = 20;

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			// Only the parent's position is added, so the parent's rotation and scale are ignored.
			// In Unity, position is the full world position.
			get { return parentRaw == null ? localPosition : parentRaw.position + localPosition; }
			set { localPosition = parentRaw == null ? value : value - parentRaw.position; }
		}

		/// <summary>
		/// Here rotation and eulerAngles are the local rotation. In Unity they are the world
		/// rotation, with every parent's rotation included.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Transform parent
		{
			get { return parentRaw; }
			set { SetParent(value); }
		}

		public void SetParent(Transform value)
		{
			if (parentRaw == value) return;
			bool before = gameObject.activeInHierarchy;
			if (parentRaw != null) parentRaw.children.Remove(this);
			parentRaw = value;
			if (value != null) value.children.Add(this);
			bool after = gameObject.activeInHierarchy;
			if (!before && after) Engine.OnActivated(gameObject);
			else if (before && !after) Engine.OnDeactivated(gameObject);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentRaw != null) t = t.parentRaw;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// Finds a child by path "a/b". A missing path makes blank children, as the scene would have held them,
		/// except under an object whose description says it holds only the children named (see Engine.Wiring),
		/// and except a child named like a scene: that object only comes from loading its scene. Of a numbered
		/// family ("slot_0000", "slot_0001" …) at most BlankFamilySize are made, and none numbered like a child the
		/// game renamed (one of the game's own numbered copies), so a search that runs until a number is missing ends.
		public Transform Find(string path)
		{
			Transform t = FindExisting(path);
			if (t != null || string.IsNullOrEmpty(path)) return t;
			return Make(path, true);
		}

		internal Transform Make(string path, bool stopAtDescribed)
		{
			Transform cur = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = cur.children.FirstOrDefault(c => IsAlive(c) && c.name == part);
				if (next == null)
				{
					if (stopAtDescribed && (cur.gameObject.childrenDescribed || Engine.IsSceneName(part))) return null;
					string family = Regex.Replace(part, "[0-9]+", "#");
					if (family != part && cur.children.Count(c => IsAlive(c) && c.gameObject.blank && Regex.Replace(c.name, "[0-9]+", "#") == family) >= BlankFamilySize) return null;
					if (cur.children.Any(c => IsAlive(c) && c.gameObject.renamed && NumberedAlike(c.name, part))) return null;
					var go = new GameObject(part) { blank = true };
					go.transform.SetParent(cur);
					next = go.transform;
				}
				cur = next;
			}
			return cur;
		}

		public Transform FindChild(string path) { return Find(path); }

		static bool NumberedAlike(string a, string b)
		{
			if (a.Length != b.Length || !a.Any(char.IsDigit)) return false;
			for (int i = 0; i < a.Length; i++)
				if (a[i] != b[i] && !(char.IsDigit(a[i]) && char.IsDigit(b[i]))) return false;
			return true;
		}

		internal Transform FindExisting(string path)
		{
			if (string.IsNullOrEmpty(path)) return this;
			Transform cur = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				cur = cur.children.FirstOrDefault(c => IsAlive(c) && c.name == part);
				if (cur == null) return null;
			}
			return cur;
		}

		/// <summary>
		/// Only this object's local rotation turns the direction. Unity uses the world rotation,
		/// parents included.
		/// </summary>
		public Vector3 TransformDirection(Vector3 direction) { return localRotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(localRotation) * direction; }

		public IEnumerator GetEnumerator() { return children.Where(c => IsAlive(c)).ToList().GetEnumerator(); }

		internal IEnumerable<GameObject> SelfAndDescendants()
		{
			yield return gameObject;
			foreach (Transform c in children.ToList())
			{
				if (!IsAlive(c)) continue;
				foreach (GameObject g in c.SelfAndDescendants()) yield return g;
			}
		}
	}
}
