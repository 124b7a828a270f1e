/*
 * Loads the scene whose name is passed in, for UI buttons.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;

public class OpenSceneScript : MonoBehaviour {
	
	public void openScene(string s) {
		SceneManager.LoadScene (s);
	}
}
