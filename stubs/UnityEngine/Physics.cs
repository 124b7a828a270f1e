// Stand-in of the Unity engine: axis-aligned box colliders, raycasts, rigidbodies moved by their
// velocity under gravity with OnCollisionEnter on both objects, and perspective cameras.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public struct LayerMask
	{
		public int value;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public class Collider : Component {}

	// An axis-aligned box around the object's position (moved by center), of its size times the object's scale.
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;

		// Where along from->to (0..1) the segment enters the box, or -1.
		internal float enter(Vector3 from, Vector3 to)
		{
			Vector3 c = transform.TransformPoint(center), h = Vector3.Scale(transform.lossyScale, size) * 0.5f;
			float[] o = { from.x, from.y, from.z }, d = { to.x - from.x, to.y - from.y, to.z - from.z };
			float[] lo = { c.x - Math.Abs(h.x), c.y - Math.Abs(h.y), c.z - Math.Abs(h.z) };
			float[] hi = { c.x + Math.Abs(h.x), c.y + Math.Abs(h.y), c.z + Math.Abs(h.z) };
			float t0 = 0, t1 = 1;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-9f) {
					if (o[i] < lo[i] || o[i] > hi[i]) return -1;
					continue;
				}
				float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
				t0 = Math.Max(t0, Math.Min(a, b));
				t1 = Math.Min(t1, Math.Max(a, b));
			}
			return t0 <= t1 && t0 > 0 ? t0 : -1;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		static IEnumerable<BoxCollider> colliders => EngineLoop.sceneObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider>()).ToList();

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (BoxCollider c in colliders.Where(c => ((1 << c.gameObject.layer) & layerMask) != 0)) {
				float t = c.enter(ray.origin, ray.origin + ray.direction * maxDistance);
				if (t >= 0 && t * maxDistance < hit.distance) {
					hit = new RaycastHit { distance = t * maxDistance, point = ray.origin + ray.direction * (t * maxDistance), collider = c };
				}
			}
			return hit.collider != null;
		}

		// Moves each rigidbody along its exact path under gravity for dt; the first box its path enters stops
		// that move, and both objects hear OnCollisionEnter.
		internal static void step(float dt)
		{
			if (dt <= 0) return;
			foreach (Rigidbody rb in EngineLoop.sceneObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToList()) {
				if (rb.isKinematic) continue;
				// Only gravity accelerates the body and angularVelocity is never applied, so
				// bodies don't spin as they would in Unity.
				Vector3 a = gravity;
				Vector3 from = rb.transform.position, to = from + rb.velocity * dt + a * (0.5f * dt * dt);
				BoxCollider first = null;
				float best = 2;
				foreach (BoxCollider c in colliders.Where(c => c.gameObject != rb.gameObject)) {
					float t = c.enter(from, to);
					if (t >= 0 && t < best) { best = t; first = c; }
				}
				if (first == null) {
					rb.transform.position = to;
					rb.velocity += a * dt;
					continue;
				}
				// A hit stops the body at the entry point but leaves its velocity unchanged, with
				// no bounce or friction, unlike Unity's contact solver.
				Vector3 point = from + (to - from) * best;
				rb.transform.position = point;
				ContactPoint[] contacts = { new ContactPoint { point = point } };
				rb.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = first.gameObject, contacts = contacts });
				first.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = rb.gameObject, contacts = contacts });
			}
		}
	}

	public class Material
	{
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main => EngineLoop.sceneObjects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

		public Ray ScreenPointToRay(Vector3 p)
		{
			float tan = MathF.Tan(fieldOfView * MathF.PI / 360f), aspect = Screen.width / (float)Screen.height;
			Vector3 d = new Vector3((2 * p.x / Screen.width - 1) * tan * aspect, (2 * p.y / Screen.height - 1) * tan, 1);
			// The ray starts at the camera's own position, while Unity starts it on the near clip
			// plane.
			return new Ray(transform.position, transform.rotation * d);
		}
	}
}
