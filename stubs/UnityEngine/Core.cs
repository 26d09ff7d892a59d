// Stand-in for the Unity engine, which is not rebuilt here: only the objects, components and frame
// loop that the client's scripts call, so that they run headless. Engine is the host's side of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		/// <summary>
		/// In this stub a component has its own name, which stays null unless set; in Unity, a
		/// component's name is its GameObject's name.
		/// </summary>
		public string name;
		internal bool destroyed;

		// A destroyed object equals null, as in the engine.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Here a destroyed object doesn't equal null through Equals, unlike Unity, where Equals
		/// treats it as null just as == does.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.keep = true;
		}

		/// <summary>
		/// Copies the object with its children and its components' fields; a field that points into
		/// the copied hierarchy points at the copy.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Engine.Clone(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component) Engine.CopyFields(pair.Key, pair.Value, map);
			}
			if (copy.activeInHierarchy) Engine.AwakeTree(copy);
			return (T)map[original];
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal GameObject parentObject;
		internal List<GameObject> children = new List<GameObject>();
		internal bool active = true;
		internal bool keep;

		public GameObject(string name = "New Game Object") {
			this.name = name;
			Attach(new Transform());
			Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeInHierarchy {
			get { return active && (parentObject == null || parentObject.activeInHierarchy); }
		}

		void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			if (c is RectTransform) { // replaces the Transform
				Engine.CopyFields(transform, c, null);
				transform.destroyed = true;
				c.gameObject = this;
				components[0] = c;
				return c;
			}
			Attach(c);
			if (c is MonoBehaviour) Engine.Added((MonoBehaviour)(Component)c);
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in components) {
				if (!c.destroyed && c is T) return c as T;
			}
			return null;
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy) Engine.AwakeTree(this);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
	}

	/// <summary>
	/// World position is the parent's world position plus the local one; scale and rotation are
	/// only held.
	/// </summary>
	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation;

		public Transform parent {
			get { return gameObject.parentObject == null ? null : gameObject.parentObject.transform; }
			// Keeps localPosition, so the world position changes. Unity's parent setter keeps the
			// world position instead.
			set {
				GameObject go = gameObject;
				if (go.parentObject != null) go.parentObject.children.Remove(go);
				go.parentObject = value == null ? null : value.gameObject;
				if (value != null) value.gameObject.children.Add(go);
			}
		}
		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}
		public Transform GetChild(int index) { return gameObject.children[index].transform; }
	}

	public class RectTransform : Transform {
		public Vector2 anchorMin;
		public Vector2 anchorMax;
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector3 anchoredPosition3D {
			get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); }
			set { anchoredPosition = value; localPosition.z = value.z; }
		}
	}

	public class MonoBehaviour : Component {
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}

	public sealed class Coroutine { }

	public sealed class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<GameObject> toDestroy = new List<GameObject>();
		static List<Routine> routines = new List<Routine>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		static List<MonoBehaviour> building;
		internal static string sceneToLoad;
		static int frame;

		/// <summary>
		/// Set by Application.Quit: the host stops.
		/// </summary>
		public static bool quitRequested;

		public static List<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>
		/// Runs one frame: Start where due, Update, coroutines, then destroys and a scene load.
		/// </summary>
		public static void Frame(float deltaTime) {
			// Only Start and Update are sent each frame. Unity also runs FixedUpdate and
			// LateUpdate and sends OnEnable, OnDisable and OnDestroy, none of which this stub
			// calls.
			frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.NewFrame();
			behaviours.RemoveAll(b => b.destroyed);
			List<MonoBehaviour> list = behaviours.ToList();
			foreach (MonoBehaviour b in list) {
				if (Live(b) && !b.started) {
					b.started = true;
					Send(b, "Start");
				}
			}
			foreach (MonoBehaviour b in list) {
				if (Live(b) && b.started) Send(b, "Update");
			}
			foreach (Routine r in routines.ToList()) {
				// A coroutine stops only when its owner is destroyed. In Unity, deactivating the
				// owner's object also stops it.
				if (r.owner.destroyed) routines.Remove(r);
				else if (r.Ready() && !r.Step()) routines.Remove(r);
			}
			FlushDestroy();
			if (sceneToLoad != null) {
				string scene = sceneToLoad;
				sceneToLoad = null;
				foreach (GameObject go in objects.ToList()) {
					if (go.parentObject == null && !go.keep) DestroyNow(go);
				}
				Build(scenes[scene]);
				FlushDestroy();
			}
		}

		/// <summary>
		/// Runs a scene builder; as in a loaded scene, Awake comes once every object is set up.
		/// </summary>
		public static void Build(Action builder) {
			building = new List<MonoBehaviour>();
			builder();
			List<MonoBehaviour> built = building;
			building = null;
			foreach (MonoBehaviour b in built) {
				if (!b.destroyed && b.gameObject.activeInHierarchy) Awake(b);
			}
		}

		public static void Quit() {
			foreach (MonoBehaviour b in behaviours.ToList()) {
				if (b.awoken && !b.destroyed) Send(b, "OnApplicationQuit");
			}
		}

		/// <summary>
		/// Destroys every object, kept ones too, and drops coroutines and a pending scene load.
		/// </summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToList()) {
				if (go.parentObject == null) DestroyNow(go);
			}
			routines.Clear();
			toDestroy.Clear();
			sceneToLoad = null;
			quitRequested = false;
		}

		internal static void Added(MonoBehaviour b) {
			behaviours.Add(b);
			if (building != null) building.Add(b);
			else if (b.gameObject.activeInHierarchy) Awake(b);
		}

		internal static void AwakeTree(GameObject go) {
			foreach (Component c in go.components.ToList()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.destroyed && go.activeInHierarchy) Awake(b);
			}
			foreach (GameObject child in go.children.ToList()) AwakeTree(child);
		}

		static void Awake(MonoBehaviour b) {
			if (b.awoken) return;
			b.awoken = true;
			Send(b, "Awake");
		}

		static bool Live(MonoBehaviour b) {
			return !b.destroyed && b.awoken && b.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// Calls an engine message by name, private ones too; an exception is logged and the frame
		/// goes on, as in the engine.
		/// </summary>
		static void Send(MonoBehaviour b, string message) {
			Type type = b.GetType();
			string key = type.FullName + "." + message;
			MethodInfo method;
			if (!messages.TryGetValue(key, out method)) {
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[key] = method;
			}
			if (method == null) return;
			try {
				method.Invoke(b, null);
			} catch (TargetInvocationException e) {
				LogError(e.InnerException);
			}
		}

		static void LogError(Exception e) {
			Console.WriteLine("Exception: " + e);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Routine r = new Routine { owner = owner, routine = routine };
			if (r.Step()) routines.Add(r);
			return new Coroutine();
		}

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator routine;
			object wait;
			int since;
			float sinceTime;

			public bool Ready() {
				WaitForSeconds seconds = wait as WaitForSeconds;
				if (seconds != null) return Time.time >= sinceTime + seconds.seconds;
				WWW www = wait as WWW;
				if (www != null) return www.isDone;
				// Anything else that is yielded, including an IEnumerator or a Coroutine, waits
				// one frame. In Unity, yielding these waits until the nested routine ends.
				return frame > since;
			}

			public bool Step() {
				try {
					if (!routine.MoveNext()) return false;
				} catch (Exception e) {
					LogError(e);
					return false;
				}
				wait = routine.Current;
				since = frame;
				sinceTime = Time.time;
				return true;
			}
		}

		internal static void Destroy(Object obj) {
			GameObject go = obj as GameObject;
			if (go != null) toDestroy.Add(go);
			else if (obj != null) {
				// A component is destroyed at once here, while Unity delays its destruction until
				// the end of the frame, as it does for a GameObject.
				obj.destroyed = true;
				Component component = obj as Component;
				if (component != null) component.gameObject.components.Remove(component);
			}
		}

		static void FlushDestroy() {
			List<GameObject> list = toDestroy;
			toDestroy = new List<GameObject>();
			foreach (GameObject go in list) DestroyNow(go);
		}

		static void DestroyNow(GameObject go) {
			if (go.destroyed) return;
			go.destroyed = true;
			foreach (GameObject child in go.children.ToList()) DestroyNow(child);
			foreach (Component c in go.components) c.destroyed = true;
			if (go.parentObject != null) go.parentObject.children.Remove(go);
			objects.Remove(go);
		}

		internal static GameObject Clone(GameObject source, GameObject parent, Dictionary<Object, Object> map) {
			// The copy keeps the source's name, while Unity adds "(Clone)" to the copy of the
			// root.
			GameObject go = new GameObject(source.name);
			go.active = source.active;
			map[source] = go;
			if (source.transform is RectTransform) go.AddComponent<RectTransform>();
			map[source.transform] = go.transform;
			if (parent != null) go.transform.parent = parent.transform;
			foreach (Component c in source.components.Skip(1)) {
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
				if (copy is MonoBehaviour) behaviours.Add((MonoBehaviour)copy);
			}
			foreach (GameObject child in source.children) Clone(child, go, map);
			return go;
		}

		/// <summary>
		/// Copies the fields that a script or a component type declares, not the engine's own
		/// bookkeeping.
		/// </summary>
		internal static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
				// Private and non-serializable fields are copied too; Unity's Instantiate copies
				// only serialized fields.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = f.GetValue(from);
					Object mapped;
					if (map != null && value is Object && map.TryGetValue((Object)value, out mapped)) value = mapped;
					f.SetValue(to, value);
				}
			}
		}
	}
}
