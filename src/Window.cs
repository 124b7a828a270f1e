using UnityEngine;

public class Window : MonoBehaviour {

	Animator anim;

	void Awake () {
		// Awake runs on activation, so show works right after SetActive(true), as in Overlay.
		anim = GetComponent<Animator>();
	}

	public void show() {
		anim.Play("windowShow");
	}

	public void hide() {
		anim.Play("windowHide");
	}

	public void onAnimEnd() {
		gameObject.SetActive(false);
	}
}
