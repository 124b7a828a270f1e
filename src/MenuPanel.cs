/*
 * Holds the panel's animator and loading object in static fields so other scripts can call
 * slideDown, which needs Start to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : MonoBehaviour {

	public static Animator anim;
	public static GameObject loading;

	void Start () {
		anim = GetComponent<Animator> ();
		loading = GameObject.Find ("loading");
		loading.SetActive (false);
	}

	public static void slideDown() {
		anim.Play ("slideDown");
		loading.SetActive (true);
	}

	public void disable() {
		gameObject.SetActive (false);
	}
}
