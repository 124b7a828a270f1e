using UnityEngine;

public class ManqMenu : MonoBehaviour {

    Animator anim;

    // Use this for initialization
    void Awake () {
        // Awake runs on activation, so showMenu works right after SetActive(true).
        anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void hideMenu()
    {
        anim.Play("manqMenuHide");
    }

    public void showMenu()
    {
        anim.Play("manqMenu");
    }

    public void activeFalse()
    {
        gameObject.SetActive(false);
    }

}
