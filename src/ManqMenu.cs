using UnityEngine;

public class ManqMenu : MonoBehaviour {

    Animator anim;

    // Use this for initialization
    void Start () {
        // Fetched in Start, so hideMenu or showMenu called before the first frame would find anim
        // unset.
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
