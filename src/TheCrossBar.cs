/*
 * Each kick lowers shotsLeft and schedules onShotEnd three seconds later. OnBallHit counts at most
 * one hit per kick, when the contact point is near the bar's height. After the last kick,
 * onShotEnd shows the score panel, adds 5 coins, and stores and sends a new best.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// The crossbar mode: five kicks; a ball that meets the bar counts a hit.
public class TheCrossBar : MonoBehaviour {

	public ballScript ball;
	public HitsTxtScript hitsTxt;
	public ScorePanel scorePanel;
	public Text txtscoref;
	public Text highscore;
	public GameObject screenshotBtn;
	public CoinsPanel coinsPanel;
	public GameObject starsParticles;

	public float barHeight = 2.44f;
	public float barReach = 0.2f;

	/// <summary>
	/// Private, so the build's shotsLeft setting does not reach it and a round is always five
	/// kicks.
	/// </summary>
	int shotsLeft = 5;
	int hits;
	bool hitThisShot;

	void Start () {
		coinsPanel.updateCoinsTxt();
	}

	public void onBallShot() {
		shotsLeft--;
		hitThisShot = false;
		Invoke("onShotEnd", 3f);
	}

	public void OnBallHit(Vector3 p) {
		// A contact at y 2.5 counts, because |2.5 - 2.44| = 0.06 < 0.2; one at y 2.0 does not.
		if (!hitThisShot && Mathf.Abs(p.y - barHeight) < barReach) {
			hitThisShot = true;
			hits++;
			hitsTxt.gameObject.SetActive(true);
			hitsTxt.show(hits);
		}
	}

	void onShotEnd() {
		// While kicks remain, the ball goes back to its spot for the next one.
		if (shotsLeft > 0) {
			ball.reset();
			return;
		}
		txtscoref.text = hits.ToString();
		scorePanel.gameObject.SetActive(true);
		screenshotBtn.SetActive(true);
		scorePanel.animIn();

		coinsPanel.changeCoins(5);

		// Only a strictly higher count replaces the stored best; a tie shows the old highscore.
		if (hits > PlayerPrefs.GetInt("crossbarScore")) {
			highscore.text = "WOHOO!\nNEW HIGHSCORE";
			PlayerPrefs.SetInt("crossbarScore", hits);
			starsParticles.SetActive(true);
			updateScore();
		}
		else {
			highscore.text = "HIGHSCORE:  " + PlayerPrefs.GetInt("crossbarScore");
		}
	}

	private void updateScore() {
		string url = "http://game-server.example/FreeKickKings/funcs/updateCrossbarScore.php?idUser="+PlayerPrefs.GetString("userId")+"&score="+hits;
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest(www));
	}

	private IEnumerator WaitForRequest(WWW www) {
		yield return www;
	}

	public int getFinalScore() {
		return hits;
	}

	public void resetForScreenshot() {
		ball.reset();
	}
}
