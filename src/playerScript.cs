/*
 * A static reset replays the idle animation on the last awakened instance.
 */
using UnityEngine;

public class playerScript : MonoBehaviour {

	static playerScript player;
	Animator anim;

	void Awake () {
		player = this;
		anim = GetComponent<Animator>();
	}

	public static void reset() {
		player.anim.Play("idle");
	}
}
