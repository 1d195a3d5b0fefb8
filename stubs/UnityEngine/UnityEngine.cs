// Stand-in of the Unity engine, so that the game's scripts build and run outside Unity: only the
// types and members that the scripts call, doing their real work, and a small frame loop (Engine)
// that a host drives. It renders and plays nothing: what would be seen or heard is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine {

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 up { get { return new Vector3(0, 1, 0); } }
	public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public override string ToString() { return FormattableString.Invariant($"({x:0.###}, {y:0.###}, {z:0.###})"); }
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

	// Unity's order: around z first, then x, then y.
	public static Quaternion Euler(Vector3 angles) {
		return Turn(angles.y, 0, 1, 0) * Turn(angles.x, 1, 0, 0) * Turn(angles.z, 0, 0, 1);
	}

	static Quaternion Turn(float degrees, float ax, float ay, float az) {
		float s = (float)Math.Sin(degrees * Math.PI / 360);
		return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(degrees * Math.PI / 360));
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) {
		return new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}

	public static Vector3 operator *(Quaternion q, Vector3 v) {
		Vector3 u = new Vector3(q.x, q.y, q.z);
		Vector3 t = Cross(u, v) * 2;
		return v + t * q.w + Cross(u, t);
	}

	// The angle in degrees that turns a into b.
	public static float Angle(Quaternion a, Quaternion b) {
		double dot = Math.Min(Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w), 1);
		return (float)(Math.Acos(dot) * 360 / Math.PI);
	}

	static Vector3 Cross(Vector3 a, Vector3 b) {
		return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	}
}

public enum Space { World, Self }
public enum SendMessageOptions { DontRequireReceiver }
public enum KeyCode { D, Escape, LeftArrow, RightArrow }
public enum TouchPhase { Began }

public class Object {
	public string name;
	internal bool destroyed;

	public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

	// Clones a GameObject with copies of its components, then wakes their scripts.
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		GameObject source = (GameObject)original;
		GameObject copy = new GameObject(source.name + "(Clone)");
		copy.tag = source.tag;
		copy.transform.position = position;
		copy.transform.rotation = rotation;
		copy.transform.localScale = source.transform.localScale;
		foreach (Component c in source.components.Where(c => !(c is Transform))) {
			Component clone = (Component)c.MemberwiseClone();
			clone.gameObject = copy;
			copy.components.Add(clone);
		}
		foreach (MonoBehaviour script in copy.components.OfType<MonoBehaviour>().ToList()) Engine.Call(script, "Awake");
		return copy;
	}

	/// <summary>
	/// Destruction is immediate here: the object leaves Engine.objects at once and its components
	/// are marked. Unity destroys objects at the end of the current frame.
	/// </summary>
	public static void Destroy(Object o) {
		o.destroyed = true;
		GameObject go = o as GameObject;
		if (go == null) return;
		Engine.objects.Remove(go);
		foreach (Component c in go.components) c.destroyed = true;
	}

	public static void DontDestroyOnLoad(Object o) { ((GameObject)o).kept = true; }

	public static Object[] FindObjectsOfType(Type type) {
		Object[] found = Engine.objects.Where(g => g.activeSelf)
			.SelectMany(g => g.components.Prepend<Object>(g)).Where(type.IsInstanceOfType).ToArray();
		Array typed = Array.CreateInstance(type, found.Length);
		Array.Copy(found, typed, found.Length);
		return (Object[])typed;
	}
}

public class GameObject : Object {
	public string tag = "Untagged";
	public Transform transform;
	public bool activeSelf { get; private set; } = true;
	internal bool kept;
	internal List<Component> components = new List<Component>();

	public GameObject(string name) {
		this.name = name;
		transform = AddComponent<Transform>();
		Engine.objects.Add(this);
	}

	public GameObject gameObject { get { return this; } }
	/// <summary>
	/// Only the flag changes here. Unity also calls OnDisable or OnEnable on the scripts and stops
	/// their coroutines on deactivation; Engine.Frame keeps stepping a coroutine until its script
	/// is destroyed.
	/// </summary>
	public void SetActive(bool value) { activeSelf = value; }

