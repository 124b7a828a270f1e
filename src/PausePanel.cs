/*
 * Shows and hides the pause menu; time stops only in single player, once onShowEnd runs, and is
 * reset to normal before resuming or leaving the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PausePanel : MonoBehaviour {

	Animator anim;
	public Overlay overlay;
	bool multi;

	void Start () {
		anim = GetComponent<Animator> ();
	}

	public void show() {
		multi = false;
		overlay.gameObject.SetActive (true);
		overlay.show();
		anim.Play ("pausePanelShow");
	}

	public void showMulti() {
		multi = true;
		overlay.gameObject.SetActive (true);
		overlay.show();
		anim.Play ("pausePanelShow");
	}

	public void hide() {
		Time.timeScale = 1f;
		overlay.hide ();
		anim.Play ("pausePanelHide");
	}

	public void onShowEnd() {
		if (!multi) {
			Time.timeScale = 0f;
		} 
	}

	public void onResumeClick() {
		hide ();
	}

	public void onMainMenuClick() {
		// timeScale carries over between scenes, so it is reset before loading.
		Time.timeScale = 1f;
		SceneManager.LoadScene ("home");
	}

	public void onModeMenuClick(string s) {
		Time.timeScale = 1f;
		SceneManager.LoadScene (s);
	}
}
