// Stand-in for the Unity 4 engine (UnityEngine), which hosts the game's scripts: objects and
// components, the messages Unity sends by name, Invoke and coroutines, and a frame loop that the
// host (example/ or a test) drives. Only the members the scripts call, plus the host's handles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static Object Instantiate(Object original) { return Instantiate(original, null); }
		/// <summary>
		/// The rotation is ignored here, while Unity applies it to the copy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, (Vector3?)position); }

		static Object Instantiate(Object original, Vector3? position)
		{
			// The copy keeps the original's name here; Unity's Instantiate adds "(Clone)" to it.
			GameObject copy = Engine.Owner(original).Clone(null);
			if (position.HasValue)
				copy.transform.localPosition = position.Value;
			Engine.Awaken(copy);
			return original is GameObject ? copy : copy.GetComponent(original.GetType());
		}

		public static void Destroy(Object obj, float t = 0) { Engine.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DontDestroyOnLoad(Object obj) { Engine.Owner(obj).keepOnLoad = true; }
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool active = true;
		public readonly Transform transform;
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			all.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
				Engine.Activation(this, !was);
		}

		public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (!Engine.building && activeInHierarchy)
				Engine.Awake(c as MonoBehaviour);
			return c;
		}

		public T[] GetComponentsInChildren<T>() where T : class
		{
			List<T> found = new List<T>();
			if (active)
			{
				found.AddRange(components.OfType<T>());
				foreach (Transform child in transform.children)
					found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			}
			return found.ToArray();
		}

		public static GameObject Find(string path)
		{
			string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in all.ToArray())
			{
				if (go.name != parts[0] || !go.activeInHierarchy)
					continue;
				Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}

		public void SendMessage(string method, object value = null)
		{
			// A method that no component declares is skipped silently here, while Unity's
			// SendMessage, which by default requires a receiver, logs an error.
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
				Engine.Call(mb, method, value == null ? new object[0] : new[] { value });
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.active = active;
			copy.layer = layer;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.parent = parent;
			foreach (Component c in components)
			{
				// Components are copied field by field, so a field that points at an object or
				// component of the original still points there; Unity's Instantiate redirects such
				// references to the matching parts of the copy.
				Component cc = (Component)c.MemberwiseCopy();
				cc.gameObject = copy;
				if (cc is MonoBehaviour)
					((MonoBehaviour)cc).awoken = ((MonoBehaviour)cc).started = false;
				copy.components.Add(cc);
			}
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Clone(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		internal object MemberwiseCopy() { return MemberwiseClone(); }
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			// The world position only adds the parents' local positions here; Unity also applies
			// their scale and rotation.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent
		{
			get { return parentTransform; }
			// Setting a parent keeps the local position here, so the world position moves; Unity's
			// parent setter keeps the world position instead.
			set
			{
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string path) { return Find(path); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here: changing it calls neither OnEnable nor OnDisable, unlike Unity's
		/// enabled property.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke(string method, float time) { InvokeRepeating(method, time, -1); }
		public void InvokeRepeating(string method, float time, float repeatRate) { Engine.timers.Add(new Engine.Timer { owner = this, method = method, due = Time.time + time, rate = repeatRate }); }
		public void CancelInvoke() { Engine.timers.RemoveAll(t => t.owner == (object)this); }
		public void CancelInvoke(string method) { Engine.timers.RemoveAll(t => t.owner == (object)this && t.method == method); }
		public bool IsInvoking(string method) { return Engine.timers.Exists(t => t.owner == (object)this && t.method == method); }
		public void StopAllCoroutines() { Engine.routines.RemoveAll(r => r.Key == (object)this); }

		public void StartCoroutine(IEnumerator routine)
		{
			KeyValuePair<MonoBehaviour, IEnumerator> entry = new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine);
			Engine.routines.Add(entry);
			Engine.Step(entry);
		}
	}

	/// <summary>The host's side of the engine: scene loading, the frame loop and clearing.</summary>
	public static class Engine
	{
		internal class Timer { public MonoBehaviour owner; public string method; public float due, rate; }
		internal static readonly List<Timer> timers = new List<Timer>();
		internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
		internal static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> posted = new List<Action>();
		internal static bool building;
		internal static string pendingLevel;

		/// <summary>Builds the objects of a level by name; set by the host.</summary>
		public static Action<string> sceneBuilder;
		/// <summary>Every line Debug.Log wrote.</summary>
		public static readonly List<string> log = new List<string>();
		public static bool quitRequested;
		public static string loadedLevel;

		/// <summary>The objects at the top of the hierarchy, active or not.</summary>
		public static GameObject[] Roots() { return GameObject.all.Where(go => go.transform.parent == null).ToArray(); }

		/// <summary>Runs an action on the main thread at the next frame, as outside plug-ins answer.</summary>
		public static void Post(Action action) { lock (posted) posted.Add(action); }

		public static void LoadLevel(string level)
		{
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad)
					DestroyNow(go);
			building = true;
			try { sceneBuilder(level); }
			finally { building = false; }
			loadedLevel = level;
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null && !go.keepOnLoad)
					Awaken(go);
		}

		/// <summary>Destroys every object and forgets every timer: a clean slate for a test.</summary>
		public static void Clear()
		{
			foreach (GameObject go in GameObject.all.ToArray())
				DestroyNow(go);
			timers.Clear();
			routines.Clear();
			destroys.Clear();
			lock (posted) posted.Clear();
			log.Clear();
			pendingLevel = null;
			quitRequested = false;
		}

		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Action[] actions;
			lock (posted) { actions = posted.ToArray(); posted.Clear(); }
			foreach (Action action in actions)
				Guard(action);
			foreach (MonoBehaviour mb in Live())
				if (!mb.started)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			foreach (MonoBehaviour mb in Live())
				Call(mb, "Update");
			foreach (Timer t in timers.Where(t => t.due <= Time.time).OrderBy(t => t.due).ToArray())
			{
				if (!timers.Contains(t))
					continue;
				if (t.rate >= 0)
					t.due += Math.Max(t.rate, 0.0001f);
				else
					timers.Remove(t);
				Call(t.owner, t.method);
			}
			foreach (KeyValuePair<MonoBehaviour, IEnumerator> r in routines.ToArray())
				Step(r);
			foreach (MonoBehaviour mb in Live())
				Call(mb, "LateUpdate");
			foreach (KeyValuePair<Object, float> d in destroys.Where(d => d.Value <= Time.time).ToArray())
			{
				destroys.Remove(d);
				if (d.Key is GameObject)
					DestroyNow((GameObject)d.Key);
				else if (d.Key is Component)
					((Component)d.Key).gameObject.components.Remove((Component)d.Key);
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>())
				.Where(mb => mb.awoken && mb.enabled && !mb.destroyed).ToArray();
		}

		internal static void Step(KeyValuePair<MonoBehaviour, IEnumerator> r)
		{
			if (r.Key.destroyed)
			{
				routines.Remove(r);
				return;
			}
			WWW waiting = r.Value.Current as WWW;
			if (waiting != null && !waiting.isDone)
				return;
			bool more = false;
			Guard(() => more = r.Value.MoveNext());
			if (!more)
				routines.Remove(r);
		}

		internal static GameObject Owner(Object obj) { return obj as GameObject ?? ((Component)obj).gameObject; }

		internal static void Awaken(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
				Awake(mb);
			foreach (Transform child in go.transform.children.ToArray())
				Awaken(child.gameObject);
		}

		internal static void Awake(MonoBehaviour mb)
		{
			if (mb == null)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled)
				Call(mb, "OnEnable");
		}

		internal static void Activation(GameObject go, bool nowActive)
		{
			if (building)
				return;
			if (nowActive)
			{
				Awaken(go);
				return;
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Activation(child.gameObject, false);
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>())
			{
				routines.RemoveAll(r => r.Key == (object)mb);
				if (mb.awoken && mb.enabled)
					Call(mb, "OnDisable");
			}
		}

		static void DestroyNow(GameObject go)
		{
			if (go.destroyed)
				return;
			if (go.activeInHierarchy)
				Activation(go, false);
			foreach (Transform child in go.transform.children.ToArray())
				DestroyNow(child.gameObject);
			go.destroyed = go.transform.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
			timers.RemoveAll(t => t.owner.gameObject == (object)go);
			go.transform.parent = null;
			GameObject.all.Remove(go);
		}

		/// <summary>Calls a method by name, private ones too, as Unity sends its messages; an exception is logged.</summary>
		public static void Call(MonoBehaviour mb, string method, params object[] args)
		{
			for (Type type = mb.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
				if (m != null)
				{
					Guard(() => m.Invoke(mb, args));
					return;
				}
			}
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
		}
	}

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { }

	public class Renderer : Component { public Material material = new Material(); }

	public class Material
	{
		public Texture mainTexture;
		public Vector2 textureScale, textureOffset;
		/// <summary>
		/// The property name is ignored: these set the material's one scale and offset, while Unity
		/// sets the named texture property.
		/// </summary>
		public void SetTextureScale(string property, Vector2 scale) { textureScale = scale; }
		public void SetTextureOffset(string property, Vector2 offset) { textureOffset = offset; }
	}

	public class Animation : Behaviour
	{
		/// <summary>The default clip's name, and the clip that played last.</summary>
		public string clip, lastPlayed;
		public bool Play() { return Play(clip); }
		/// <summary>
		/// Only records the name and always returns true; Unity plays the clip and returns false
		/// when it cannot.
		/// </summary>
		public bool Play(string animation) { lastPlayed = animation; return true; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip lastClip;
		public void PlayOneShot(AudioClip clip)
		{
			// No sound plays in this stub; the clip is only recorded and a log line written.
			lastClip = clip;
			Debug.Log("PlayOneShot " + (clip == null ? "null" : clip.name));
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		internal static Texture2D FromPng(string name, byte[] png)
		{
			// Only a name and a size are kept, with no image data, unlike a Unity texture.
			Texture2D t = new Texture2D { name = name };
			if (png != null && png.Length >= 24)
			{
				t.width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
				t.height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
			}
			return t;
		}
	}

	public class TextAsset : Object { public string text; }

	public static class Resources
	{
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (File.Exists(file + ".txt"))
				return new TextAsset { name = path, text = File.ReadAllText(file + ".txt") };
			if (File.Exists(file + ".png"))
				return Texture2D.FromPng(path, File.ReadAllBytes(file + ".png"));
			return null;
		}
	}

	public class WWW
	{
		public readonly string url;
		readonly Task<byte[]> fetch;

		public WWW(string url)
		{
			this.url = url;
			fetch = Task.Run(async () =>
			{
				if (url.StartsWith("file://"))
					return File.ReadAllBytes(new Uri(url).LocalPath);
				using (HttpClient client = new HttpClient())
					return await client.GetByteArrayAsync(url);
			});
		}

		public bool isDone { get { return fetch.IsCompleted; } }
		public string error { get { return !isDone ? null : fetch.IsFaulted ? fetch.Exception.GetBaseException().Message : null; } }
		public Texture2D texture { get { return Texture2D.FromPng(url, error == null && isDone ? fetch.Result : null); } }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		/// <summary>The host names the file the preferences live in (null: in memory) and they are read from it.</summary>
		public static void Load(string path)
		{
			file = path;
			values.Clear();
			if (path != null && File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
					if (line.Contains('='))
						values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return values.ContainsKey(key) && int.TryParse(values[key], out value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "") { return values.ContainsKey(key) ? values[key] : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		/// <summary>
		/// Every change is written to the file at once, where Unity writes on PlayerPrefs.Save or
		/// when the application quits.
		/// </summary>
		public static void SetString(string key, string value) { values[key] = value; Save(); }
		public static void DeleteKey(string key) { values.Remove(key); Save(); }

		static void Save()
		{
			if (file != null)
				File.WriteAllLines(file, values.Select(kv => kv.Key + "=" + kv.Value));
		}
	}

	public static class SystemInfo
	{
		/// <summary>Set by the host: the device's id and name.</summary>
		public static string deviceUniqueIdentifier = "device-1", deviceName = "Player";
	}

	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser();
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("ReportProgress " + achievementID + " " + progress);
			if (callback != null)
				callback(true);
		}
	}

	public class LocalUser
	{
		public void Authenticate(Action<bool> callback) { callback(true); }
	}

	public static class Application
	{
		/// <summary>
		/// Nothing opens and the game does not stop in this stub: OpenURL only logs, and Quit logs
		/// and sets a flag that the host reads.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.quitRequested = true; }
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			lock (Engine.log) Engine.log.Add(line);
			Console.WriteLine(line);
		}

		public static void LogException(Exception exception) { Log("Exception: " + exception); }
	}

	public static class Time
	{
		public static float deltaTime = 1 / 30f, time, realtimeSinceStartup;
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public class HideInInspectorAttribute : Attribute { }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		/// <summary>
		/// Unity prints one decimal, as (1.0, 2.0, 3.0); this prints up to two with trailing zeros
		/// dropped, as (1, 2, 3).
		/// </summary>
		public override string ToString() { return string.Format("({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
	}

	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
		public static Color black { get { return new Color(0, 0, 0); } }
		/// <summary>
		/// Unity prints three decimals for each channel; this prints up to two and drops trailing
		/// zeros.
		/// </summary>
		public override string ToString() { return string.Format("RGBA({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a); }
	}
}
