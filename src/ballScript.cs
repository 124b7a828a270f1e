using UnityEngine;
using System;
using System.Globalization;

public class ballScript : MonoBehaviour {

	// The object told onBallShot: the scene's Target controller.
	public GameObject target;
	public CameraScript cameraScript;
	public SFX sfx;
	public float goalZ = 50f;
	public float minSwipe = 50f;

	Rigidbody rb;
	Vector3 startPos;
	bool playable = true;
	bool ready = true;
	bool pressed;
	Vector3 pressPos, releasePos;
	string shotData = string.Empty;

	void Awake () {
		rb = GetComponent<Rigidbody>();
		rb.isKinematic = true;
		startPos = transform.localPosition;
	}

	// A swipe (press, drag, release) kicks the ball towards where the release point meets the goal plane.
	void Update () {
		if (Input.GetMouseButton(0)) {
			if (!pressed) {
				pressed = true;
				pressPos = Input.mousePosition;
			}
			releasePos = Input.mousePosition;
			return;
		}
		if (!pressed) {
			return;
		}
		pressed = false;
		if (!playable || !ready || releasePos.y - pressPos.y < minSwipe) {
			return;
		}
		Ray ray = Camera.main.ScreenPointToRay(releasePos);
		if (ray.direction.z <= 0) {
			return;
		}
		Vector3 aim = ray.origin + ray.direction * ((goalZ - ray.origin.z) / ray.direction.z);
		float power = Mathf.Clamp01((releasePos - pressPos).magnitude / Screen.height);
		Vector3 spin = new Vector3(0, (releasePos.x - pressPos.x) / Screen.width * 10f, 0);
		shoot(aim, power, spin);
	}

	// The ball flies along its exact path under gravity, faster with more power, through the aim point;
	// from far it flies fast enough to get there within 1.8 s.
	void shoot(Vector3 aim, float power, Vector3 spin) {
		Vector3 from = transform.position;
		float flat = new Vector3(aim.x - from.x, 0, aim.z - from.z).magnitude;
		float t = flat / (Mathf.Max(12f, flat / 1.8f) + 18f * power);
		rb.isKinematic = false;
		rb.velocity = (aim - from - Physics.gravity * (0.5f * t * t)) / t;
		rb.angularVelocity = spin;
		ready = false;
		shotData = string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})*{3}*({4},{5},{6})", aim.x, aim.y, aim.z, power, spin.x, spin.y, spin.z);
		target.SendMessage("onBallShot");
		cameraScript.setFollow(true);
		sfx.playKick();
	}

	void OnCollisionEnter(Collision col) {
		rb.velocity = Vector3.zero;
		rb.isKinematic = true;
		col.gameObject.SendMessage("OnBallHit", col.contacts[0].point, SendMessageOptions.DontRequireReceiver);
	}

	public void reset() {
		rb.velocity = Vector3.zero;
		rb.isKinematic = true;
		transform.localPosition = startPos;
		cameraScript.reset();
		ready = true;
	}

	public void setPlayable(bool b) {
		playable = b;
	}

	// The last kick as (aim)*power*(spin).
	public string getShotData() {
		return shotData;
	}

	public void remoteShot(string data) {
		string[] parts = data.Split('*');
		shoot(parseVector(parts[0]), float.Parse(parts[1], CultureInfo.InvariantCulture), parseVector(parts[2]));
	}

	Vector3 parseVector(string s) {
		string[] v = s.Trim('(', ')').Split(',');
		return new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture), float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture));
	}
}
