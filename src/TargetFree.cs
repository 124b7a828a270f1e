/*
 * Free-practice target with no rounds: the player aims and shoots, each hit is scored like Target
 * but not rounded, and lifetime statistics live in PlayerPrefs. onBallShot counts the shot in
 * ptotalShots, clears onTarget and schedules reset three seconds later. OnBallHit sets onTarget,
 * counts ptargetShots and folds the score into the running mean paverageScore. If no hit arrived
 * by reset, a zero is folded into the mean instead and pmissedShots grows.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class TargetFree : MonoBehaviour {
	private bool touchEnabled;

	private Renderer rend;

	public LayerMask layerMask;
	public Camera targetCam;

	private Vector3 targetPos;
	public Vector3 targetLocalPos;

	public ballScript ball;

	public Transform hitPoint;
	public GameObject btns;

	public ScoreShot scoreShot;

	private Vector2 offsetZero = new Vector2 (-2.5F, -0.5F);
	private Vector2 offsetAdapter = new Vector2 (0.6F, 0.2F);

	/// <summary>
	/// Set by OnBallHit and cleared by onBallShot; reset reads it to tell a miss from a hit.
	/// </summary>
	private bool onTarget;

	private void Start(){
		touchEnabled = false;
		
		rend = GetComponent<Renderer>();

		Vector2 offset = new Vector2 (targetLocalPos.x * offsetAdapter.x, targetLocalPos.z * offsetAdapter.y) + offsetZero;
		rend.material.mainTextureOffset = offset;

		targetPos = transform.TransformPoint (targetLocalPos);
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
		
		// Only colliders in layerMask within 200 units count; a miss leaves the marker and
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
		onTarget = true;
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

		// Unlike Target, the score is not rounded before it is shown or averaged.
		scoreShot.gameObject.SetActive (true);
		scoreShot.show (score);

		PlayerPrefs.SetInt ("ptargetShots", PlayerPrefs.GetInt ("ptargetShots")+1);

		float averageScore = PlayerPrefs.GetFloat ("paverageScore");
		int totalShots = PlayerPrefs.GetInt ("ptotalShots");

		// Running mean: ptotalShots already includes this shot, so an average of 6 over 2 shots
		// plus a third scoring 9 gives (6 × 2 + 9) / 3 = 7.
		PlayerPrefs.SetFloat ("paverageScore", (averageScore * (totalShots-1) + score)/totalShots);
	}

	public void onBallShot(){
		onTarget = false;
		btns.SetActive (false);
		// reset is called by name after three seconds; a hit must arrive before then to count as
		// on target.
		Invoke ("reset", 3F);
		// Counting the shot here lets both the hit and the miss update divide by a total that
		// includes it.
		PlayerPrefs.SetInt ("ptotalShots", PlayerPrefs.GetInt ("ptotalShots") + 1);
	}

	public void reset(){
		if (!onTarget) {
			float averageScore = PlayerPrefs.GetFloat ("paverageScore");
			int totalShots = PlayerPrefs.GetInt ("ptotalShots");

			// A miss folds a zero into the mean: an average of 7 over 3 shots becomes 7 × 3 / 4 =
			// 5.25 after a missed fourth.
			PlayerPrefs.SetFloat ("paverageScore", (averageScore * (totalShots-1))/totalShots);
			PlayerPrefs.SetInt ("pmissedShots", PlayerPrefs.GetInt ("pmissedShots") + 1);
		}

		ball.reset();
		hitPoint.position = Vector3.up * -10;
		// Buttons are shown again for the next shot.
		btns.SetActive (true);
	}

	public void setTouchEnabled(bool b){
		touchEnabled = b;
	}
}
