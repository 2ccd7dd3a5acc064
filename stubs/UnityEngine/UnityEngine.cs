// Stand-in for the Unity engine (UnityEngine): only the members the game's scripts call, plus the
// player loop (PlayerLoop) that the console start in example/ drives. Nothing is drawn: Animator,
// AudioSource, Material, Renderer and ParticleSystem keep what is set on them and nothing more.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine {

	public class GameObject {
		internal static List<GameObject> all = new List<GameObject> ();
		public string name;
		public string tag = "Untagged";
		public Transform transform;
		bool active = true;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			all.Add (this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { active = value; }

		public static GameObject Find (string name) {
			// Inactive objects are found too, unlike Unity's GameObject.Find, which returns only
			// active ones.
			return all.FirstOrDefault (g => g.name == name);
		}

		public T GetComponent<T> () where T : class {
			return components.OfType<T> ().FirstOrDefault ();
		}

		/// <summary>
		/// No Awake runs here, whereas Unity calls a new component's Awake at once when its object
		/// is active; this stub calls Awake only through PlayerLoop.Wake.
		/// </summary>
		public T AddComponent<T> () where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		/// <summary>
		/// Calls the named method on every script of this object; a string argument is converted to
		/// the parameter's type, a missing one passed as the default.
		/// </summary>
		public void SendMessage (string methodName, object value = null) {
			// Unlike Unity's SendMessage, this reaches inactive objects, passes silently when no
			// script has the method instead of logging an error, and converts a string argument
			// rather than requiring a matching type.
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour> ().ToList ()) {
				MethodInfo method = PlayerLoop.Method (script.GetType (), methodName);
				if (method == null)
					continue;
				ParameterInfo[] ps = method.GetParameters ();
				object[] args = ps.Select (p => value is string && p.ParameterType != typeof(string)
					? Convert.ChangeType (value, p.ParameterType, System.Globalization.CultureInfo.InvariantCulture) : value).ToArray ();
				method.Invoke (script, args);
			}
		}
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T> () where T : class { return gameObject.GetComponent<T> (); }
	}

	/// <summary>
	/// Position only: a child's position is its parent's plus its local position.
	/// </summary>
	public class Transform : Component {
		Transform parentTransform;
		public Vector3 localPosition;

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent {
			get { return parentTransform; }
			set { Vector3 p = position; parentTransform = value; position = p; }
		}
	}

	public class RectTransform : Component {
		public Vector2 anchoredPosition;
	}

	public class MonoBehaviour : Component {
		class Routine { public string name; public IEnumerator body; public float wait; }
		List<Routine> routines = new List<Routine> ();

		public void StartCoroutine (IEnumerator routine) { Run (new Routine { body = routine }); }

		public void StartCoroutine (string methodName) {
			Run (new Routine { name = methodName, body = (IEnumerator)PlayerLoop.Method (GetType (), methodName).Invoke (this, null) });
		}

		public void StopCoroutine (string methodName) { routines.RemoveAll (r => r.name == methodName); }

		void Run (Routine routine) {
			if (!routine.body.MoveNext ())
				return;
			WaitForSeconds wait = routine.body.Current as WaitForSeconds;
			routine.wait = wait == null ? 0 : wait.seconds;
			if (!routines.Contains (routine))
				routines.Add (routine);
		}

		/// <summary>
		/// A routine resumes once its WaitForSeconds has counted down in scaled time, or on the
		/// next frame after a plain yield.
		/// </summary>
		internal void StepCoroutines () {
			foreach (Routine routine in routines.ToList ()) {
				if (!routines.Contains (routine))
					continue;
				routine.wait -= Time.deltaTime;
				if (routine.wait > 0)
					continue;
				routines.Remove (routine);
				Run (routine);
			}
		}
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// The engine's part that the console start calls: wake the scene, then run frames.
	/// </summary>
	public static class PlayerLoop {
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();
		static List<Action> answers = new List<Action> ();
		public const float frameTime = 1f / 60;

		internal static MethodInfo Method (Type type, string name) {
			if (!methods.TryGetValue ((type, name), out MethodInfo method)) {
				method = type.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault (m => m.Name == name);
				methods [(type, name)] = method;
			}
			return method;
		}

		public static void Reset () {
			GameObject.all.Clear ();
			touching.Clear ();
			answers.Clear ();
			Time.timeScale = 1;
		}

		static IEnumerable<T> Scripts<T> (bool activeOnly) {
			return GameObject.all.ToList ().Where (g => !activeOnly || g.activeInHierarchy).SelectMany (g => g.components.OfType<T> ());
		}

		/// <summary>
		/// Every Awake in the order the objects were made, then every Start.
		/// </summary>
		public static void Wake () {
			// Awake and Start reach every object, active or not, where Unity waits to call them
			// until an object is first active.
			Broadcast ("Awake");
			Broadcast ("Start");
		}

		/// <summary>
		/// A service's answer, run at the start of the next frame.
		/// </summary>
		public static void NextFrame (Action answer) { answers.Add (answer); }

		public static void Broadcast (string methodName, object value = null) {
			foreach (GameObject g in GameObject.all.ToList ())
				g.SendMessage (methodName, value);
		}

		/// <summary>
		/// One frame: the services' answers, Update of the scripts on active objects, then
		/// coroutines, then trigger contacts that have just begun.
		/// </summary>
		public static void Frame () {
			Time.deltaTime = frameTime * Time.timeScale;
			List<Action> now = answers.ToList ();
			answers.Clear ();
			now.ForEach (answer => answer ());
			foreach (GameObject g in GameObject.all.Where (g => g.activeInHierarchy).ToList ())
				g.SendMessage ("Update");
			// Coroutines step on every script, including those on inactive objects, while Unity
			// stops an object's coroutines when it is deactivated.
			foreach (MonoBehaviour script in Scripts<MonoBehaviour> (false))
				script.StepCoroutines ();
			List<Collider> colliders = Scripts<Collider> (true).ToList ();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders [i], b = colliders [j];
					// Any two overlapping colliders on active objects raise OnTriggerEnter on
					// both, without Unity's need for a trigger flag or a Rigidbody.
					if (!a.Overlaps (b)) {
						touching.Remove ((a, b));
					} else if (touching.Add ((a, b))) {
						a.gameObject.SendMessage ("OnTriggerEnter", b);
						b.gameObject.SendMessage ("OnTriggerEnter", a);
					}
				}
			}
		}
	}

	/// <summary>
	/// A box of the given size around the object's position.
	/// </summary>
	public class Collider : Component {
		public Vector3 size = Vector3.one;

		internal bool Overlaps (Collider other) {
			Vector3 d = transform.position - other.transform.position;
			Vector3 s = (size + other.size) * .5f;
			return Math.Abs (d.x) < s.x && Math.Abs (d.y) < s.y && Math.Abs (d.z) < s.z;
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public static Vector3 back { get { return new Vector3 (0, 0, -1); } }
		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float f) { return new Vector3 (a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator * (float f, Vector3 a) { return a * f; }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color Lerp (Color from, Color to, float t) {
			t = Math.Clamp (t, 0, 1);
			return new Color (from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}
	}

	public static class Mathf {
		public static int Abs (int value) { return Math.Abs (value); }
		public static int Max (int a, int b) { return Math.Max (a, b); }
		public static int RoundToInt (float f) { return (int)Math.Round (f); }
	}

	public static class Random {
		static System.Random random = new System.Random ();
		public static void InitState (int seed) { random = new System.Random (seed); }
		public static float value { get { return (float)random.NextDouble (); } }
		public static int Range (int min, int max) { return random.Next (min, max); }
	}

	public static class Time {
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
	}

	/// <summary>
	/// The tap the console start passes: a press at mousePosition for one frame.
	/// </summary>
	public static class Input {
		public static bool mouseDown;
		public static Vector3 mousePosition;
		public static bool GetMouseButtonDown (int button) { return button == 0 && mouseDown; }
	}

	public static class Screen {
		public static int width = 720;
		public static int height = 1280;
	}

	public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, French, Portuguese, Spanish, Vietnamese, Unknown }

	public static class Application {
		public static int targetFrameRate;
		public static string persistentDataPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "cube-arcade");

		/// <summary>
		/// The language of the LANG setting: en, fr, pt, zh, vi and es are known.
		/// </summary>
		public static SystemLanguage systemLanguage {
			get {
				string lang = (Environment.GetEnvironmentVariable ("LANG") ?? "") + "  ";
				switch (lang.Substring (0, 2)) {
					case "en": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "pt": return SystemLanguage.Portuguese;
					case "zh": return SystemLanguage.Chinese;
					case "vi": return SystemLanguage.Vietnamese;
					case "es": return SystemLanguage.Spanish;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		public static void OpenURL (string url) { Console.WriteLine ("OpenURL " + url); }
	}

	public static class SystemInfo {
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static bool graphicsMultiThreaded { get { return false; } }
	}

	public static class QualitySettings {
		public static int antiAliasing;
	}

	/// <summary>
	/// Saved as key=value lines in PlayerPrefs.txt under Application.persistentDataPath.
	/// </summary>
	public static class PlayerPrefs {
		static string file;
		static Dictionary<string, int> prefs;

		static Dictionary<string, int> Prefs {
			get {
				string path = Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt");
				if (path != file) {
					file = path;
					prefs = File.Exists (path) ? File.ReadAllLines (path).Select (l => l.Split ('=')).ToDictionary (p => p [0], p => int.Parse (p [1])) : new Dictionary<string, int> ();
				}
				return prefs;
			}
		}

		public static int GetInt (string key) { return Prefs.TryGetValue (key, out int value) ? value : 0; }

		public static void SetInt (string key, int value) {
			Prefs [key] = value;
			Directory.CreateDirectory (Application.persistentDataPath);
			// The file is rewritten on every SetInt, where Unity writes its preferences on Save or
			// on quit.
			File.WriteAllLines (file, prefs.Select (p => p.Key + "=" + p.Value));
		}
	}

	public class Camera : Component {
		public Color backgroundColor;
		/// <summary>
		/// A camera on an inactive object still counts here, while Unity's Camera.main returns only
		/// an enabled camera.
		/// </summary>
		public static Camera main { get { return GameObject.all.Where (g => g.tag == "MainCamera").Select (g => g.GetComponent<Camera> ()).FirstOrDefault (); } }
	}

	public class TextAsset {
		public string text;
		public TextAsset (string text) { this.text = text; }
	}

	public class TextMesh : Component {
		public string text;
	}

	public class Animator : Component {
		public string trigger;
		public void SetTrigger (string name) { trigger = name; }
		public void Play (int stateNameHash, int layer, float normalizedTime) { }
	}

	public class AudioSource : Component {
		public float volume = 1;
		public bool isPlaying;
		/// <summary>
		/// isPlaying stays true after Play, unlike Unity, where it turns false once the clip ends.
		/// </summary>
		public void Play () { isPlaying = true; }
	}

	public class ParticleSystem : Component {
		public void Play () { }
	}

	public class Material {
		public Texture2D mainTexture;
		Dictionary<string, Color> colors = new Dictionary<string, Color> ();
		public void SetColor (string name, Color color) { colors [name] = color; }
		public Color GetColor (string name) { return colors.TryGetValue (name, out Color color) ? color : default(Color); }
	}

	public class Renderer : Component {
		public Material[] materials = { new Material () };
		public Material material { get { return materials [0]; } }
	}

	public class MeshRenderer : Renderer { }

	public class Sprite {
		public Texture2D texture;
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	/// <summary>
	/// No art ships with the scripts: every texture loaded is a blank 256x256 placeholder.
	/// </summary>
	public static class Resources {
		public static Object Load (string path, Type systemTypeInstance) { return new Texture2D (256, 256); }
		public static void UnloadUnusedAssets () { }
	}

	public class Object { }

	public enum TextureFormat { RGB24 }

	public class Texture2D : Object {
		public int width, height;
		Color[] pixels;

		public Texture2D (int width, int height) { Resize (width, height); }
		public Texture2D (int width, int height, TextureFormat format, bool mipChain) : this (width, height) { }

		public bool Resize (int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			return true;
		}

		/// <summary>
		/// Nothing is rendered, so there is no screen to read: the pixels stay as they are.
		/// </summary>
		public void ReadPixels (Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply () { }

		/// <summary>
		/// An 8-bit RGB PNG of the pixels, top row first.
		/// </summary>
		public byte[] EncodeToPNG () {
			byte[] raw = new byte[height * (1 + width * 3)];
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					Color c = pixels [(height - 1 - y) * width + x];
					int at = y * (1 + width * 3) + 1 + x * 3;
					raw [at] = (byte)(Math.Clamp (c.r, 0, 1) * 255);
					raw [at + 1] = (byte)(Math.Clamp (c.g, 0, 1) * 255);
					raw [at + 2] = (byte)(Math.Clamp (c.b, 0, 1) * 255);
				}
			}
			MemoryStream deflated = new MemoryStream ();
			using (ZLibStream z = new ZLibStream (deflated, CompressionLevel.Fastest, true))
				z.Write (raw);
			MemoryStream png = new MemoryStream ();
			png.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk (png, "IHDR", BigEndian (width).Concat (BigEndian (height)).Concat (new byte[] { 8, 2, 0, 0, 0 }).ToArray ());
			Chunk (png, "IDAT", deflated.ToArray ());
			Chunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}

		static byte[] BigEndian (int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static void Chunk (Stream png, string type, byte[] data) {
			byte[] typeAndData = Encoding.ASCII.GetBytes (type).Concat (data).ToArray ();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typeAndData) {
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			png.Write (BigEndian (data.Length));
			png.Write (typeAndData);
			png.Write (BigEndian ((int)~crc));
		}
	}

	/// <summary>
	/// The device's Java side: a static call is printed with its class, method and arguments.
	/// </summary>
	public class AndroidJavaClass : IDisposable {
		string className;
		public AndroidJavaClass (string className) { this.className = className; }
		public void CallStatic (string methodName, params object[] args) {
			Console.WriteLine ("AndroidJavaClass " + className + "." + methodName + "(" + string.Join (", ", args) + ")");
		}
		public void Dispose () { }
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class HeaderAttribute : Attribute {
		public HeaderAttribute (string header) { }
	}

	public static class Social {
		public static SocialPlatforms.ISocialPlatform Active;
		public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore (long score, string board, Action<bool> callback) { Active.ReportScore (score, board, callback); }
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore (long score, string board, System.Action<bool> callback);
	}

	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate (System.Action<bool> callback);
	}

	public interface IAchievement { }
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
	}

	public class Image : Component {
		public Sprite sprite;
		public Color color;
	}
}
