/*
 * Shows a "+N" label by playing the showAddedTime animation; the object starts hidden and hides
 * itself again when onAnimEnd is called.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class AddedTimeScript : MonoBehaviour {

	private Animator anim;
	private Text txt;

	private void Start () {
		anim = GetComponent<Animator>();
		txt = GetComponent<Text>();
		// The Animator and Text are cached before hiding, so show can use them later.
		gameObject.SetActive(false);
	}
	
	public void show (int t) {
		txt.text = "+"+t;
		anim.Play("showAddedTime");
	}

	public void onAnimEnd () {
		gameObject.SetActive(false);
	}
}
