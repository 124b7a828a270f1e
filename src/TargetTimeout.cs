/*
 * Runs the time-attack mode: every hit adds its distance-based score to one running total, and
 * strong hits add time while the clock runs. Two seconds after each shot the ball, target and
 * setManq value are randomized for the next one. The isIdle, timeout, lastShot and firstShot flags
 * carry the round's state between callbacks. timeIsOut ends the round at once only when no shot is
 * in flight; otherwise waitToRandomize picks up the timeout. The first timeout offers a paid last
 * shot, and the second, or a declined offer, shows the score panel, pays coins and saves any new
 * highscore.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Facebook.Unity;
using System.Globalization;

public class TargetTimeout : MonoBehaviour {

	private Renderer rend;
	private Vector3 targetPos;
	public Vector3 targetLocalPos;

	// last shot panel
	public LastShotPanel lastShotPanel;

	// score dialog
	public ScorePanel scorePanel;

	public GameObject starsParticles;

	public ballScript ball;
	public ballPlayerContainer ballContainer;
	public ManqsScript manq;

	public Transform hitPoint;
	
	public Text highscore;
	public Text txtscoref;
	
	private float finalScore;

	public TimerScript timer;

	public ScoreShot scoreShot;
	public Text scoreTxt;

	private bool isIdle;
	private bool timeout;
	private bool lastShot;
	private bool firstShot;

	public GameObject hotTryAgainBtn;
	public GameObject screenshotBtn;

	public CoinsPanel coinsPanel;
	public EarnCoins earnCoinsPanel;

	public int lastshotCost;
	public int highscoreReward;

	/// <summary>
	/// The same UV mapping as the multiplayer target: (x*0.6, z*0.2) + (-2.5, -0.5).
	/// </summary>
	private Vector2 offsetZero = new Vector2(-2.5f, -0.5f);
	private Vector2 offsetAdapter = new Vector2(0.6f, 0.2f);

	void Start () {
		isIdle = true;
		timeout = false;
		lastShot = false;
		firstShot = true;

		rend = GetComponent<Renderer>();

		Vector2 offset = new Vector2(targetLocalPos.x*offsetAdapter.x, targetLocalPos.z*offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = offset;

		targetPos = transform.TransformPoint(targetLocalPos);

		coinsPanel.updateCoinsTxt();
	}

	public void setTargetPos(Vector3 p) {
		// set the target
		Vector3 pos = transform.InverseTransformPoint(p);
		Vector2 uv = new Vector2(pos.x*offsetAdapter.x, pos.z*offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = uv;

		targetPos = p;
	}

	public Vector3 getTargetPos() {
		return targetPos;
	}

	public void OnBallHit(Vector3 hitPos) {
		// set hitpoint indicator
		hitPoint.position = new Vector3(hitPos.x, hitPos.y, 49.89f);

		// reset player
		playerScript.reset();

		// Under 1 unit the score is 10-5d; then 4, 3 and 2 up to 4 units, and 1 beyond.
		float distance = Vector3.Distance(hitPos, targetPos);
		float score = 0f;
		if(distance<1f) {
			score = 10f - (5f*distance);
		}
		else if(distance<2f) {
			score = 4f;
		}
		else if(distance<3f) {
			score = 3f;
		}
		else if(distance<4f) {
			score = 2f;
		}
		else {
			score = 1f;
		}

		// Rounds the shot to one decimal; for example a distance of 0.42 gives 7.9.
		score = Mathf.RoundToInt(score*10f)/10f;

		finalScore += score;
		// Rounding the sum again keeps the total to one decimal; for example 7.9 + 4 = 11.9.
		finalScore = Mathf.Round(finalScore * 10f) / 10f;


		// No time bonus after the clock has run out or on the paid last shot. Above 9 adds 10
		// seconds, above 8 adds 7, above 7 adds 4; exactly 7.0 adds nothing.
		if(!timeout && !lastShot) {
			if(score>9f) {
				timer.addTime(10);
			}
			else if(score>8f) {
				timer.addTime(7);
			}
			else if(score>7f) {
				timer.addTime(4);
			}
		}

		scoreShot.gameObject.SetActive(true);
		scoreShot.show(score);

		// The total text updates one second later, while the score shot is shown.
		StartCoroutine(updateScoreTxt());
	}

	public void onBallShot() {
		isIdle = false;

		// Only the first shot of a round starts the timer; the try-again methods set firstShot
		// back to true.
		if(firstShot) {
			timer.startCount();
			firstShot = false;
		}

		StartCoroutine(waitToRandomize());
	}

	public void reset() {
		isIdle = true;
		ball.reset();
		
		hitPoint.position = Vector3.up*-10;
	}

	/// <summary>
	/// The first timeout opens the last-shot offer. Once lastShot is set, by buying or declining,
	/// the round ends here.
	/// </summary>
	private void onTimeOut() {
		if(!lastShot) {
			showLastShotPanel();
		}
		else {
			txtscoref.text = finalScore.ToString();
			
			scorePanel.gameObject.SetActive(true);
			screenshotBtn.SetActive(true);
			hotTryAgainBtn.SetActive(false);
			scorePanel.animIn();

			// award coins
			coinsPanel.changeCoins(5);
			
			// GetFloat returns 0 when no score is saved, and only a strictly higher total counts,
			// so ties keep the old text and reward.
			if(finalScore>PlayerPrefs.GetFloat("timeoutScore")) {
				highscore.text = "WOHOO!\nNEW HIGHSCORE";
				PlayerPrefs.SetFloat("timeoutScore", finalScore);

				coinsPanel.changeCoins(highscoreReward);

				starsParticles.SetActive(true);

				// update the score on server
				updateScore();
			}
			else {
				highscore.text = "HIGHSCORE:  " + PlayerPrefs.GetFloat("timeoutScore");
			}
		}
	}

	private void updateScore() {
		// The score is written with invariant culture so the decimal separator is always a dot;
		// the request result is not read.
		string url = "http://game-server.example/FreeKickKings/funcs/updateTimeoutScore.php?idUser="+PlayerPrefs.GetString("userId")+"&score="+getFinalScore().ToString(CultureInfo.InvariantCulture);
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest(www));
	}

	public void onTryAgain() {
		starsParticles.SetActive(false);
		
		//reset
		timeout = false;
		lastShot = false;
		firstShot = true;
		
		finalScore = 0;
		scoreTxt.text = finalScore.ToString();
		scorePanel.animOut();
		screenshotBtn.SetActive(false);
		hotTryAgainBtn.SetActive(true);
		
		timer.onTryAgain();

		reset();
		randomize();
	}

	public void onHotTryAgain() {
		// Stops pending waitToRandomize and updateScoreTxt calls, so an old shot cannot call
		// onTimeOut or randomize into the new round.
		CancelInvoke();
		StopAllCoroutines();
		
		//reset
		timeout = false;
		lastShot = false;
		firstShot = true;
		
		finalScore = 0;
		scoreTxt.text = finalScore.ToString();
		screenshotBtn.SetActive(false);
		lastShotPanel.gameObject.SetActive(false);

		hotTryAgainBtn.SetActive(true);
		
		timer.onTryAgain();
		// Also cancels the timer's own Invoke calls, which timer.onTryAgain alone may leave
		// running.
		timer.CancelInvoke();

		reset();
		randomize();
	}

	/// <summary>
	/// The integer overloads of Random.Range exclude the maximum: the ball x is -25..24 and z is
	/// 15..32, the target x is -3..2 and y is 0..1, and the setManq value is 0..7.
	/// </summary>
	public void randomize() {
		// randomize ball position
		ballContainer.setPosition(new Vector3(UnityEngine.Random.Range(-25, 25), 0.11f, UnityEngine.Random.Range(15, 33)));
		
		// randomize target
		setTargetPos(new Vector3( UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(0, 2), 50 ));
		
		// randomize manq
		manq.setManq( UnityEngine.Random.Range(0, 8) );
	}

	private IEnumerator waitToRandomize() {
		yield return new WaitForSeconds(2f);

		// When the clock ran out during the shot, the round ends here instead of setting up the
		// next shot.
		if(timeout) {
			onTimeOut();
		}
		else {
			// target randomization
			randomize();
			
			reset();
		}
	}

	private IEnumerator updateScoreTxt() {
		yield return new WaitForSeconds(1f);
		scoreTxt.text = finalScore.ToString();
	}

	private IEnumerator WaitForRequest(WWW www) {
		yield return www;
	}

	private void showLastShotPanel() {
		lastShotPanel.gameObject.SetActive(true);
		lastShotPanel.show();
	}

	public void onLastShotEnd() {
		// Declining the offer sets lastShot, so onTimeOut goes straight to the final score panel.
		lastShot = true;
		onTimeOut();
	}

	public void onLastShotPressed() {
		// Coins are read from PlayerPrefs, and the shot is affordable when the cost is at most the
		// balance.
		if(lastshotCost<=PlayerPrefs.GetInt("coins")) {
			coinsPanel.changeCoins(-lastshotCost);

			// timeout stays true, so after this shot waitToRandomize calls onTimeOut, which now
			// ends the round.
			lastShot = true;
			lastShotPanel.gameObject.SetActive(false);
			randomize();
			reset();

			FB.LogAppEvent("lastShotUse");
		}
		else {
			// stop everything
			StopAllCoroutines();
			// Without enough coins, pending callbacks are stopped and the earn-coins panel is
			// shown instead.
			CancelInvoke();

			lastShotPanel.gameObject.SetActive(false);
			earnCoinsPanel.show(lastshotCost);
		}
	}

	public float getFinalScore() {
		return finalScore;
	}

	public void timeIsOut() {
		timeout = true;

		// While a ball is in flight, isIdle is false and waitToRandomize handles the timeout after
		// the shot.
		if(isIdle) {
			onTimeOut();
		}
	}
}
