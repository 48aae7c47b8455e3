// Stand-in for the Unity engine: only the members that src/ calls and what the example needs to
// play host. No rendering and no physics simulation: nothing moves by itself, the host moves
// bodies, reports contacts and runs frames with Engine.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		internal bool destroyed, keepOnLoad;

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		// A destroyed object equals null, as in the engine.
		public static bool operator ==(Object a, Object b) { return (a || b) ? ReferenceEquals(a, b) : true; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		/// <summary>
		/// Clones the GameObject with its children and components. Fields that point inside the
		/// copied hierarchy are pointed at the copies.
		/// </summary>
		public static Object Instantiate(Object original) {
			var map = new Dictionary<Object, Object>();
			foreach (GameObject go in ((GameObject)original).Tree()) {
				// The copy keeps the original's name, unlike Unity, which adds "(Clone)". Any
				// argument that is not a GameObject throws here.
				var copy = (GameObject)go.MemberwiseClone();
				map[go] = copy;
				Engine.objects.Add(copy);
				foreach (Component c in go.components) map[c] = (Object)c.MemberwiseClone();
			}
			foreach (Object o in map.Values) {
				for (Type t = o.GetType(); t != typeof(object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						f.SetValue(o, Remap(f.GetValue(o), map));
					}
				}
			}
			foreach (Object o in map.Values) {
				if (o is MonoBehaviour b && b.gameObject.activeInHierarchy) Engine.Awaken(b);
			}
			return map[original];
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is IList list && (v is Array || v.GetType().IsGenericType)) {
				IList copy = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType());
				for (int i = 0; i < list.Count; i++) {
					if (v is Array) copy[i] = Remap(list[i], map); else copy.Add(Remap(list[i], map));
				}
				return copy;
			}
			return v;
		}

		/// <summary>
		/// Destruction is immediate and no OnDestroy is called, unlike Unity, which destroys at the
		/// end of the frame. A component argument throws.
		/// </summary>
		public static void Destroy(Object o) {
			var go = (GameObject)o;
			foreach (GameObject g in go.Tree()) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
				Engine.objects.Remove(g);
			}
			go.transform.parent = null;
		}

		public static void DontDestroyOnLoad(Object o) { o.keepOnLoad = true; }
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public Transform transform;
		internal bool active = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// No OnEnable or OnDisable runs, unlike Unity.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		/// <summary>
		/// Awake is not called here, unlike Unity, where AddComponent on an active object runs
		/// Awake at once; here it waits for the next Engine.Frame.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() {
			var c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }

		/// <summary>Calls the method on every MonoBehaviour of this object, as the engine's messages do.</summary>
		public void SendMessage(string methodName, object value) {
			// A method no behaviour has is silently skipped, unlike Unity, which by default logs
			// an error when a message has no receiver.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) Engine.Call(b, methodName, value);
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		/// <summary>
		/// A tag that is not defined gives an empty array, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		internal IEnumerable<GameObject> Tree() {
			return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class Transform : Component {
		public Vector3 localPosition;
		Transform parentTr;
		internal List<Transform> children = new List<Transform>();

		public Vector3 position {
			get { return parentTr == null ? localPosition : parentTr.position + localPosition; }
			set { localPosition = parentTr == null ? value : value - parentTr.position; }
		}

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent {
			get { return parentTr; }
			set {
				Vector3 world = position;
				if (parentTr != null) parentTr.children.Remove(this);
				parentTr = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		public Transform root { get { return parentTr == null ? this : parentTr.root; } }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		/// <summary>Runs on scaled time and fires even while the object is inactive.</summary>
		public void Invoke(string methodName, float time) { Engine.invokes.Add(Tuple.Create(this, methodName, Engine.clock + time)); }

		/// <summary>Runs to the first yield at once, then one step a frame.</summary>
		public void StartCoroutine(string methodName) {
			var routine = (IEnumerator)Engine.Call(this, methodName, null);
			if (routine.MoveNext()) Engine.coroutines.Add(Tuple.Create(this, routine));
		}
	}

	/// <summary>The host's side of the engine: one frame of 0.02 s a call.</summary>
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Tuple<MonoBehaviour, string, double>> invokes = new List<Tuple<MonoBehaviour, string, double>>();
		internal static List<Tuple<MonoBehaviour, IEnumerator>> coroutines = new List<Tuple<MonoBehaviour, IEnumerator>>();
		internal static double clock;

		internal static object Call(object target, string methodName, object value) {
			MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m == null ? null : m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
		}

		internal static void Awaken(MonoBehaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake", null);
			}
		}

		static IEnumerable<MonoBehaviour> Active() {
			return objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray()).Where(b => b && b.enabled);
		}

		public static void Frame() {
			Time.deltaTime = 0.02f * Time.timeScale;
			clock += Time.deltaTime;
			Time.time = (float)clock;
			// A coroutine started in this frame takes its next step in the next one.
			var running = coroutines.ToArray();
			foreach (MonoBehaviour b in Active()) Awaken(b);
			foreach (MonoBehaviour b in Active().Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start", null);
			}
			foreach (MonoBehaviour b in Active().Where(b => b.started)) Call(b, "Update", null);
			if (Time.timeScale > 0) {
				// FixedUpdate runs once, after Update, and not at all at time scale 0, unlike
				// Unity, which runs it before Update, zero or more times a frame.
				foreach (MonoBehaviour b in Active().Where(b => b.started)) Call(b, "FixedUpdate", null);
			}
			foreach (var due in invokes.Where(i => i.Item3 <= clock + 1e-6).ToArray()) {
				invokes.Remove(due);
				if (due.Item1) Call(due.Item1, due.Item2, null);
			}
			foreach (var c in running) {
				if (!c.Item1 || !c.Item2.MoveNext()) coroutines.Remove(c);
			}
			Input.Clear();
		}

		/// <summary>Unloads the scene: every object but those kept on load is destroyed.</summary>
		public static void UnloadScene() {
			foreach (GameObject g in objects.Where(g => !g.keepOnLoad && g.transform.parent == null).ToArray()) Object.Destroy(g);
		}

		/// <summary>A new run of the program: nothing left from the last one.</summary>
		public static void Reset() {
			foreach (GameObject g in objects.ToArray()) g.keepOnLoad = false;
			UnloadScene();
			invokes.Clear();
			coroutines.Clear();
			clock = 0;
			Time.timeScale = 1.0f;
			Physics2D.gravity = new Vector2(0, -9.81f);
			Physics2D.ignored.Clear();
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.loadedLevelName = null;
			Application.quitCalled = false;
			Social.signInSucceeds = true;
			Social.boards.Clear();
			Input.acceleration = Vector3.zero;
			AudioSource.lastPlayed = null;
		}
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static Vector2 ClampMagnitude(Vector2 v, float maxLength) { return v.magnitude > maxLength ? v * (maxLength / v.magnitude) : v; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
		public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8); }
	}

	public static class Time {
		public static float timeScale = 1.0f, deltaTime, time;
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class HideInInspector : Attribute { }

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath = ".";
		/// <summary>Stand-in: what LoadLevel and Quit asked for, read by the host.</summary>
		public static string loadedLevelName;
		public static bool quitCalled;
		public static void LoadLevel(string name) { loadedLevelName = name; }
		public static void Quit() { quitCalled = true; }
	}

	/// <summary>Stand-in: holds what the host registered under each path.</summary>
	public static class Resources {
		static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>A registered GameObject is a prefab: it leaves the scene.</summary>
		public static void Register(string path, Object asset) {
			if (asset is GameObject go) Engine.objects.RemoveAll(g => go.Tree().Contains(g));
			assets[path] = asset;
		}

		public static Object Load(string path, Type type) {
			return assets.TryGetValue(path, out Object o) && type.IsInstanceOfType(o) ? o : null;
		}
	}

	public enum KeyCode { Escape, X, F }
	public enum TouchPhase { Began, Ended }

	public struct Touch {
		public int fingerId;
		public TouchPhase phase;
	}

	/// <summary>Input of the current frame, set by the host and cleared after it; the tilt stays.</summary>
	public static class Input {
		public static List<KeyCode> keysUp = new List<KeyCode>();
		public static bool jumpUp, mouseDown;
		public static Touch[] touches = new Touch[0];
		public static Vector3 acceleration;

		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		/// <summary>
		/// Only "Jump" is known; any other name gives false, unlike Unity, which throws for a
		/// button that is not set up.
		/// </summary>
		public static bool GetButtonUp(string buttonName) { return buttonName == "Jump" && jumpUp; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

		internal static void Clear() {
			keysUp.Clear();
			jumpUp = mouseDown = false;
			touches = new Touch[0];
			EventSystems.EventSystem.current.pointersOverHud.Clear();
		}
	}

	public static class Screen {
		public static int width = 480, height = 800;
	}

	/// <summary>Orthographic only; the z of a viewport or screen point is the distance from the camera.</summary>
	public class Camera : Behaviour {
		public float orthographicSize = 5.0f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public static Camera main { get { GameObject g = GameObject.FindGameObjectWithTag("MainCamera"); return g == null ? null : g.GetComponent<Camera>(); } }

		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
	}

	public struct LayerMask {
		public int value;
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "BaseGround", "Player" };
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
		public static int GetMask(params string[] layerNames) { return layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n)); }
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		internal virtual bool Overlaps(Vector2 p, float radius) { return false; }
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal override bool Overlaps(Vector2 p, float r) { return ((Vector2)transform.position - p).magnitude <= radius + r; }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
		internal override bool Overlaps(Vector2 p, float r) {
			Vector2 c = transform.position;
			return new Vector2(Math.Max(Math.Abs(p.x - c.x) - size.x / 2, 0), Math.Max(Math.Abs(p.y - c.y) - size.y / 2, 0)).magnitude <= r;
		}
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public static class Physics2D {
		public static Vector2 gravity = new Vector2(0, -9.81f);
		internal static HashSet<Tuple<int, int>> ignored = new HashSet<Tuple<int, int>>();

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) {
			return Engine.objects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components.OfType<Collider2D>())
				.FirstOrDefault(c => c.enabled && c.Overlaps(point, radius));
		}

		static Tuple<int, int> Pair(int layer1, int layer2) { return Tuple.Create(Math.Min(layer1, layer2), Math.Max(layer1, layer2)); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) {
			if (ignore) ignored.Add(Pair(layer1, layer2)); else ignored.Remove(Pair(layer1, layer2));
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignored.Contains(Pair(layer1, layer2)); }
	}

	/// <summary>Its position is its transform's.</summary>
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float gravityScale = 1.0f;
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public void AddForce(Vector2 force) { velocity += force * 0.02f; }
	}

	public class AudioClip : Object { }

	/// <summary>Stand-in: paused and lastPlayed let the host show what is heard.</summary>
	public class AudioSource : Behaviour {
		public static AudioClip lastPlayed;
		public AudioClip clip;
		public bool loop, isPlaying, paused;
		public void Play() { lastPlayed = clip; isPlaying = true; paused = false; }
		public void Pause() { paused = true; isPlaying = false; }
		public void UnPause() {
			if (paused) isPlaying = clip;
			paused = false;
		}
	}

	public class SpriteRenderer : Component {
		public int sortingOrder;
	}

	public struct AnimatorStateInfo { }

	public class Animator : Behaviour {
		Dictionary<int, object> values = new Dictionary<int, object>();
		/// <summary>
		/// string.GetHashCode can differ from one process to the next in .NET, unlike Unity's fixed
		/// hash, so ids hold only within one run.
		/// </summary>
		public static int StringToHash(string name) { return name.GetHashCode(); }
		public void SetBool(int id, bool value) { values[id] = value; }
		public void SetFloat(int id, float value) { values[id] = value; }
		/// <summary>
		/// The trigger stays set until it is overwritten, unlike Unity, where a transition consumes
		/// it.
		/// </summary>
		public void SetTrigger(int id) { values[id] = true; }
		public bool GetBool(int id) { return values.TryGetValue(id, out object v) && (bool)v; }
	}

	public class LocalUser {
		public void Authenticate(Action<bool> callback) { callback(Social.signInSucceeds); }
	}

	/// <summary>Stand-in for the leaderboard's sign-in service: keeps the scores per board.</summary>
	public static class Social {
		public static bool signInSucceeds = true;
		public static Dictionary<string, List<long>> boards = new Dictionary<string, List<long>>();
		public static LocalUser localUser = new LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback) {
			if (!boards.ContainsKey(board)) boards[board] = new List<long>();
			boards[board].Add(score);
			callback(true);
		}

		public static void ShowLeaderboardUI() {
			foreach (var b in boards) Console.WriteLine("leaderboard " + b.Key + ": " + string.Join(", ", b.Value.OrderByDescending(s => s)));
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
	}
}

namespace UnityEngine.EventSystems {
	/// <summary>Stand-in: the pointers the host marks as over the HUD for this frame.</summary>
	public class EventSystem {
		public static EventSystem current = new EventSystem();
		public HashSet<int> pointersOverHud = new HashSet<int>();
		public bool IsPointerOverGameObject(int pointerId) { return pointersOverHud.Contains(pointerId); }
	}
}