	/// <summary>
	/// Matches the whole name only, whereas Unity also accepts a path with slashes to reach a
	/// child.
	/// </summary>
	public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(g => g.activeSelf && g.name == name); }
	public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(g => g.activeSelf && g.tag == tag).ToArray(); }
	public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

	public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

	public T AddComponent<T>() where T : Component, new() {
		T c = new T();
		c.gameObject = this;
		components.Add(c);
		if (c is MonoBehaviour) Engine.Call(c as MonoBehaviour, "Awake");
		return c;
	}

	// Calls the method, private too, on each script of this object (no children here).
	public void BroadcastMessage(string method, object argument, SendMessageOptions options) {
		foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList()) Engine.Call(script, method, argument);
	}
}

public class Component : Object {
	public GameObject gameObject;
	public Transform transform { get { return gameObject.transform; } }
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	internal bool started;

	// Runs to the first yield now, then a step each frame (Engine.Frame).
	public void StartCoroutine(IEnumerator routine) {
		if (routine.MoveNext()) Engine.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
	}
}

public class Transform : Component {
	public Vector3 position;
	public Quaternion rotation = Quaternion.identity;
	public Vector3 localScale = new Vector3(1, 1, 1);
	public Transform parent;

	public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
		Quaternion turn = Quaternion.Euler(eulers);
		rotation = relativeTo == Space.Self ? rotation * turn : turn * rotation;
	}

	public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }
}

public class Camera : Behaviour {
	public static Camera main {
		get {
			GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
			return camera == null ? null : camera.GetComponent("Camera") as Camera;
		}
	}
}

public class AudioSource : Behaviour {
	public AudioClip clip;
	public void Play() { Console.WriteLine("music: " + clip.name); }
	public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound: " + clip.name); }
}

public class AudioClip : Object { }
public class Texture2D : Object { }

// A box of this size around the object's position, for trigger overlap.
public class Collider : Component {
	public Vector3 size = new Vector3(1, 1, 1);
}

public class GUIText : Behaviour {
	public string text = "";
}

public struct Touch {
	public TouchPhase phase;
	public Vector2 position;
}

public static class Time {
	/// <summary>
	/// Always 0.02 here, one Engine frame, while Unity's value follows each frame's real duration.
	/// </summary>
	public static float deltaTime { get { return Engine.frameTime; } }
}

public static class Mathf {
	public static float Min(float a, float b) { return Math.Min(a, b); }
}

public static class Screen {
	/// <summary>
	/// Fixed values here; Unity reports the real screen or window size.
	/// </summary>
	public static int width = 800, height = 480;
}

public static class Input {
	public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
	public static List<Touch> touches = new List<Touch>();
	public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	public static int touchCount { get { return touches.Count; } }
	public static Touch GetTouch(int index) { return touches[index]; }
}

public static class Resources {
	public static Dictionary<string, Object> assets = new Dictionary<string, Object>();

	public static Object Load(string path) { return assets.GetValueOrDefault(path); }
	public static Object Load(string path, Type type) {
		Object asset = Load(path);
		return type.IsInstanceOfType(asset) ? asset : null;
	}
}

// Kept in a file in the working folder, read and written on each call, so values last between runs.
public static class PlayerPrefs {
	public const string file = "PlayerPrefs.txt";

	static Dictionary<string, string> Read() {
		return File.Exists(file) ? File.ReadAllLines(file).ToDictionary(l => l.Split('=')[0], l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();
	}

	public static string GetString(string key) { return Read().GetValueOrDefault(key, ""); }
	public static int GetInt(string key) { int value; return int.TryParse(GetString(key), out value) ? value : 0; }
	public static void SetInt(string key, int value) { SetString(key, "" + value); }
	public static void SetString(string key, string value) {
		Dictionary<string, string> prefs = Read();
		prefs[key] = value;
		File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
	}
}

public static class Application {
	public static string loadedLevelName { get; internal set; }
	public static void LoadLevel(string name) { Engine.pendingLevel = name; }
	public static void Quit() { Console.WriteLine("quit"); Engine.quit = true; }
	public static void OpenURL(string url) { Console.WriteLine("URL opened: " + url); }

	// A blank (black) greyscale PNG of the screen's size.
	public static void CaptureScreenshot(string filename) {
		MemoryStream pixels = new MemoryStream();
		using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true)) zlib.Write(new byte[(Screen.width + 1) * Screen.height]);
		using (FileStream png = File.Create(filename)) {
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", BigEndian(Screen.width).Concat(BigEndian(Screen.height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
		}
		Console.WriteLine("screenshot written: " + filename);
	}

	static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

	static void Chunk(Stream png, string type, byte[] data) {
		byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
		uint crc = 0xFFFFFFFF;
		foreach (byte b in body) {
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
		}
		png.Write(BigEndian(data.Length));
		png.Write(body);
		png.Write(BigEndian((int)~crc));
	}
}

