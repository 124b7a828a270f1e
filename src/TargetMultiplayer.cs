/*
 * Runs the target in a three-shot multiplayer match. It places the ball and target from a
 * parameter string stored in PlayerPrefs and scores each hit by its distance from the target. The
 * ImShooting flag decides whether a score goes to the player's three slots or the opponent's. Each
 * shot starts in onBallShot, which clears the current slot and schedules onShotEnd four seconds
 * later; OnBallHit fills that slot in between. The slot index is 3-shotsLeft, so shotsLeft must
 * stay between 1 and 3. showScorePanel averages both sides, reports the result to
 * MultiplayerManager and awards coins.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Globalization;

public class TargetMultiplayer : MonoBehaviour {

	private Renderer rend;
	private Vector3 targetPos;
	public Vector3 targetLocalPos;

	/// <summary>
	/// Maps a target position to a texture offset as (x*0.6, z*0.2) + (-2.5, -0.5); for example
	/// local x=1, z=5 gives (-1.9, 0.5).
	/// </summary>
	private Vector2 offsetZero = new Vector2(-2.5f, -0.5f);
	private Vector2 offsetAdapter = new Vector2(0.6f, 0.2f);

	public int shotsLeft = 0;
	
	/// <summary>
	/// Slot i holds the score of shot i+1; it is cleared to 0 when a shot is fired and filled on
	/// the hit.
	/// </summary>
	private float[] scores = new float[3];
	private float[] oppScores = new float[3];

	public BallsLeft ballsLeft;
	public BallsLeft oppBallsLeft;
	
	// score dialog
	public ScorePanel scorePanel;

	public ballScript ball;
	
	public Text[] ballTxts = new Text[3];
	public Text[] oppBallTxts = new Text[3];
	public Transform hitPoint;
	public Overlay overlay;
	
	public FinalscoreContainer finalscoresCon;
	private float finalScore;
	private float oppFinalScore;
	
	public ScoreShot scoreShot;

	public CoinsPanel coinsPanel;
	public EarnCoins earnCoinsPanel;
	public ballPlayerContainer ballContainer;

	public ManqsScript manq;

	public GameObject turnIndicator;
	public GameObject oppTurnIndicator;

	public MultiplayerManager multiManager;

	public bool ImShooting;

	public float LastShotScore;

	public Image myAvatar;
	public Image oppAvatar;

	public GameObject countdownWarning;

	void Start () {
		multiManager.OnMatchStart();
		
		// rend must be assigned before setParams runs, because setParams reaches setTargetPos,
		// which writes to rend's material.
		rend = GetComponent<Renderer>();

		Vector2 offset = new Vector2(targetLocalPos.x*offsetAdapter.x, targetLocalPos.z*offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = offset;

		targetPos = transform.TransformPoint(targetLocalPos);

		coinsPanel.updateCoinsTxt();

		setParams(PlayerPrefs.GetString("multiParams"));
	}

	void Update () {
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

	public void OnBallHit(Vector3 hitP) {
		StartCoroutine(onBallHitCoroutine(hitP));
	}
	
	private IEnumerator onBallHitCoroutine(Vector3 hitPos) {
		// Scoring runs after this yield rather than inside the OnBallHit call.
		yield return new WaitForSeconds(0f);

		// set hitpoint indicator
		hitPoint.position = new Vector3(hitPos.x, hitPos.y, 49.89f);

		// Below 1 unit the score falls linearly from 10 to 5; from 1 up to 4 units it steps 4, 3,
		// 2; anything farther scores 1. A distance of exactly 1 already scores 4.
		float distance = Vector3.Distance(hitPos, targetPos);
		float score = 0f;
		if(distance<1f) {
			//10-5 f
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

		// Keeps one decimal; for example a distance of 0.42 gives 10-2.1 = 7.9.
		score = Mathf.Round(score*10f)/10f;
		
		if(ImShooting) {
			// With shotsLeft=3 this writes slot 0, and with shotsLeft=1 it writes slot 2.
			scores[3-shotsLeft] = score;
		}
		else {
			oppScores[3-shotsLeft] = score;
		}

		LastShotScore = score;

		scoreShot.gameObject.SetActive(true);
		scoreShot.show(score);

		updateBallTxts();
	}

	public void onBallShot() {
		if(countdownWarning.activeInHierarchy) {
			countdownWarning.SetActive(false);
		}

		if(ImShooting) {
			ballsLeft.updateImage(shotsLeft-1);
			
			//reset the score shot text
			scores[3-shotsLeft] = 0;

			multiManager.onMyShot();
		}
		else {
			oppBallsLeft.updateImage(shotsLeft-1);

			//reset the score shot text
			oppScores[3-shotsLeft] = 0;
		}

		multiManager.onShot();

		// Invoked by name, so renaming onShotEnd silently stops the shot from ending.
		Invoke("onShotEnd", 4f);
	}

	public void onShotEnd() {
		if(ImShooting) {
			// update the score shot text and values
			updateBallTxts();
		}
		else {
			// update the score shot text and values
			updateBallTxts();
		}
		
		// The ball and hit marker are reset before the manager is told the shot ended.
		reset();

		multiManager.onShotEnd();
	}

	public void showScorePanel() {
		overlay.gameObject.SetActive(true);
		overlay.show();

		scorePanel.gameObject.SetActive(true);
		scorePanel.animIn();
		
		finalScore = 0f;
		// Plain mean of the three slots, rounded to one decimal; for example 7.9, 4 and 10 give
		// 21.9/3 = 7.3.
		finalScore = (scores[0]+scores[1]+scores[2])/3f;
		finalScore = Mathf.Round(finalScore*10f)/10f;

		oppFinalScore = 0f;
		oppFinalScore = (oppScores[0]+oppScores[1]+oppScores[2])/3f;
		oppFinalScore = Mathf.Round(oppFinalScore*10f)/10f;

		multiManager.onGameEnd(finalScore, oppFinalScore);
		
		finalscoresCon.showFinalscore(finalScore, oppFinalScore);

		// award coins
		coinsPanel.changeCoins(5);

		// A tie counts as a win, so the player gets 5+7 = 12 coins; otherwise 5.
		if(finalScore>=oppFinalScore) {
			coinsPanel.changeCoins(7);
		}
	}

	public void oppForfeit() {
		// set the opp score
		oppScores[0] = oppScores[1] = oppScores[2] = 0;

		// The player's own average is never below 0, so an opponent forfeit always earns 12 coins.
		showScorePanel();
	}

	public void forfeit() {
		// set the score
		scores[0] = scores[1] = scores[2] = 0;

		// set the opp score
		oppScores[0] = oppScores[1] = oppScores[2] = 10;

		// An average of 0 against 10 always loses, so a forfeit pays only the base 5 coins.
		showScorePanel();
	}

	public void reset() {
		ball.reset();
		// Parks the hit marker at y=-10 until the next hit moves it.
		hitPoint.position = Vector3.up*-10;
	}

	public void updateBallTxts() {
		if(ImShooting) {
			// update the upper ball txts
			for(int i=0;i<3;i++) {
				// Slot i is shown only once shotsLeft < 4-i; with shotsLeft=2, slots 0 and 1 show
				// a score and slot 2 stays blank.
				if(shotsLeft < (3-i+1)) {
					ballTxts[i].text = scores[i].ToString("0.0");
				}
				else {
					//reset
					ballTxts[i].text = string.Empty;
				}
			}
		}
		else {
			// update the lower ball txts
			for(int i=0;i<3;i++) {
				if(shotsLeft < (3-i+1)) {
					oppBallTxts[i].text = oppScores[i].ToString("0.0");
				}
				else {
					//reset
					oppBallTxts[i].text = string.Empty;
				}
			}
		}
	}

	public float getFinalScore() {
		return finalScore;
	}
	
	public void setParams(string p) {
		// Expects three '|'-separated parts: ball x,y,z, then target x,y,z, each parsed with
		// invariant culture, then an integer for setManq, as in "1.5,0.11,20|0,1,50|3". Fewer
		// parts or bad numbers throw.
		string[] ps = p.Split('|');
		string ballPosStr = ps[0];
		string targetPosStr = ps[1];
		int manqNb = int.Parse(ps[2]);
		
		string[] bpos = ballPosStr.Split(',');
		ballContainer.setPosition(new Vector3( float.Parse(bpos[0], CultureInfo.InvariantCulture), float.Parse(bpos[1], CultureInfo.InvariantCulture), float.Parse(bpos[2], CultureInfo.InvariantCulture) ));
		
		string[] tpos = targetPosStr.Split(',');
		setTargetPos(new Vector3( float.Parse(tpos[0], CultureInfo.InvariantCulture), float.Parse(tpos[1], CultureInfo.InvariantCulture), float.Parse(tpos[2], CultureInfo.InvariantCulture) ));
		
		manq.setManq(manqNb);
	}
}
