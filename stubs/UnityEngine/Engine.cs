// The stand-in engine's frame loop (the Unity player is not rebuilt): registry of live objects, magic
// methods found by reflection, coroutines in simulated time, destruction at the end of the frame, scene
// loading by name, and blank objects where a scene would have wired one. The player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static readonly List<(string name, bool additive)> pendingLoads = new List<(string, bool)>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<Animation> timedAnimations = new List<Animation>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static Dictionary<string, Type> typesByName;
		static Dictionary<string, Type> scenesByName;
		static HashSet<string> declaredScenes;

		/// Scene names whose script cannot be told from its name: scene name → class name (the player's short table).
		public static readonly Dictionary<string, string> SceneTable = new Dictionary<string, string>();

		/// What scenes held that the engine cannot tell (the player's short table). By "Class.field": for an array,
		/// the number of blank elements ("7"); for an object, its path under the script's object and the components
		/// it held ("hit_box: BoxCollider 400 600", a box of that width and height). By "Class": objects under the
		/// script's object ("a/b: Animation 0.3", several joined by ';', as further objects of a field's object are).
		/// "Animation [clip] N" is an animation whose default clip (named "default" unless named) of N seconds plays
		/// automatically, with events "Function@time(int)" after N. An empty path is the script's own object; any
		/// other object so described holds only the components named (GetComponent adds no blank one), and with a
		/// path ending in '/' only the children named or made at run time (Transform.Find makes no blank ones under
		/// it). A field's object whose path ends in ".prefab" ("card.prefab: Card") is a prefab, kept out of the
		/// scene (its scripts wake only in the copies made by Instantiate); further objects under it follow after ';'
		/// ("card.prefab: Card; move: UISprite"). "Type.member = a, b" after a path sets a serialized value (an object
		/// by its path under the prefab, else under the script's object; an empty path is that object itself). An
		/// array whose entry is not a count holds the objects so described, separated by '|'. Other arrays are
		/// empty, other objects blank.
		public static readonly Dictionary<string, string> Wiring = new Dictionary<string, string>();

		/// The object a path names, for a message's text argument where its handler takes a GameObject (the player's paths).
		public static Func<string, GameObject> FindObject = GameObject.Find;

		/// Makes the objects every scene holds besides its own (the player's UI root); run on each LoadLevel.
		public static Action SceneSetup;

		/// Every level asked for through Application.LoadLevel / LoadLevelAdditive, in order.
		public static readonly List<string> LevelRequests = new List<string>();

		/// Every line logged through Debug, in order (the tests read it).
		public static readonly List<string> Log = new List<string>();

		public static int FrameCount { get; private set; }

		class InvokeEntry { public MonoBehaviour target; public string method; public float at; }

		/// Destroys every object and forgets all state: a fresh start (tests call it between cases).
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList())
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			pendingLoads.Clear();
			invokes.Clear();
			timedAnimations.Clear();
			Log.Clear();
			LevelRequests.Clear();
			FrameCount = 0;
			Time.time = 0f;
			Application.loadedLevelName = "";
			Input.EndFrame();
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Unregister(GameObject root)
		{
			foreach (GameObject g in root.transform.SelfAndDescendants().ToList()) objects.Remove(g);
		}

		internal static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.destroyed).ToList(); }

		internal static IEnumerable<GameObject> RootObjects() { return AllObjects().Where(g => g.transform.parentRaw == null); }

		public static IEnumerable<GameObject> Roots() { return RootObjects(); }

		internal static void WriteLog(string kind, object message)
		{
			string line = "[" + kind + "] " + message;
			Log.Add(line);
			Console.WriteLine(line);
		}

		internal static void ReportException(Exception e, string where)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			WriteLog("error", e.GetType().Name + ": " + e.Message + " (in " + where + ")\n" + e.StackTrace);
		}

		// ---- types and scenes -----------------------------------------------------------------

		static IEnumerable<Type> AllTypes()
		{
			try { Assembly.Load("Game"); } catch (Exception) { }
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				string n = a.GetName().Name;
				if (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n == "netstandard" || n == "mscorlib") continue;
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types) yield return t;
			}
		}

		internal static Type FindType(string className)
		{
			if (typesByName == null)
			{
				typesByName = new Dictionary<string, Type>();
				foreach (Type t in AllTypes())
					if (typeof(Component).IsAssignableFrom(t) && !typesByName.ContainsKey(t.Name)) typesByName[t.Name] = t;
			}
			typesByName.TryGetValue(className, out Type found);
			return found;
		}

		static string SnakeCase(string name)
		{
			var sb = new StringBuilder();
			foreach (char ch in name)
			{
				if (char.IsUpper(ch)) { if (sb.Length > 0) sb.Append('_'); sb.Append(char.ToLowerInvariant(ch)); }
				else sb.Append(ch);
			}
			return sb.ToString();
		}

		/// The class a scene of that name holds: its SCENE_NAME / GADGET_SCENE_NAME constant, else its
		/// name in snake case, else the player's short table.
		public static Type FindSceneType(string sceneName)
		{
			if (scenesByName == null)
			{
				scenesByName = new Dictionary<string, Type>();
				declaredScenes = new HashSet<string>();
				var bySnake = new Dictionary<string, Type>();
				foreach (Type t in AllTypes())
				{
					if (!typeof(MonoBehaviour).IsAssignableFrom(t) || t.IsAbstract) continue;
					foreach (string field in new[] { "SCENE_NAME", "GADGET_SCENE_NAME" })
					{
						FieldInfo f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
						if (f != null && f.FieldType == typeof(string) && f.GetValue(null) is string s && declaredScenes.Add(s)) scenesByName[s] = t;
					}
					bySnake[SnakeCase(t.Name)] = t;
				}
				foreach (var kv in bySnake) if (!scenesByName.ContainsKey(kv.Key)) scenesByName[kv.Key] = kv.Value;
			}
			if (scenesByName.TryGetValue(sceneName, out Type type)) return type;
			if (SceneTable.TryGetValue(sceneName, out string className)) return FindType(className);
			return null;
		}

		/// True for a name that a scene class declares (SCENE_NAME / GADGET_SCENE_NAME).
		public static bool IsSceneName(string name)
		{
			FindSceneType(name);
			return declaredScenes.Contains(name);
		}

		internal static void QueueLoad(string name, bool additive)
		{
			LevelRequests.Add(name);
			pendingLoads.Add((name, additive));
		}

		public static bool IsLoading { get { return pendingLoads.Count > 0; } }

		static void DoLoad(string name, bool additive)
		{
			Type type = FindSceneType(name);
			if (type == null)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject root in RootObjects().ToList())
					if (!root.keepOnLoad) DestroyNow(root);
				SceneSetup?.Invoke();
			}
			Application.loadedLevelName = name;
			// The scene's root, holding the object with the scene's script, both named after the scene.
			var sceneRoot = new GameObject(name);
			var go = new GameObject(name);
			go.transform.SetParent(sceneRoot.transform);
			go.AddComponent(type);
		}

		// ---- components -----------------------------------------------------------------------

		internal static bool IsOutsideType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

		internal static Component GetOrBlank(GameObject go, Type type)
		{
			Component found = go.FindComponent(type);
			if (found != null) return found;
			if (IsOutsideType(type) && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !go.destroyed && !go.described)
				return go.AddComponent(type);
			return null;
		}

		internal static void OnComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			if (!IsOutsideType(c.GetType())) FillBlankFields(mb);
			if (c.gameObject.activeInHierarchy) Awaken(mb);
		}

		static void FillBlankFields(MonoBehaviour mb)
		{
			if (Wiring.TryGetValue(mb.GetType().Name, out string held))
				foreach (string part in held.Split(';')) Wired(mb, part);
			for (Type t = mb.GetType(); t != null && !IsOutsideType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.IsInitOnly) continue;
					Type ft = f.FieldType;
					// Unity's serializer never leaves an array or list field null: an empty one stands in.
					if ((ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) && (f.GetValue(mb) == null || ft.IsArray && Wiring.ContainsKey(t.Name + "." + f.Name)))
					{
						f.SetValue(mb, ft.IsArray ? BlankArray(mb, t.Name, f.Name, ft.GetElementType()) : Activator.CreateInstance(ft));
						continue;
					}
					bool isGo = ft == typeof(GameObject);
					bool isComp = typeof(Component).IsAssignableFrom(ft) && (IsOutsideType(ft) || Wiring.ContainsKey(t.Name + "." + f.Name)) && !ft.IsAbstract;
					if (!isGo && !isComp) continue;
					if (f.GetValue(mb) is Object existing && existing) continue;
					GameObject child = Wiring.TryGetValue(t.Name + "." + f.Name, out string wired) ? Wired(mb, wired) : null;
					if (child == null)
					{
						child = new GameObject(f.Name);
						child.transform.SetParent(mb.transform);
					}
					object value = child;
					if (ft == typeof(Transform)) value = child.transform;
					else if (isComp) value = child.FindComponent(ft) ?? child.AddComponent(ft);
					f.SetValue(mb, value);
				}
			}
		}

		static Array BlankArray(MonoBehaviour mb, string className, string field, Type et)
		{
			Wiring.TryGetValue(className + "." + field, out string count);
			string[] described = count == null || int.TryParse(count, out _) ? null : count.Split('|');
			int n = described?.Length ?? (count == null ? 0 : int.Parse(count));
			Array a = Array.CreateInstance(et, n);
			for (int i = 0; i < n; i++)
			{
				GameObject child = described != null ? Wired(mb, described[i]) : new GameObject(field + i);
				if (described == null) child.transform.SetParent(mb.transform);
				a.SetValue(et == typeof(GameObject) ? child : et == typeof(Transform) ? child.transform : (object)(child.FindComponent(et) ?? child.AddComponent(et)), i);
			}
			return a;
		}

		static GameObject Wired(MonoBehaviour mb, string description)
		{
			string[] objects = description.Split(';');
			string head = objects[0].Split(':')[0].Trim();
			if (!head.EndsWith(".prefab"))
			{
				GameObject first = Wired(mb.transform, objects[0], mb.gameObject);
				foreach (string part in objects.Skip(1)) Wired(mb.transform, part, mb.gameObject);
				return first;
			}
			// A prefab: built inactive, then taken out of the scene, as Prefabs.Build does.
			var prefab = new GameObject(head.Substring(0, head.Length - ".prefab".Length));
			prefab.SetActiveQuiet(false);
			foreach (string part in objects) Wired(prefab.transform, part == objects[0] ? part.Substring(part.IndexOf(head) + head.Length) : part, prefab);
			prefab.described = true;
			Unregister(prefab);
			prefab.SetActiveQuiet(true);
			return prefab;
		}

		/// One object under a script's object or a prefab (root: where an object value's path starts).
		static GameObject Wired(Transform under, string description, GameObject root)
		{
			string[] parts = description.Split(new[] { ':' }, 2);
			string path = parts[0].Trim();
			GameObject go = under.Make(path.TrimEnd('/'), false).gameObject;
			go.described = path.Length > 0;
			go.childrenDescribed = path.EndsWith("/");
			if (parts.Length > 1 && parts[1].Contains('=')) Prefabs.SetMember(root.name, go, parts[1], root);
			else if (parts.Length > 1)
				foreach (string[] type in parts[1].Split(',').Select(x => x.Trim().Split(' ')).Where(x => x[0].Length > 0))
				{
					Component c = go.FindComponent(FindType(type[0])) ?? go.AddComponent(type[0]);
					bool named = type.Length > 1 && !float.TryParse(type[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
					float[] args = type.Skip(named ? 2 : 1).TakeWhile(x => !x.Contains('@'))
						.Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
					if (c is Animation anim && args.Length > 0)
					{
						anim.clip = new AnimationClip { name = named ? type[1] : "default", length = args[0] };
						foreach (string e in type.Where(x => x.Contains('@')))
						{
							// "Function@time(int)"
							string[] ev = e.Split('@', '(', ')');
							anim.clip.events.Add((float.Parse(ev[1], CultureInfo.InvariantCulture), ev[0], int.Parse(ev[2])));
						}
						anim.AutoPlay();
					}
					if (c is BoxCollider box && args.Length > 1) box.size = new Vector3(args[0], args[1], 1f);
				}
			return go;
		}

		/// An animation playing a clip with events: its events are fired each frame (Animation.FireEvents).
		internal static void Timed(Animation anim) { if (!timedAnimations.Contains(anim)) timedAnimations.Add(anim); }

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			CallMagic(mb, "Awake");
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) CallMagic(mb, "OnEnable");
		}

		internal static void OnActivated(GameObject go)
		{
			foreach (GameObject g in go.transform.SelfAndDescendants().ToList())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Animation anim in g.components.OfType<Animation>()) anim.AutoPlay();
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (!mb.awoken) Awaken(mb);
					else if (mb.enabled) CallMagic(mb, "OnEnable");
				}
			}
		}

		internal static void OnDeactivated(GameObject go)
		{
			foreach (GameObject g in go.transform.SelfAndDescendants().ToList())
			{
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (mb.awoken && mb.enabled) CallMagic(mb, "OnDisable");
					StopCoroutines(mb, null);
				}
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
			MethodInfo found = null;
			for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (argCount >= 0 ? n == argCount : n <= 1) { found = m; break; }
				}
			}
			methodCache[key] = found;
			return found;
		}

		/// Calls a Unity message (Awake, Start, OnDestroy …) whatever its access; a coroutine result is started.
		internal static bool CallMagic(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(mb, args.Length == 0 ? null : args);
				if (result is IEnumerator e) StartCoroutine(mb, e, null);
			}
			catch (Exception e) { ReportException(e, mb.GetType().Name + "." + name); }
			return true;
		}

		internal static bool Send(GameObject go, string methodName, object value)
		{
			bool any = false;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), methodName, -1);
				if (m == null) continue;
				any = true;
				try
				{
					object[] args = null;
					if (m.GetParameters().Length == 1)
					{
						Type pt = m.GetParameters()[0].ParameterType;
						object v = value;
						if (v is string path && pt == typeof(GameObject)) v = FindObject(path);
						if (v != null && !pt.IsInstanceOfType(v) && v is IConvertible) v = Convert.ChangeType(v, pt);
						if (v == null && pt.IsValueType) v = Activator.CreateInstance(pt);
						args = new[] { v };
					}
					object result = m.Invoke(mb, args);
					if (result is IEnumerator e) StartCoroutine(mb, e, null);
				}
				catch (Exception e) { ReportException(e, mb.GetType().Name + "." + methodName); }
			}
			return any;
		}

		// ---- destruction ----------------------------------------------------------------------

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (!Object.IsAlive(obj)) return;
			destroyQueue.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			if (obj is GameObject go)
			{
				foreach (GameObject g in go.transform.SelfAndDescendants().ToList().AsEnumerable().Reverse())
				{
					foreach (Component c in g.components.ToList())
					{
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
						{
							if (mb.enabled && g.activeInHierarchy) CallMagic(mb, "OnDisable");
							CallMagic(mb, "OnDestroy");
						}
						c.destroyed = true;
						if (c is MonoBehaviour m2) StopCoroutines(m2, null);
					}
					g.destroyed = true;
					objects.Remove(g);
				}
				if (go.transform.parentRaw != null) go.transform.parentRaw.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour mb)
				{
					if (mb.awoken) CallMagic(mb, "OnDestroy");
					StopCoroutines(mb, null);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		// ---- cloning --------------------------------------------------------------------------

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static GameObject Clone(GameObject source, Transform parent)
		{
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, map);
			root.name = source.name + "(Clone)";
			root.renamed = false;
			foreach (Object clone in map.Values)
			{
				if (!(clone is Component c) || c is Transform) continue;
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly) continue;
						object v = f.GetValue(c);
						if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
						// An array of objects is the copy's own, pointing at the copy's objects too.
						else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
						{
							var own = (Array)a.Clone();
							for (int i = 0; i < own.Length; i++)
								if (own.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) own.SetValue(m, i);
							f.SetValue(c, own);
						}
					}
			}
			if (parent != null) root.transform.SetParent(parent);
			if (root.activeInHierarchy) OnActivated(root);
			return root;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name);
			copy.SetActiveQuiet(source.activeSelf);
			copy.tag = source.tag;
			copy.described = source.described;
			copy.childrenDescribed = source.childrenDescribed;
			copy.layer = source.layer;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var cc = (Component)memberwiseClone.Invoke(c, null);
				cc.Renew();
				cc.Attach(copy);
				if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children.ToList())
			{
				if (child.destroyed) continue;
				GameObject cchild = CloneTree(child.gameObject, map);
				cchild.transform.parentRaw = copy.transform;
				copy.transform.children.Add(cchild.transform);
			}
			return copy;
		}

		// ---- coroutines -----------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive! (" + owner.GetType().Name + ")");
				return null;
			}
			var co = new Coroutine { owner = owner, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner && (methodName == null || co.methodName == methodName)) co.stopped = true;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingOn;
			if (co.atEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (w)
			{
				case null: return co.lastFrame < FrameCount;
				case WaitForSeconds s: return Time.time >= s.until;
				case Coroutine c: return c.done;
				case WWW www: return www.isDone;
				case AsyncOperation op: return op.isDone;
				default: return co.lastFrame < FrameCount;
			}
		}

		static void Advance(Coroutine co)
		{
			co.waitingOn = null;
			co.atEndOfFrame = false;
			co.lastFrame = FrameCount;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					ReportException(e, "coroutine of " + co.owner.GetType().Name);
					co.stopped = true;
					return;
				}
				if (!more) { co.stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested && !(cur is Coroutine)) { co.stack.Push(nested); continue; }
				if (cur is WaitForEndOfFrame) co.atEndOfFrame = true;
				else if (cur is WaitForSeconds w) { if (w.until < 0) w.until = Time.time + w.seconds; co.waitingOn = w; }
				else if (cur is Coroutine || cur is WWW || cur is AsyncOperation) co.waitingOn = cur;
				return;
			}
			co.done = true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			var resumed = new HashSet<Coroutine>();
			bool progress = true;
			while (progress)
			{
				progress = false;
				foreach (Coroutine co in coroutines.ToList())
				{
					if (co.done || co.stopped || resumed.Contains(co)) continue;
					if (!Object.IsAlive(co.owner) || !co.owner.gameObject.activeInHierarchy) { co.stopped = true; continue; }
					if (!Ready(co, endOfFrame)) continue;
					resumed.Add(co);
					Advance(co);
					progress = true;
				}
			}
			coroutines.RemoveAll(c => c.done || c.stopped);
		}

		// ---- Invoke ---------------------------------------------------------------------------

		internal static void Invoke(MonoBehaviour mb, string method, float time)
		{
			invokes.Add(new InvokeEntry { target = mb, method = method, at = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return invokes.Any(i => i.target == (object)mb && i.method == method);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.ToList())
			{
				if (!Object.IsAlive(i.target)) { invokes.Remove(i); continue; }
				if (Time.time < i.at) continue;
				invokes.Remove(i);
				CallMagic(i.target, i.method);
			}
		}

		// ---- the frame ------------------------------------------------------------------------

		static IEnumerable<MonoBehaviour> LiveBehaviours()
		{
			foreach (GameObject go in objects.ToList())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					if (!mb.destroyed && mb.enabled && mb.awoken) yield return mb;
			}
		}

		/// Runs one frame: Start, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, destruction,
		/// then the levels loaded during the frame.
		public static void Step()
		{
			FrameCount++;
			Time.time = FrameCount / 60f;
			foreach (MonoBehaviour mb in LiveBehaviours().ToList())
			{
				if (mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				CallMagic(mb, "Start");
			}
			foreach (MonoBehaviour mb in LiveBehaviours().ToList())
				if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) CallMagic(mb, "Update");
			timedAnimations.RemoveAll(a => !Object.IsAlive(a));
			foreach (Animation anim in timedAnimations.ToList()) if (anim.gameObject.activeInHierarchy) anim.FireEvents();
			RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour mb in LiveBehaviours().ToList())
				if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) CallMagic(mb, "LateUpdate");
			foreach (MonoBehaviour mb in LiveBehaviours().ToList())
				if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) CallMagic(mb, "OnGUI");
			RunCoroutines(true);
			foreach (var d in destroyQueue.ToList())
			{
				if (d.at > Time.time) continue;
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
			var loads = pendingLoads.ToList();
			pendingLoads.Clear();
			foreach (var l in loads) DoLoad(l.name, l.additive);
			Input.EndFrame();
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Step(); }

		/// Runs frames for that many simulated seconds.
		public static void Wait(float seconds) { Frames((int)Math.Ceiling(seconds * 60f)); }

		public static void Quit()
		{
			foreach (MonoBehaviour mb in LiveBehaviours().ToList()) CallMagic(mb, "OnApplicationQuit");
		}
	}
}