public static class Debug {
	public static void Log(object message) { Console.WriteLine("Debug.Log: " + message); }
}

public static class Random {
	static System.Random random = new System.Random();
	public static int Range(int min, int max) { return random.Next(min, max); }
}

// The GET is done in the constructor, through the proxy that http_proxy names, if any; so a
// coroutine that yields it goes on at its next step with text or error set.
public class WWW {
	public string text, error;

	public WWW(string url) {
		try { text = new HttpClient().GetStringAsync(url).Result; }
		catch (AggregateException e) { error = e.InnerException.Message; }
	}

	public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
}

// The frame loop that a host drives: it builds scenes with Engine.scenes and calls Frame.
public static class Engine {
	public const float frameTime = 0.02f;
	public static List<GameObject> objects = new List<GameObject>();
	public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
	public static bool quit;
	internal static string pendingLevel;
	internal static List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
	static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

	// A prefab or other asset: loadable, and not in the scene.
	public static void AddAsset(string path, Object asset) {
		Resources.assets[path] = asset;
		objects.Remove(asset as GameObject);
	}

	public static void Load(string scene) {
		foreach (GameObject g in objects.Where(g => !g.kept).ToList()) Object.Destroy(g);
		Application.loadedLevelName = scene;
		Console.WriteLine("scene loaded: " + scene);
		scenes[scene]();
		Run(null);
	}

	public static void Frame() {
		// Each phase runs exactly once a frame, FixedUpdate included, while Unity runs FixedUpdate
		// on its own fixed step, from zero to several times a frame.
		foreach (string phase in new[] { "FixedUpdate", "Update", "LateUpdate" }) Run(phase);
		foreach (KeyValuePair<MonoBehaviour, IEnumerator> c in coroutines.ToList()) {
			if (c.Key.destroyed || !c.Value.MoveNext()) coroutines.Remove(c);
		}
		Triggers();
		Input.keysDown.Clear();
		Input.touches.Clear();
		if (pendingLevel != null) {
			string scene = pendingLevel;
			pendingLevel = null;
			Load(scene);
		}
	}

	// Start comes before a script's first call; a null phase only starts the new scripts.
	static void Run(string phase) {
		foreach (MonoBehaviour script in objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()) {
			if (Live(script) && !script.started) {
				script.started = true;
				Call(script, "Start");
			}
			if (Live(script) && phase != null) Call(script, phase);
		}
	}

	static bool Live(MonoBehaviour script) { return !script.destroyed && script.enabled && script.gameObject.activeSelf; }

	// OnTriggerEnter, on the enabled scripts of both objects, when two active boxes begin to overlap.
	static void Triggers() {
		List<Collider> boxes = objects.Where(g => g.activeSelf).Select(g => g.GetComponent("Collider") as Collider).Where(c => c != null).ToList();
		for (int i = 0; i < boxes.Count; i++) {
			for (int j = i + 1; j < boxes.Count; j++) {
				Vector3 a = boxes[i].transform.position, b = boxes[j].transform.position, sa = boxes[i].size, sb = boxes[j].size;
				// Any two active objects whose Collider boxes overlap fire here. Unity fires
				// OnTriggerEnter only when a collider is marked as a trigger and a Rigidbody is
				// involved, and it tests real shapes.
				bool overlap = Math.Abs(a.x - b.x) * 2 < sa.x + sb.x && Math.Abs(a.y - b.y) * 2 < sa.y + sb.y && Math.Abs(a.z - b.z) * 2 < sa.z + sb.z;
				if (!overlap) overlapping.Remove((boxes[i], boxes[j]));
				else if (overlapping.Add((boxes[i], boxes[j]))) {
					Enter(boxes[i], boxes[j]);
					Enter(boxes[j], boxes[i]);
				}
			}
		}
	}

	static void Enter(Collider self, Collider other) {
		foreach (MonoBehaviour script in self.gameObject.components.OfType<MonoBehaviour>().Where(Live).ToList()) Call(script, "OnTriggerEnter", other);
	}

	internal static void Call(MonoBehaviour script, string method, object argument = null) {
		MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (m != null) m.Invoke(script, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { argument }, null);
	}
}

}
