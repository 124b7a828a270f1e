/*
 * Plays the menuOut animation when a menu element is clicked, then loads the scene named by the
 * argument after a 1.2 second wait so the animation can run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour {

    Animator anim;

    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator>();
	}

    public void onElementClick(string s)
    {
        anim.Play("menuOut");
        StartCoroutine(loadScene(s));
    }

    IEnumerator loadScene(string s)
    {
        yield return new WaitForSeconds(1.2f);
        SceneManager.LoadScene(s);
    }

}
