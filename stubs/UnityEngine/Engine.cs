// Stand-in for the engine's frame loop and its services: time, scenes, resources, the log and
// stored preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine {
	/// <summary>
	/// The host's entries: it registers the scenes, loads one with Application.LoadLevel and runs
	/// frames of a fixed 0.02 s.
	/// </summary>
	public static class Engine {
		public static List<Action> scenes = new List<Action>();
		public static bool quit;
		/// <summary>
		/// Exceptions thrown by the scripts, logged as the engine logs them.
		/// </summary>
		public static int exceptions;

		/// <summary>
		/// The live scene objects.
		/// </summary>
		public static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<Object, float>> pending = new List<KeyValuePair<Object, float>>();
		internal static bool collidersChanged;
		static Collider[] colliders;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>
		/// Start for new scripts, FixedUpdate unless time stands still, triggers, Update, OnGUI,
		/// then the destructions that are due.
		/// </summary>
		public static void Frame() {
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.time += Time.deltaTime;
			for (List<MonoBehaviour> fresh = Scripts(false); fresh.Count > 0; fresh = Scripts(false)) {
				foreach (MonoBehaviour b in fresh) {
					b.started = true;
					if (b)
						Send(b, "Start");
				}
			}
			if (Time.timeScale > 0)
				Pass("FixedUpdate");
			Physics.CheckTriggers();
			Pass("Update");
			GUI.drawn.Clear();
			Pass("OnGUI");
			GUI.click = null;
			Input.keys.Clear();
			Input.buttons.Clear();
			foreach (KeyValuePair<Object, float> p in pending.ToArray()) {
				if (p.Value <= Time.time) {
					pending.Remove(p);
					p.Key.Kill();
				}
			}
		}

		static List<MonoBehaviour> Scripts(bool started) {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				foreach (Component c in g.components)
					if (c is MonoBehaviour && ((MonoBehaviour)c).started == started)
						list.Add((MonoBehaviour)c);
			return list;
		}

		static void Pass(string message) {
			foreach (MonoBehaviour b in Scripts(true))
				if (b)
					Send(b, message);
		}

		/// <summary>
		/// Calls the script's method of that name, private or public, if it has one.
		/// </summary>
		internal static void Send(MonoBehaviour b, string message, params object[] args) {
			string key = b.GetType().FullName + "." + message;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
				methods[key] = m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null)
				return;
			try {
				m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
			} catch (Exception e) {
				exceptions++;
				Debug.Log(e);
			}
		}

		internal static Collider[] Colliders() {
			if (collidersChanged || colliders == null) {
				List<Collider> list = new List<Collider>();
				foreach (GameObject g in objects)
					foreach (Component c in g.components)
						if (c is Collider)
							list.Add((Collider)c);
				colliders = list.ToArray();
				collidersChanged = false;
			}
			return colliders;
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Application {
		public static int loadedLevel { get; private set; }

		public static void Quit() {
			Engine.quit = true;
		}

		/// <summary>
		/// Destroys every scene object, then builds scene n from its registered setup.
		/// </summary>
		public static void LoadLevel(int n) {
			foreach (GameObject g in Engine.objects.ToArray())
				g.Kill();
			Engine.pending.Clear();
			loadedLevel = n;
			Engine.scenes[n]();
		}

		/// <summary>
		/// There is no renderer: only the path is logged.
		/// </summary>
		public static void CaptureScreenshot(string path) {
			Debug.Log("Screenshot " + path);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.Error.WriteLine(message);
		}

		/// <summary>
		/// There is no renderer: nothing is drawn.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) {
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) {
		}
	}

	/// <summary>
	/// Reads Resources/path.prefab, .mat or .guiskin from the working directory, plain JSON: a
	/// prefab is an object with name, tag, layer, position, euler, scale, components (each a class
	/// and the values of its fields, a resource's path for an engine object) and children.
	/// </summary>
	public static class Resources {
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

		public static Object Load(string path) {
			Object o;
			if (loaded.TryGetValue(path, out o))
				return o;
			string file = Path.Combine("Resources", path);
			if (File.Exists(file + ".prefab"))
				o = Read(JsonDocument.Parse(File.ReadAllText(file + ".prefab")).RootElement);
			else if (File.Exists(file + ".mat"))
				o = JsonSerializer.Deserialize<Material>(File.ReadAllText(file + ".mat"), options);
			else if (File.Exists(file + ".guiskin"))
				o = JsonSerializer.Deserialize<GUISkin>(File.ReadAllText(file + ".guiskin"), options);
			if (o != null && o.name == null)
				o.name = Path.GetFileName(path);
			return loaded[path] = o;
		}

		static T Get<T>(JsonElement e, string name, T otherwise) {
			JsonElement v;
			return e.TryGetProperty(name, out v) ? v.Deserialize<T>(options) : otherwise;
		}

		static GameObject Read(JsonElement e) {
			GameObject g = new GameObject(Get(e, "name", string.Empty), false);
			g.tag = Get(e, "tag", g.tag);
			g.layer = Get(e, "layer", 0);
			g.transform.localPosition = Get(e, "position", Vector3.zero);
			Vector3 euler = Get(e, "euler", Vector3.zero);
			g.transform.localRotation = Quaternion.Euler(euler.x, euler.y, euler.z);
			g.transform.localScale = Get(e, "scale", Vector3.one);
			foreach (JsonElement c in Get(e, "components", new JsonElement[0])) {
				string typeName = c.GetProperty("class").GetString();
				System.Type type = typeof(Object).Assembly.GetType("UnityEngine." + typeName);
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					type = type ?? a.GetType(typeName);
				Component component = (Component)Activator.CreateInstance(type);
				foreach (JsonProperty p in c.EnumerateObject()) {
					FieldInfo f = type.GetField(p.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					PropertyInfo property = type.GetProperty(p.Name);
					System.Type wanted = f != null ? f.FieldType : property != null ? property.PropertyType : null;
					if (wanted == null)
						continue;
					// A string stands for a resource where an engine object is wanted.
					object value = typeof(Object).IsAssignableFrom(wanted) ? Load(p.Value.GetString()) : p.Value.Deserialize(wanted, options);
					if (f != null)
						f.SetValue(component, value);
					else
						property.SetValue(component, value);
				}
				g.Add(component);
			}
			foreach (JsonElement child in Get(e, "children", new JsonElement[0]))
				Read(child).transform.SetParent(g.transform, false);
			return g;
		}
	}

	/// <summary>
	/// Kept in PlayerPrefs.txt in the working directory, one key and value a line, written by Save.
	/// </summary>
	public static class PlayerPrefs {
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					if (File.Exists(file))
						foreach (string line in File.ReadAllLines(file))
							values[line.Substring(0, line.LastIndexOf('\t'))] = line.Substring(line.LastIndexOf('\t') + 1);
				}
				return values;
			}
		}

		public static bool HasKey(string key) {
			return Values.ContainsKey(key);
		}

		public static float GetFloat(string key) {
			return HasKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : 0;
		}

		public static int GetInt(string key) {
			return HasKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : 0;
		}

		public static void SetFloat(string key, float value) {
			Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value) {
			Values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in Values)
				lines.Add(p.Key + "\t" + p.Value);
			File.WriteAllLines(file, lines);
		}
	}
}
