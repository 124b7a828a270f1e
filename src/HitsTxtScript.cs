/*
 * Shows a hit count out of five and plays its reveal animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HitsTxtScript : MonoBehaviour {

    Animator anim;
    Text txt;

    void Awake () {
        anim = GetComponent<Animator>();
        txt = GetComponent<Text>();
    }
	
	public void show (int i) {
        // For example, 3 shows as 3/5.
        txt.text = i + "/5";
        anim.Play("hitsTxtShow");
    }
}
