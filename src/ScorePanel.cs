/*
 * Slides the score panel in and out with its clips; the build pairs scorePanelOut with onAnimEnd,
 * which deactivates the panel.
 */
using UnityEngine;

public class ScorePanel : MonoBehaviour {

	Animator anim;

	void Awake () {
		anim = GetComponent<Animator>();
	}

	public void animIn() {
		anim.Play("scorePanelIn");
	}

	public void animOut() {
		anim.Play("scorePanelOut");
	}

	public void onAnimEnd() {
		gameObject.SetActive(false);
	}
}
