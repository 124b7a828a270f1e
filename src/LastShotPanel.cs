using UnityEngine;
using System.Collections;

public class LastShotPanel : MonoBehaviour {

	public TargetTimeout targetTimeout;
	public float offerTime = 5f;

	// TargetTimeout.onLastShotPressed, its button, hides the panel and so ends the offer.
	public void show() {
		StopAllCoroutines();
		StartCoroutine(offer());
	}

	IEnumerator offer() {
		yield return new WaitForSeconds(offerTime);
		gameObject.SetActive(false);
		targetTimeout.onLastShotEnd();
	}
}
