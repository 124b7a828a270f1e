// The host example: does Unity's part for the game's scripts. It builds the scene the game loads, runs the
// frames, hands the player's commands to the scripts and tells what changed on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// A fixed step of 1/30 s, so "wait 1" runs 1 / (1/30) = 30 frames and "wait 0.5" runs 15.
	/// </summary>
	public const float frameTime = 1f / 30f;
	/// <summary>
	/// Collects the lines that print writes between calls; flush returns them and empties the
	/// buffer, so each result of start or run holds only what happened during that call.
	/// </summary>
	static readonly StringBuilder output = new StringBuilder();
	/// <summary>
	/// The screen as last reported, mapping path to text. Null means the next flush prints the
	/// whole screen instead of the changes; a scene load and "show" both set it to null.
	/// </summary>
	static Dictionary<string, string> shown;
	/// <summary>
	/// Set by "show" so that the next full print also lists objects with no text, and leaves out
	/// the [+] list; flush clears it after one use.
	/// </summary>
	static bool showAll;
	/// <summary>
	/// Objects that were inactive just after the scene was built; a full print marks those that
	/// have since turned on with [+].
	/// </summary>
	static List<GameObject> builtHidden = new List<GameObject>();

	static void print(string line) => output.AppendLine(line);

	// The commands' numbers are written with a dot, whatever the device's language.
	static float num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// Opens a scene on a data folder (PlayerPrefs, avatars, caches) and returns what it shows.
	public static string start(string scene, string dataFolder)
	{
		// Both the default for new threads and the current thread are set, so the scripts' own
		// number formatting and parsing also use a dot.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// The loop is reset first, so a second start does not keep objects from the previous
		// scene.
		EngineLoop.reset();
		Facebook.Unity.FB.LogOut();
		// dataPath is derived from persistentDataPath, so it must be set after it.
		Application.persistentDataPath = Path.GetFullPath(dataFolder);
		Application.dataPath = Path.Combine(Application.persistentDataPath, "Data");
		Application.quit = false;
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "avatars"));
		// These hooks turn effects outside the game (links, web requests, sign-in events, sounds,
		// script errors) into lines of the report.
		Application.onOpenURL = url => print("[open] " + url);
		WWW.onRequest = url => print("[http] " + url);
		Facebook.Unity.FB.onEvent = s => print("[facebook] " + s);
		AudioSource.onPlay = s => print("[sound] " + s.gameObject.name + (s.clip != null ? " " + s.clip.name : "") + " volume " + s.volume.ToString("0.##"));
		EngineLoop.onError = e => print("[error] " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
		// Scene changes requested by the scripts call sceneLoader too; clearing shown makes the
		// report after any scene change a full one.
		EngineLoop.sceneLoader = name => {
			print("[scene] " + name);
			shown = null;
			Scenes.build(name);
			// The snapshot is taken after the build and before any frame runs.
			builtHidden = EngineLoop.sceneObjects.Where(o => !o.activeInHierarchy).ToList();
		};
		EngineLoop.loading = true;
		EngineLoop.sceneLoader(scene);
		EngineLoop.endLoad();
		// Three frames run before the first report, so the scripts have acted on the new scene.
		frames(3);
		return flush();
	}

	public static void stop() => PlayerPrefs.Save();

	static void frames(int n)
	{
		// The loop stops as soon as a script sets Application.quit, so no frames run after a quit.
		for (int i = 0; i < n && !Application.quit; i++) {
			EngineLoop.step(frameTime);
			// The key is cleared after every frame, so one "key" command counts as a single press.
			Input.keyDown = KeyCode.None;
		}
	}

	// Runs one command line; several calls joined by ';' are one click.
	public static string run(string line)
	{
		// Runs of spaces are dropped, so a blank line gives no words, returns nothing and runs no
		// frames.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return string.Empty;
		switch (w[0]) {
		case "wait":
			frames((int)Math.Round(num(w[1]) / frameTime));
			break;
		case "show":
			shown = null;
			showAll = true;
			break;
		case "key":
			// Every "key" command sends Escape, whatever words follow it.
			Input.keyDown = KeyCode.Escape;
			frames(3);
			break;
		case "touch":
			// One point, held for one frame and then released by press.
			press(new[] { new Vector3(num(w[1]), num(w[2]), 0) });
			break;
		case "swipe":
			Vector3 a = new Vector3(num(w[1]), num(w[2]), 0), b = new Vector3(num(w[3]), num(w[4]), 0);
			// The drag passes through start, midpoint and end, one frame each; for example, 100
			// 100 to 100 300 passes 100 200.
			press(new[] { a, (a + b) * 0.5f, b });
			break;
		// The value is the rest of the words joined again with single spaces, so it may contain
		// spaces, but runs of spaces collapse to one.
		case "set":
			set(find(w[1]), string.Join(" ", w.Skip(2)));
			frames(3);
			break;
		default:
			// Any other first word is a call "path method [argument]". The split stops at three
			// parts so the argument keeps its spaces. Each ';' part is invoked in order before the
			// three frames, so together they act as one click.
			foreach (string call in line.Split(';')) invoke(call.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
			frames(3);
			break;
		}
		// The quit is reported after the frames, once a script has asked for it.
		if (Application.quit) print("[quit]");
		return flush();
	}

	/// <summary>
	/// The button is held at each point for one frame, so the scripts see the drag, then released.
	/// The three frames after the release let code that reacts to the release run, such as a ball
	/// kicked on release.
	/// </summary>
	static void press(Vector3[] points)
	{
		foreach (Vector3 p in points) {
			Input.mousePosition = p;
			Input.mouseDown = true;
			frames(1);
		}
		Input.mouseDown = false;
		frames(3);
	}

	static GameObject find(string path)
	{
		// The first part is matched by name against every scene object, and the first match wins.
		// Each later part is a child index when it parses as a number, otherwise the first child
		// with that name. A missing object throws, and invoke reports the exception.
		string[] parts = path.Split('/');
		GameObject g = EngineLoop.sceneObjects.FirstOrDefault(o => o.name == parts[0])
			?? throw new ArgumentException("no object " + parts[0]);
		foreach (string part in parts.Skip(1)) {
			Transform t = g.transform;
			g = int.TryParse(part, out int i) ? t.GetChild(i).gameObject
				: Enumerable.Range(0, t.childCount).Select(t.GetChild).First(c => c.gameObject.name == part).gameObject;
		}
		return g;
	}

	// Calls a method on the object, or on the script that holds the object (a button) in a field; a button
	// that is not interactable calls nothing.
	static void invoke(string[] w)
	{
		try {
			GameObject g = find(w[0]);
			// An object without a Button gives null, which is not false, so it passes this check.
			if (g.GetComponent<Button>()?.interactable == false) {
				print("[disabled] " + w[0]);
				return;
			}
			// Holders are the scripts that have a public field holding g or one of g's components,
			// such as a panel script that references its button.
			var holders = EngineLoop.sceneObjects.SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(c => c.GetType().GetFields()
				.Any(f => f.GetValue(c) is UnityEngine.Object v && (v == g || g.GetComponents<Component>().Contains(v))));
			// Targets are searched in order: the object, then its components, then the holders.
			// The first public method with the right name that takes one parameter (when an
			// argument is given) or none is called, and only that one.
			foreach (object target in new object[] { g }.Concat(g.GetComponents<Component>()).Concat(holders)) {
				MethodInfo m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == w[1] && x.GetParameters().Length == (w.Length > 2 ? 1 : 0));
				if (m == null) continue;
				// The argument text is converted to the parameter's type with a dot for decimals;
				// for example, "0.5" becomes the float 0.5.
				object[] args = w.Length > 2 ? new[] { Convert.ChangeType(w[2], m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) } : null;
				m.Invoke(target, args);
				return;
			}
			print("[error] " + w[0] + " has no " + w[1]);
		} catch (Exception e) {
			// Reflection wraps an exception thrown inside the called method in a
			// TargetInvocationException; unwrapping it reports the script's own exception.
			e = e is TargetInvocationException ? e.InnerException : e;
			print("[error] " + e.GetType().Name + ": " + e.Message);
		}
	}

	/// <summary>
	/// Checks InputField, then Slider, then Dropdown. A slider's value is parsed with a dot and a
	/// dropdown's as a whole number; any other object is left unchanged, with no message.
	/// </summary>
	static void set(GameObject g, string value)
	{
		if (g.GetComponent<InputField>() != null) g.GetComponent<InputField>().text = value;
		else if (g.GetComponent<Slider>() != null) g.GetComponent<Slider>().value = num(value);
		else if (g.GetComponent<Dropdown>() != null) g.GetComponent<Dropdown>().value = int.Parse(value);
	}

	// A short unique path: the name, or the parent's path and the name or place among its siblings.
	static string path(GameObject g)
	{
		// The bare name is used when it is unique in the scene or the object has no parent.
		// Otherwise the path is the parent's path plus the name if it is unique among siblings, or
		// else the sibling index. For example, two "item" children of "list" become "list/0" and
		// "list/1".
		if (EngineLoop.sceneObjects.Count(o => o.name == g.name) == 1 || g.transform.parent == null) return g.name;
		Transform p = g.transform.parent;
		var siblings = Enumerable.Range(0, p.childCount).Select(p.GetChild).ToList();
		return path(p.gameObject) + "/" + (siblings.Count(s => s.gameObject.name == g.name) == 1 ? g.name : siblings.IndexOf(g.transform).ToString());
	}

	// What is on screen: each active object, with its text where it has one.
	public static Dictionary<string, string> screen()
	{
		var now = new Dictionary<string, string>();
		// The list is copied first, so path and component lookups run over a fixed set.
		foreach (GameObject g in EngineLoop.sceneObjects.Where(o => o.activeInHierarchy).ToList()) {
			Sprite sprite = g.GetComponent<Image>()?.sprite;
			// Text comes first, then an InputField's text, then the sprite name in brackets; null
			// means the object has nothing to show.
			string text = g.GetComponent<Text>()?.text ?? g.GetComponent<InputField>()?.text ?? (sprite != null ? "[" + sprite.name + "]" : null);
			// Newlines become " / " so each entry stays on one report line. Two objects with the
			// same path leave only the later one.
			now[path(g)] = text?.Replace("\n", " / ");
		}
		return now;
	}

	static string flush()
	{
		var now = screen();
		// Full print: entries with text, or every entry after "show".
		if (shown == null) {
			foreach (var p in now.Where(p => showAll || !string.IsNullOrEmpty(p.Value))) print(p.Value == null ? p.Key : p.Key + ": " + p.Value);
			foreach (GameObject g in builtHidden.Where(o => o.activeInHierarchy && !showAll)) print("[+] " + path(g));
			shown = now;
			showAll = false;
		}
		// New paths print as "[+] path" when they have no text, or as "path: text"; a changed text
		// prints again. Right after a full print, shown equals now, so this prints nothing.
		foreach (var p in now) {
			if (!shown.ContainsKey(p.Key)) {
				print(p.Value == null ? "[+] " + p.Key : p.Key + ": " + p.Value);
			} else if (shown[p.Key] != p.Value) {
				print(p.Key + ": " + p.Value);
			}
		}
		foreach (string gone in shown.Keys.Where(k => !now.ContainsKey(k))) {
			// A vanished path is reported only if it is top-level or its parent is still on
			// screen, so a whole subtree that disappears is reported only by its top.
			if (!gone.Contains('/') || now.ContainsKey(gone.Substring(0, gone.LastIndexOf('/')))) print("[-] " + gone);
		}
		shown = now;
		string s = output.ToString();
		output.Clear();
		return s;
	}
}
