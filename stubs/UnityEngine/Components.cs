// Stand-ins for the engine's built-in components (Animation, colliders, Camera, ParticleSystem), Physics,
// Material/Shader and the immediate-mode GUI (nothing is drawn: a button is pressed only by the player's command).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		/// Animation events: at that time the function is sent to the animation's object with the int.
		internal readonly List<(float at, string function, int arg)> events = new List<(float, string, int)>();
	}

	public sealed class AnimationState
	{
		public string name { get; internal set; }
		public float length { get; set; }
		public float time { get; set; }
		public bool enabled { get; set; }
	}

	/// A legacy animation with no clips: playing a clip that it lacks finishes at once; clips added with
	/// AddClip, and a default clip, play for their length in simulated time.
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationState playing;
		float endsAt;

		public bool playAutomatically { get; set; } = true;
		public AnimationClip clip { get; set; }

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { name = newName, length = clip != null ? clip.length : 0f });
		}

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

		public bool Play() { return playing != null ? Play(playing.name) : states.Count > 0 && Play(states[0].name); }

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) { playing = null; return false; }
			playing = s;
			endsAt = Time.time + s.length;
			return true;
		}

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			Play(animation);
			return this[animation];
		}

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }

		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing != null && playing.name == name) playing = null; }

		public bool isPlaying
		{
			get
			{
				if (playing != null && Time.time >= endsAt) playing = null;
				return playing != null;
			}
		}

		public bool IsPlaying(string name) { return isPlaying && playing.name == name; }

		public void Sample() { }

		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }

		/// Unity plays the default clip when the object becomes active, if playAutomatically.
		internal void AutoPlay()
		{
			if (!playAutomatically || clip == null || !gameObject.activeInHierarchy) return;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			Play(clip.name);
			eventsFrom = Time.time;
			eventsFired = 0;
			if (clip.events.Count > 0) Engine.Timed(this);
		}

		float eventsFrom;
		int eventsFired;

		/// Each frame: the default clip's events whose time has come, in order.
		internal void FireEvents()
		{
			if (clip == null || playing == null || playing.name != clip.name) return;
			while (eventsFired < clip.events.Count && eventsFrom + clip.events[eventsFired].at <= Time.time)
			{
				var e = clip.events[eventsFired++];
				gameObject.SendMessage(e.function, e.arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}


	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool Contains(Vector3 p) { return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }

		internal override bool Contains(Vector3 p)
		{
			Bounds b = bounds;
			return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds { get { return new Bounds(transform.position + center, Vector3.one * radius * 2); } }

		internal override bool Contains(Vector3 p)
		{
			Vector3 c = transform.position + center;
			return new Vector2(p.x - c.x, p.y - c.y).magnitude <= radius;
		}
	}

	/// An orthographic camera that maps a screen point to the same x, y in the world.
	public class Camera : Behaviour
	{
		public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); } }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public float depth { get; set; }

		public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, -1000f), Vector3.forward); }
	}

	public static class Physics
	{
		/// The nearest enabled collider, on an active object, whose extent holds the ray's x, y.
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Collider c in go.components.OfType<Collider>())
				{
					if (c.destroyed || !c.enabled || !c.Contains(ray.origin)) continue;
					float d = c.bounds.center.z - ray.origin.z;
					if (hit.collider == null || d < hit.distance)
						hit = new RaycastHit { collider = c, distance = d, point = new Vector3(ray.origin.x, ray.origin.y, c.transform.position.z) };
				}
			}
			return hit.collider != null;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit); }
	}

	/// Plays once for its duration (Unity's default 5 s, not looping) in simulated time.
	public sealed class ParticleSystem : Component
	{
		const float duration = 5f;
		bool playing;
		float endsAt;
		public void Play() { playing = true; endsAt = Time.time + duration; }
		public void Stop() { playing = false; }
		public void Clear() { }
		public bool isPlaying { get { return playing && Time.time < endsAt; } }
	}

	public sealed class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; } = new Material();
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public sealed class GUIStyle
	{
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { if (other != null) { alignment = other.alignment; wordWrap = other.wordWrap; fontSize = other.fontSize; } }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public int fontSize { get; set; }
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle label { get; set; } = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	/// Immediate-mode GUI: nothing is drawn; a button reports a press once after Press(its text) (the player's command).
	public class GUI
	{
		static string pressed;

		/// The button with that text reports a press the next time it is drawn.
		public static void Press(string text) { pressed = text; }

		/// True while a press waits for its button.
		public static bool PressPending { get { return pressed != null; } }

		internal static bool Pressed(string text)
		{
			if (text != pressed) return false;
			pressed = null;
			return true;
		}

		public static GUISkin skin { get; set; } = new GUISkin();
		public static bool Button(Rect position, string text, GUIStyle style) { return Pressed(text); }
	}

	public class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
	}

	/// JNI stand-in: there is no Android runtime, so every call fails as it would off the device.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		protected readonly string className;
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			throw new Exception("AndroidJavaObject: no Java runtime for " + className + "." + methodName);
		}
		public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			throw new Exception("AndroidJavaObject: no Java runtime for " + className + "." + fieldName);
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
