/*
 * Starts a game mode: each handler slides the menu down through MenuPanel, then loadGameScene
 * waits 1.2 seconds for the animation before loading the scene asynchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class NewGameBtn : MonoBehaviour {

	public void onNewChallengeClick() {
		MenuPanel.slideDown ();
		// A new challenge clears any stored challenge id, parameters and high score.
		PlayerPrefs.SetString ("challengeId", string.Empty);
		PlayerPrefs.SetString ("challengeParams", string.Empty);
		PlayerPrefs.SetFloat ("challengeHighscore", 0);
		StartCoroutine (loadGameScene ("challengeScene"));
	}

	public void onNewTimeoutClick() {
		MenuPanel.slideDown ();
		StartCoroutine (loadGameScene ("timeoutScene"));
	}

	public void onNewCrossbarClick() {
		MenuPanel.slideDown ();
		StartCoroutine (loadGameScene ("crossbarScene"));
	}

	public void onNewPracticeClick() {
		MenuPanel.slideDown ();
		StartCoroutine (loadGameScene ("freeScene"));
	}

	IEnumerator loadGameScene(string s) {
		yield return new WaitForSeconds (1.2f);
		SceneManager.LoadSceneAsync (s);
	}
}
