/*
 * Runs a scored three-shot round configured from the saved "currentDCparams". Scoring and slot
 * handling match Target, but the marker is placed only through setTargetPos(Vector3), and each
 * shot schedules onBallShotEnd four seconds later instead of waiting for a retry offer. The
 * finished average is saved as DCScore, sent with setDCscore, and lastDCGame is set to the saved
 * currentDCRewardDate. onTryAgain restarts the round for 20 coins and counts down the saved
 * tryAgainLeft.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class TargetDC : MonoBehaviour {
	private bool touchEnabled;

	private Renderer rend;

	public int shotsLeft;

	private Vector3 targetPos;
	public Vector3 targetLocalPos;

	public BallsLeft ballsLeft;
	public ScorePanel scorePanel;

	public ballScript ball;

	public Transform hitPoint;

	public Text txtscore1;
	public Text txtscore2;
	public Text txtscore3;
	public Text txtscoref;
	private float finalScore;
	public ScoreShot scoreShot;

	public ChallengeOnlineScript online;
	public CoinsPanel coinsPanel;
	public EarnCoins earnCoinsPanel;

	public Text tryAgainLeftTxt;
	public Button tryAgainBtn;

	private Vector2 offsetZero = new Vector2 (-2.5F, -0.5F);
	private Vector2 offsetAdapter = new Vector2 (0.6F, 0.2F);

	private float[] scores = new float[3];

	public Text[] ballTxts = new Text[3];

	private void Start(){
		touchEnabled = false;
		
		rend = GetComponent<Renderer>();

		Vector2 offset = new Vector2 (targetLocalPos.x * offsetAdapter.x, targetLocalPos.z * offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = offset;

		targetPos = transform.TransformPoint (targetLocalPos);

		// Parameters come from "currentDCparams" rather than "challengeParams".
		online.setDCParams (PlayerPrefs.GetString ("currentDCparams"));

		coinsPanel.updateCoinsTxt ();
	}

	public void setTargetPos(Vector3 p){
		Vector3 localHit = transform.InverseTransformPoint(p);
		Vector2 uv = new Vector2(localHit.x * offsetAdapter.x, localHit.z *offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = uv;
		targetPos = p;
	}

	public void OnBallHit(Vector3 hitP){
		StartCoroutine (onBallHitCoroutine (hitP));
	}

	private IEnumerator onBallHitCoroutine(Vector3 hitPos){
		
		yield return new WaitForSeconds (0);

		hitPoint.position = new Vector3 (hitPos.x, hitPos.y, 49.89F);
		
		float distance = Vector3.Distance (hitPos, targetPos);

		float score = 0;
		if (distance < 1f) {
			score = 10F - 5F * distance;
		} else if (distance < 2f) {
			score = 4F;
		} else if (distance < 3f) {
			score = 3F;
		} else if (distance < 4f) {
			score = 2F;
		} else {
			score = 1F;
		}

		score = Mathf.Round(score * 10) / 10f;

		// onBallShot has already decremented shotsLeft, so 2 - shotsLeft is this shot's slot.
		scores[2-shotsLeft] = score;

		scoreShot.gameObject.SetActive (true);
		scoreShot.show (score);

		updateBallTxts ();
	}

	public void onBallShot(){
		shotsLeft--;
		ballsLeft.updateImage (shotsLeft);
		// The zero stands for a shot with no hit; OnBallHit overwrites it.
		scores[2-shotsLeft] = 0;
		// Called by name after four seconds; a hit arriving within that time has its score stored
		// before the round is checked.
		Invoke ("onBallShotEnd", 4F);
	}

	public void onBallShotEnd(){
		if (shotsLeft == 0) {

			scorePanel.gameObject.SetActive(true);
			scorePanel.animIn();

			float f = 0;
			finalScore = 0;

			for (int i = 0; i < 3; i++) {
				f += scores [i];
			}

			// Mean of the three slots rounded to one decimal: 9, 4 and 1 give 14 / 3 = 4.67, shown
			// as 4.7.
			finalScore = f/3;

			finalScore = Mathf.Round (finalScore * 10f) / 10f;

			txtscore1.text = scores [0].ToString ("0.0");
			txtscore2.text = scores [1].ToString ("0.0");
			txtscore3.text = scores [2].ToString ("0.0");
			txtscoref.text = finalScore.ToString ("0.0");
			
			ballsLeft.gameObject.SetActive(false);

			coinsPanel.changeCoins (5);

			// The score is stored locally, sent online, and the game is recorded against the
			// current reward date.
			PlayerPrefs.SetFloat ("DCScore", finalScore);
			online.setDCscore (finalScore);
			PlayerPrefs.SetString ("lastDCGame", PlayerPrefs.GetString ("currentDCRewardDate"));
		} else {
			reset();
		}
	}

	public void onTryAgain(){
		// Costs 20 coins; each use decrements tryAgainLeft and shows it as left/3, so a saved 3
		// becomes 2/3, and at 0 the button is disabled. With too few coins the earn panel opens
		// with 0.
		if (PlayerPrefs.GetInt ("coins") >= 20) {
			coinsPanel.changeCoins (-20);

			int left = PlayerPrefs.GetInt ("tryAgainLeft")-1;
			tryAgainLeftTxt.text = left + "/3";
			
			PlayerPrefs.SetInt ("tryAgainLeft", left);

			if (left < 1) {
				tryAgainBtn.interactable = false;
			}

			shotsLeft = 3;
			finalScore = 0;
			scores [0] = 0;
			scores [1] = 0;
			scores [2] = 0;
			ballsLeft.gameObject.SetActive (true);
			reset ();
		} else {
			earnCoinsPanel.show (0);
		}
	}

	/// <summary>
	/// Prepares the next shot; unlike Target, no buttons are shown.
	/// </summary>
	public void reset(){
		updateBallTxts ();

		ballsLeft.updateImage (shotsLeft);
		ball.reset();
		hitPoint.position = Vector3.up * -10;
	}

	public void updateBallTxts(){
		for (int i = 0; i < 3; i++) {
			// Slot i shows once shot i is taken (shotsLeft < 3 - i); later slots stay blank.
			if (shotsLeft < 3 - i) {
				ballTxts[i].text = scores [i].ToString ("0.0");
			} else {
				ballTxts [i].text = string.Empty;
			}
		}
	}

	public float getFinalScore(){
		return finalScore;
	}
}
