// Stand-in of the Unity engine: time, input, screen, application, PlayerPrefs, Resources, scene loading,
// sound sources and the Animator (whose animation events come from the host's clip table).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1f;
	}

	public enum KeyCode { None, Escape }

	// Fed by the host before each frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseDown;
		public static KeyCode keyDown;

		/// <summary>
		/// Buttons other than 0 always read as up here, while Unity reports the right and middle
		/// buttons as 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && mouseDown;
		public static bool GetKeyDown(KeyCode key) => key == keyDown;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public enum SystemLanguage { English }

	public static class Application
	{
		public static string persistentDataPath;
		public static string dataPath;
		public static string version = "1.0";
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static Action<string> onOpenURL = url => Console.WriteLine("[open] " + url);
		public static bool quit;

		public static void OpenURL(string url) => onOpenURL(url);

		public static void Quit() => quit = true;
	}

	public static class QualitySettings
	{
		public static int level;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
	}

	public static class Debug
	{
		public static Action<string> onLog = s => {};

		public static void Log(object message) => onLog(message?.ToString());
	}

	// Each key holds one type; kept in a file under Application.persistentDataPath.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, object> prefs
		{
			get {
				if (values != null && loadedFrom == file) return values;
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (File.Exists(file)) {
					foreach (string line in File.ReadAllLines(file)) {
						string[] p = line.Split('\t', 3);
						string v = p[2].Replace("\\n", "\n");
						values[p[1]] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
							: p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				}
				return values;
			}
		}

		public static void SetInt(string key, int value) => prefs[key] = value;
		public static void SetFloat(string key, float value) => prefs[key] = value;
		public static void SetString(string key, string value) => prefs[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static void DeleteKey(string key) => prefs.Remove(key);

		/// <summary>
		/// Values reach the file only through this call, while Unity also writes them out when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(file, prefs.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + p.Key + "\t"
				+ Convert.ToString(p.Value, CultureInfo.InvariantCulture).Replace("\n", "\\n")));
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	// Text assets come from the Resources folder beside the build; art is a blank placeholder.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (typeof(T) == typeof(TextAsset)) {
				string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
				return file == null ? null : (T)(Object)new TextAsset { name = name, text = File.ReadAllText(file) };
			}
			// A Sprite or GameObject is made for any path, even one with no asset behind it, where
			// Unity's Load gives null.
			if (typeof(T) == typeof(Sprite)) return (T)(Object)new Sprite { name = name };
			if (typeof(T) == typeof(GameObject)) return (T)(Object)EngineLoop.makePrefab(new GameObject(name));
			return null;
		}
	}

	public class AudioClip : Object {}

	public class AudioSource : Behaviour
	{
		public static Action<AudioSource> onPlay = s => {};
		public float volume = 1f;
		public AudioClip clip;

		public void Play() => onPlay(this);
	}

	public class Animator : Behaviour
	{
		// The clip table: state name -> the animation event sent to the object when that clip ends.
		public static Dictionary<string, string> clipEvents = new Dictionary<string, string>();
		public static float clipLength = 0.5f;

		public string state;
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		float left = -1;

		public void Play(string stateName)
		{
			if (!gameObject.activeInHierarchy) return;
			state = stateName;
			left = clipEvents.ContainsKey(stateName) ? clipLength : -1;
		}

		/// <summary>
		/// Only stores the value and nothing reads it, so no transition follows, unlike Unity's
		/// state machine.
		/// </summary>
		public void SetBool(string name, bool value) => bools[name] = value;

		internal override void tick(float dt)
		{
			if (left < 0) return;
			left -= dt;
			if (left < 0) gameObject.SendMessage(clipEvents[state]);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string name) => EngineLoop.sceneToLoad = name;

		public static void LoadSceneAsync(string name) => EngineLoop.sceneToLoad = name;
	}
}
