/*
 * Loads the home scene when the back button handler is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackBtn : MonoBehaviour {

	public void onBackBtn () {
 		SceneManager.LoadScene ("home");
	}
	
}
