/*
 * Shows a shot score with one decimal through an animation; the object deactivates at Start and
 * again when the animation calls onAnimEnd.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreShot : MonoBehaviour
{

	Text txt;
	Animator anim;

	void Start()
	{
		txt = GetComponent<Text>();
		anim = GetComponent<Animator>();
		gameObject.SetActive(false);
	}

	public void onAnimEnd()
	{
		gameObject.SetActive(false);
	}

	public void show(float s)
	{
		txt.text = s.ToString("0.0");
		anim.Play("showScoreShot");
	}

}
