/*
 * Drives the three-shot target round: the player drags an aim marker over the target, each ball
 * hit is scored by its distance from that marker, and after the last shot the average is shown and
 * coins are paid. shotsLeft counts down in onBallShot and picks the score slot as 2 - shotsLeft,
 * so the first shot fills scores[0]; onRetryShot adds a shot back so the same slot is overwritten.
 * onRetryShotEnd either resets for the next shot or finishes the round. A saved challengeId keeps
 * the buttons hidden, adds a bonus and sends a beaten highscore through ChallengeOnlineScript.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Facebook.Unity;

public class Target : MonoBehaviour {
	private bool touchEnabled;

	private Renderer rend;
	
	public LayerMask layerMask;
	public Camera targetCam;

	public int shotsLeft;

	public int retryShotCost;
	public int highscoreReward;
	public int challengeFriendsReward;

	private Vector3 targetPos;
	public Vector3 targetLocalPos;

	public BallsLeft ballsLeft;
	public RetryShot retryShot;
	public ScorePanel scorePanel;

	public Button challengeBtn;
	public GameObject challengeRewardGo;

	public ballScript ball;

	public Transform hitPoint;
	public GameObject btns;

	public GameObject starsParticles;

	public Text txtscore1;
	public Text txtscore2;
	public Text txtscore3;
	public Text txtscoref;
	private float finalScore;
	public ScoreShot scoreShot;

	public ChallengeOnlineScript online;

	public GameObject hotTryAgainBtn;
	public GameObject screenshotBtn;
	public CoinsPanel coinsPanel;
	public EarnCoins earnCoinsPanel;

	/// <summary>
	/// The marker is drawn by shifting the material's texture offset: (local x × 0.6, local z ×
	/// 0.2) + (-2.5, -0.5); local point (5, 0, 2.5) gives offset (0.5, 0).
	/// </summary>
	private Vector2 offsetZero = new Vector2 (-2.5F, -0.5F);
	private Vector2 offsetAdapter = new Vector2 (0.6F, 0.2F);

	/// <summary>
	/// One score per shot, written at index 2 - shotsLeft.
	/// </summary>
	private float[] scores = new float[3];

	public Text[] ballTxts = new Text[3];

	private void Start(){
		// The reward badge stays hidden once three challenges have been rewarded, matching the
		// counter kept in challengeCallback.
		if (PlayerPrefs.GetInt ("challenges") > 2) {
			challengeRewardGo.SetActive (false);
		}

		touchEnabled = false;
		
		rend = GetComponent<Renderer>();

		Vector2 offset = new Vector2 (targetLocalPos.x * offsetAdapter.x, targetLocalPos.z * offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = offset;

		// targetPos is kept in world space because it is measured against world hit points.
		targetPos = transform.TransformPoint (targetLocalPos);

		// A non-empty challengeId means a challenge game: its saved parameters are loaded and the
		// action buttons stay hidden, here and in reset.
		if (PlayerPrefs.GetString ("challengeId") != string.Empty) {
			online.setParams (PlayerPrefs.GetString ("challengeParams"));
			btns.SetActive (false);
		}

		coinsPanel.updateCoinsTxt ();
	}

	private void Update(){

			// While enabled, holding the primary button or a touch moves the marker every frame.
			if (touchEnabled && Input.GetMouseButton (0)) {
				setTargetPos ();
			}
	}

	private void setTargetPos(){
		
		RaycastHit hit;
		Ray targetRay = targetCam.ScreenPointToRay(Input.mousePosition);
		
		// Only colliders in layerMask within 200 units count; a miss leaves both the marker and
		// targetPos unchanged.
		if (Physics.Raycast(targetRay, out hit, 200f, layerMask.value)){
			Vector3 localHit = transform.InverseTransformPoint(hit.point);
			Vector2 uv = new Vector2(localHit.x * offsetAdapter.x, localHit.z *offsetAdapter.y) + offsetZero;
			rend.material.mainTextureOffset = uv;
			targetPos = hit.point;
		}
	}

	public void setTargetPos(Vector3 p){
		Vector3 localHit = transform.InverseTransformPoint(p);
		Vector2 uv = new Vector2(localHit.x * offsetAdapter.x, localHit.z *offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = uv;
		targetPos = p;
	}

	public Vector3 getTargetPos(){
		return targetPos;
	}

	public void OnBallHit(Vector3 hitP){
		StartCoroutine (onBallHitCoroutine (hitP));
	}

	private IEnumerator onBallHitCoroutine(Vector3 hitPos){
		
		yield return new WaitForSeconds (0);

		// The hit marker takes the hit's x and y at a fixed z of 49.89.
		hitPoint.position = new Vector3 (hitPos.x, hitPos.y, 49.89F);
		
		float distance = Vector3.Distance (hitPos, targetPos);

		// Under 1 unit the score falls linearly from 10 toward 5 (distance 0.333 gives 8.335,
		// rounded to 8.3 below); 1 to 2 gives 4, 2 to 3 gives 3, 3 to 4 gives 2, anything farther
		// 1.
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

		// onBallShot has already decremented shotsLeft, so this is the current shot's slot, 0 to
		// 2.
		scores[2-shotsLeft] = score;

		scoreShot.gameObject.SetActive (true);
		scoreShot.show (score);

		updateBallTxts ();
	}

	public void onBallShot(){
		shotsLeft--;
		ballsLeft.updateImage (shotsLeft);
		retryShot.gameObject.SetActive (true);
		retryShot.show ();
		// Zeroing the slot makes a shot that never reaches OnBallHit count as 0.
		scores[2-shotsLeft] = 0;

		btns.SetActive (false);
	}

	public void onRetryShot(){
		// A retry needs at least retryShotCost saved coins; giving the shot back makes the next
		// shot reuse the same slot. Otherwise the earn-coins panel opens with the cost.
		if (retryShotCost <= PlayerPrefs.GetInt ("coins")) {
			shotsLeft ++;
			reset ();
			coinsPanel.changeCoins (-retryShotCost);
			updateCoins ();

			FB.LogAppEvent ("retryShotUse");
		} else {
			earnCoinsPanel.show (retryShotCost);
		}
	}

	public void onRetryShotEnd(){
		// With no shots left the round ends; otherwise the scene is reset for the next shot.
		if (shotsLeft == 0) {

			scorePanel.gameObject.SetActive(true);
			scorePanel.animIn();

			screenshotBtn.SetActive (true);
			hotTryAgainBtn.SetActive (false);

			float f = 0;
			finalScore = 0;

			for (int i = 0; i < 3; i++) {
				f += scores [i];
			}

			// Mean of the three slots rounded to one decimal: 8.3, 4 and 2 sum to 14.3, and 14.3 /
			// 3 = 4.77 shows as 4.8.
			finalScore = f/3;

			finalScore = Mathf.Round (finalScore * 10f) / 10f;

			txtscore1.text = scores [0].ToString ("0.0");
			txtscore2.text = scores [1].ToString ("0.0");
			txtscore3.text = scores [2].ToString ("0.0");
			txtscoref.text = finalScore.ToString ("0.0");
			
			ballsLeft.gameObject.SetActive(false);

			// Every finished round pays 5 coins; challenge games add 5 more, plus highscoreReward
			// when the stored highscore is beaten.
			coinsPanel.changeCoins (5);

			if (PlayerPrefs.GetString ("challengeId") != string.Empty) {
				coinsPanel.changeCoins (5);

				// Strictly greater, so equalling the stored highscore earns nothing extra; a
				// missing key reads as 0.
				if (finalScore > PlayerPrefs.GetFloat ("challengeHighscore")) {
					starsParticles.SetActive (true);
					coinsPanel.changeCoins (highscoreReward);
					online.updateChallenge (finalScore);
					PlayerPrefs.SetFloat ("challengeHighscore", finalScore);
				}
			}

		} else {
			reset();
		}
	}

	public void onTryAgain(){
		// Starts a full new round, re-enabling the challenge button and clearing all three slots.
		challengeBtn.interactable = true;
		shotsLeft = 3;
		finalScore = 0;
		scores [0] = 0;
		scores [1] = 0;
		scores [2] = 0;
		ballsLeft.gameObject.SetActive(true);
		starsParticles.SetActive (false);
		reset();
		screenshotBtn.SetActive (false);
		hotTryAgainBtn.SetActive (true);
	}

	/// <summary>
	/// Restarts mid-round and hides the retry offer, leaving ballsLeft visibility and
	/// starsParticles as they are.
	/// </summary>
	public void onHotTryAgain(){

		shotsLeft = 3;
		finalScore = 0;

		retryShot.gameObject.SetActive (false);
		scores [0] = 0;
		scores [1] = 0;
		scores [2] = 0;
		reset();
		screenshotBtn.SetActive (false);
	}

	public void onChallengeFriends(){
		// A non-empty saved userId is required to send a challenge; the button stays disabled
		// until challengeCallback reports the result.
		if (!PlayerPrefs.GetString ("userId").Equals (string.Empty)) {
			FB.LogAppEvent ("challengeFriends");
			
			challengeBtn.interactable = false;

			Toast.showLoading ();
			online.addChallenge();
		} else {
			Toast.show (LanguageManager.lang.signin_challenge);
		}
	}

	public void challengeCallback(int success){
		// Success pays challengeFriendsReward only while the counter is below 3, so counters 0, 1
		// and 2 are paid and the badge hides on the third; any other value shows a connection
		// error and re-enables the button.
		if (success == 1) {
			Toast.show(LanguageManager.lang.challenge_success);
			if (PlayerPrefs.GetInt ("challenges") < 3) {
				coinsPanel.changeCoins (challengeFriendsReward);
				if (PlayerPrefs.GetInt ("challenges") == 2) {
					challengeRewardGo.SetActive (false);
				}
				PlayerPrefs.SetInt ("challenges", PlayerPrefs.GetInt ("challenges") + 1);
			}
		} else {
			Toast.show (LanguageManager.lang.error_internet);
			challengeBtn.interactable = true;
		}
	}

	public void reset(){
		
		updateBallTxts ();

		ballsLeft.updateImage (shotsLeft);
		ball.reset();
		// Moving the hit marker to y -10 puts it out of view.
		hitPoint.position = Vector3.up * -10;
		if (PlayerPrefs.GetString ("challengeId").Equals(string.Empty)) {
			btns.SetActive(true);
		}
	}

	public void updateBallTxts(){
		for (int i = 0; i < 3; i++) {
			// Slot i shows its score only after shot i is taken, that is when shotsLeft < 3 - i;
			// with shotsLeft 1, slots 0 and 1 show and slot 2 stays blank.
			if (shotsLeft < 3 - i) {
				ballTxts[i].text = scores [i].ToString ("0.0");
			} else {
				ballTxts [i].text = string.Empty;
			}
		}
	}

	public void updateCoins(){
	}

	public float getFinalScore(){
		return finalScore;
	}

	public void setTouchEnabled(bool b){
		touchEnabled = b;
	}
}
