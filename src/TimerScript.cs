/*
 * Counts down for the timeout mode: each tick shows the seconds left, and at zero it stops and
 * calls timeIsOut. addTime extends the count and shows the bonus; onTryAgain stops the count and
 * resets it to startSeconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerScript : MonoBehaviour {

	public int startSeconds;
	public TargetTimeout targetTimeout;
	public AddedTimeScript addedTime;

	int seconds;
	Text txt;

	void Awake () {
		txt = GetComponent<Text>();
		seconds = startSeconds;
		txt.text = seconds.ToString();
	}

	public void startCount() {
		CancelInvoke("countDown");
		// The earlier countdown is cancelled first, so repeated calls never run two countdowns
		// that would tick twice a second.
		InvokeRepeating("countDown", 1f, 1f);
	}

	void countDown() {
		seconds--;
		txt.text = seconds.ToString();
		if (seconds <= 0) {
			CancelInvoke("countDown");
			targetTimeout.timeIsOut();
		}
	}

	public void addTime(int t) {
		seconds += t;
		txt.text = seconds.ToString();
		addedTime.gameObject.SetActive(true);
		addedTime.show(t);
	}

	public void onTryAgain() {
		CancelInvoke("countDown");
		seconds = startSeconds;
		txt.text = seconds.ToString();
	}
}
