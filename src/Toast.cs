/*
 * A static reference lets any script show a message: Awake records the instance and hides it. show
 * cancels a pending hide so a new message gets its full 2.5 s; showLoading shows "..." with no
 * hide scheduled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour {

	static Toast toast;
	Text txt;

	void Awake () {
		toast = this;
		txt = GetComponent<Text>();
		gameObject.SetActive(false);
	}

	public static void show(string s) {
		toast.gameObject.SetActive(true);
		toast.txt.text = s;
		toast.CancelInvoke();
		toast.Invoke("hide", 2.5f);
	}

	// Stays until the next message.
	public static void showLoading() {
		toast.gameObject.SetActive(true);
		toast.txt.text = "...";
		toast.CancelInvoke();
	}

	void hide() {
		gameObject.SetActive(false);
	}
}
