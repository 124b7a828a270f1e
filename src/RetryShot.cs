using UnityEngine;
using System.Collections;

public class RetryShot : MonoBehaviour {

	public Target target;
	public float offerTime = 4f;

	public void show() {
		StopAllCoroutines();
		StartCoroutine(offer());
	}

	IEnumerator offer() {
		yield return new WaitForSeconds(offerTime);
		gameObject.SetActive(false);
		target.onRetryShotEnd();
	}

	// Its button: a retry taken ends the offer; one that could not be paid leaves it running.
	public void onRetryClick() {
		int shots = target.shotsLeft;
		target.onRetryShot();
		if (target.shotsLeft > shots) {
			gameObject.SetActive(false);
		}
	}
}
