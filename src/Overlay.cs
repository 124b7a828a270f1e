/*
 * Shows and hides the overlay by playing Animator clips, and onAnimEnd deactivates the object; the
 * Animator is fetched in Awake.
 */
using UnityEngine;

public class Overlay : MonoBehaviour {

    Animator anim;

	// Use this for initialization
	void Awake () {
        anim = GetComponent<Animator>();
	}
	
	public void show()
    {
        anim.Play("overlayShow");
    }

    public void hide()
    {
        anim.Play("overlayHide");
    }

    public void onAnimEnd()
    {
        gameObject.SetActive(false);
    }
}
