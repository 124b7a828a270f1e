/*
 * Displays both final scores to one decimal with a win or lose sprite, then plays the reveal
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class FinalscoreContainer : MonoBehaviour {
    
    public Text finalscoreTxt, oppFinalscoreTxt;
    public Image winloseImg;
    public Sprite win, lose;
    Animator anim;

    void Awake () {
        anim = GetComponent<Animator>();
    }
	
	public void showFinalscore (float s, float o) {
		// Ties show the win sprite; only a strictly lower score loses.
		if (s<o) {
            winloseImg.sprite = lose;
        } else {
            winloseImg.sprite = win;
        }
        finalscoreTxt.text = s.ToString("0.0");
        oppFinalscoreTxt.text = o.ToString("0.0");
        anim.Play("showFinalscores");
    }
}
