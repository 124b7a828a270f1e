// Stand-in of the Unity engine: objects, components, transforms, MonoBehaviour messages, coroutines,
// Invoke, and the player loop that the host example steps frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public string name;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;

		public static void Destroy(Object o) => EngineLoop.toDestroy.Add(o);

		public static T Instantiate<T>(T original) where T : Object => (T)EngineLoop.clone(original);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = Instantiate(original);
			Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}
	}

	public class SerializeField : Attribute {}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal bool activeFlag = true;
		internal bool isPrefab;
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			// Every GameObject gets a RectTransform here, while Unity gives a plain GameObject a
			// Transform and a RectTransform only to UI objects.
			transform = new RectTransform();
			transform.gameObject = this;
			components.Add(transform);
			EngineLoop.objects.Add(this);
		}

		public GameObject() : this("New Game Object") {}

		public bool activeSelf => activeFlag;
		public bool activeInHierarchy => activeFlag && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// SetActive sends no OnEnable or OnDisable message in this stub, unlike Unity; activating
		/// only runs Awake for components not yet awoken.
		/// </summary>
		public void SetActive(bool value)
		{
			if (value == activeFlag) return;
			activeFlag = value;
			if (value) EngineLoop.awakeTree(this);
			else EngineLoop.stopTree(this);
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);

		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type t)
		{
			if (t == typeof(Transform) || t == typeof(RectTransform)) return transform;
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			components.Add(c);
			if (!EngineLoop.loading) EngineLoop.awakeTree(this);
			return c;
		}

		/// <summary>
		/// Find compares the whole name only, while Unity's GameObject.Find also takes a path with
		/// slashes through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) =>
			EngineLoop.objects.FirstOrDefault(o => o.name == name && !o.isPrefab && o.activeInHierarchy);

		/// <summary>
		/// options is ignored here, so a message that no component has passes silently, unlike
		/// Unity, which logs an error under RequireReceiver.
		/// </summary>
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (Component c in components.ToList()) {
				EngineLoop.call(c, method, value);
			}
		}

		public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken, started;

		public GameObject gameObject { get => owner; internal set => owner = value; }
		public Transform transform => owner.transform;
		public new string name { get => owner.name; set => owner.name = value; }

		public T GetComponent<T>() => owner.GetComponent<T>();

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		public void SendMessage(string method, object value = null) => owner.SendMessage(method, value);

		internal virtual void tick(float dt) {}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, endOfFrame;
		internal float waitUntil = float.MinValue;
		internal int frame;
		internal Coroutine waitFor;
	}

	public class YieldInstruction {}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction {}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = this };
			co.stack.Push(routine);
			EngineLoop.coroutines.Add(co);
			EngineLoop.resume(co);
			return co;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in EngineLoop.coroutines.Where(c => c.owner == (object)this)) co.done = true;
		}

		public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);

		public void InvokeRepeating(string method, float time, float repeatRate) =>
			EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = method, due = Time.time + time, repeat = repeatRate });

		public void CancelInvoke() => EngineLoop.invokes.RemoveAll(i => i.owner == (object)this);

		public void CancelInvoke(string method) => EngineLoop.invokes.RemoveAll(i => i.owner == (object)this && i.method == method);
	}

	public class Transform : Component
	{
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Quaternion localRot = Quaternion.identity;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Quaternion localRotation { get => localRot; set => localRot = value.normalized(); }

		public Transform parent { get => parentT; set => SetParent(value); }

		public Vector3 position
		{
			get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentT == null ? localRot : parentT.rotation * localRot;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

		public int childCount => children.Count;

		public Transform GetChild(int i) => children[i];

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
			}
			if (gameObject.activeInHierarchy && !EngineLoop.loading) EngineLoop.awakeTree(gameObject);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRot * Vector3.Scale(localScale, p);
			return parentT == null ? local : parentT.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = (parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition;
			local = Quaternion.Inverse(localRot) * local;
			return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
		}

		public void Translate(Vector3 v) => position += rotation * v;
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
	}

	// The player loop: the host steps it; scenes are built by the host's sceneLoader.
	public static class EngineLoop
	{
		internal class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float due, repeat;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		internal static string sceneToLoad;
		public static bool loading;
		public static int frame;
		public static Action<string> sceneLoader;
		public static Action<Exception> onError = e => Console.WriteLine("[error] " + e);

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// Ends the run's scene and clears the loop, for the host's next start.
		public static void reset()
		{
			foreach (GameObject g in sceneObjects.Where(o => o.transform.parent == null).ToList()) destroy(g);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			toDestroy.Clear();
			sceneToLoad = null;
			Time.timeScale = 1f;
		}

		public static IEnumerable<GameObject> sceneObjects => objects.Where(o => !o.isPrefab && !o.destroyed);

		// Calls a message on one component, as Unity does: any access, errors logged and not thrown.
		internal static bool call(Component c, string method, object arg = null)
		{
			Type t = c.GetType();
			if (!methods.TryGetValue((t, method), out MethodInfo m)) {
				m = null;
				for (Type b = t; b != null && m == null; b = b.BaseType) {
					m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
				}
				methods[(t, method)] = m;
			}
			if (m == null) return false;
			try {
				object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
			} catch (TargetInvocationException e) {
				onError(e.InnerException);
			}
			return true;
		}

		public static void awakeTree(GameObject g)
		{
			if (loading || g.isPrefab || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToList()) {
				if (!c.awoken) {
					c.awoken = true;
					call(c, "Awake");
				}
			}
			foreach (Transform t in g.transform.children.ToList()) awakeTree(t.gameObject);
		}

		internal static void stopTree(GameObject g)
		{
			foreach (Coroutine co in coroutines.Where(co => co.owner.gameObject == g || isChildOf(co.owner.transform, g.transform))) co.done = true;
		}

		static bool isChildOf(Transform t, Transform p)
		{
			for (; t != null; t = t.parent) if (t == p) return true;
			return false;
		}

		// Ends scene building: every object built gets its Awake, as after a scene load.
		public static void endLoad()
		{
			loading = false;
			foreach (GameObject g in sceneObjects.Where(o => o.transform.parent == null).ToList()) awakeTree(g);
		}

		// Marks a tree as a prefab: an asset outside the scene, only instantiated.
		public static GameObject makePrefab(GameObject g)
		{
			g.isPrefab = true;
			foreach (Transform t in g.transform.children) makePrefab(t.gameObject);
			return g;
		}

		internal static Object clone(Object original)
		{
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = copyTree(root, null, map);
			copy.name = root.name + "(Clone)";
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform))) {
				for (Type b = pair.Key.GetType(); b != typeof(Component); b = b.BaseType) {
					// Every instance field is copied, private and unserialized ones too, unlike
					// Unity's Instantiate, which copies only serialized fields.
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						f.SetValue(pair.Value, remap(f.GetValue(pair.Key), map));
					}
				}
			}
			awakeTree(copy);
			return original is GameObject ? copy : map[original];
		}

		static object remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o && map.TryGetValue(o, out Object c)) return c;
			if (v is Object[] arr) {
				Array a = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) a.SetValue(remap(arr[i], map), i);
				return a;
			}
			return v;
		}

		static GameObject copyTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			bool wasLoading = loading;
			loading = true;
			GameObject c = new GameObject(g.name) { activeFlag = g.activeFlag, layer = g.layer, tag = g.tag };
			map[g] = c;
			map[g.transform] = c.transform;
			c.transform.SetParent(parent, false);
			c.transform.localPosition = g.transform.localPosition;
			c.transform.localRotation = g.transform.localRotation;
			c.transform.localScale = g.transform.localScale;
			((RectTransform)c.transform).anchoredPosition = ((RectTransform)g.transform).anchoredPosition;
			foreach (Component comp in g.components.Skip(1)) map[comp] = c.AddComponent(comp.GetType());
			foreach (Transform t in g.transform.children) copyTree(t.gameObject, c.transform, map);
			loading = wasLoading;
			return c;
		}

		internal static void resume(Coroutine co)
		{
			while (!co.done) {
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) {
					co.done = true;
					break;
				}
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					onError(e);
					co.done = true;
					break;
				}
				if (!more) {
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				co.frame = frame;
				object y = top.Current;
				if (y is IEnumerator nested) {
					co.stack.Push(nested);
					continue;
				}
				co.waitUntil = y is WaitForSeconds w ? Time.time + w.seconds : float.MinValue;
				co.endOfFrame = y is WaitForEndOfFrame;
				co.waitFor = y as Coroutine;
				break;
			}
		}

		/// <summary>
		/// Only Start and Update are sent each frame; Unity also sends FixedUpdate and LateUpdate,
		/// which this stub never calls.
		/// </summary>
		public static void step(float dt)
		{
			frame++;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Physics.step(Time.deltaTime);
			List<Component> active = sceneObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();
			foreach (Component c in active.Where(c => c.awoken && !c.started && c is MonoBehaviour)) {
				if (c.gameObject.activeInHierarchy && !c.destroyed) {
					c.started = true;
					call(c, "Start");
				}
			}
			// Update, like Start above, reaches components whose enabled field is false, unlike
			// Unity, which skips disabled Behaviours.
			foreach (Component c in active.Where(c => c.started && c.gameObject.activeInHierarchy && !c.destroyed)) call(c, "Update");
			foreach (Invocation i in invokes.Where(i => i.due <= Time.time).ToList()) {
				if (!invokes.Contains(i)) continue;
				if (i.repeat >= 0) i.due += Math.Max(i.repeat, 0.0001f);
				else invokes.Remove(i);
				if (!i.owner.destroyed) call(i.owner, i.method);
			}
			foreach (Coroutine co in coroutines.ToList()) {
				if (!co.done && !co.endOfFrame && co.frame < frame && Time.time >= co.waitUntil && (co.waitFor == null || co.waitFor.done)) resume(co);
			}
			foreach (Component c in active.Where(c => !c.destroyed && c.gameObject.activeInHierarchy)) c.tick(Time.deltaTime);
			foreach (Coroutine co in coroutines.Where(c => c.endOfFrame && !c.done).ToList()) {
				co.endOfFrame = false;
				resume(co);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Object o in toDestroy.ToList()) destroy(o);
			toDestroy.Clear();
			if (sceneToLoad != null) {
				string s = sceneToLoad;
				sceneToLoad = null;
				foreach (GameObject g in sceneObjects.Where(o => o.transform.parent == null).ToList()) destroy(g);
				objects.RemoveAll(o => o.isPrefab);
				loading = true;
				sceneLoader(s);
				endLoad();
			}
		}

		/// <summary>
		/// Destroying sends no OnDestroy or OnDisable message, unlike Unity.
		/// </summary>
		static void destroy(Object o)
		{
			if (o is Component c) {
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			if (!(o is GameObject g)) {
				o.destroyed = true;
				return;
			}
			foreach (Transform t in g.transform.children.ToList()) destroy(t.gameObject);
			g.destroyed = true;
			foreach (Component comp in g.components) comp.destroyed = true;
			g.transform.parent?.children.Remove(g.transform);
			objects.Remove(g);
			invokes.RemoveAll(i => i.owner.destroyed);
			foreach (Coroutine co in coroutines.Where(co => co.owner.destroyed)) co.done = true;
		}
	}
}
