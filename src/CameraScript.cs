/*
 * Moves the camera toward a point behind the ball while following is on, and restores its starting
 * local pose on reset. Update keeps a tracked point in toFollow, setFollow switches following and
 * snaps that point to the ball, and reset turns tracking back on.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {

	public Transform ball;
    public Transform goal;

	private bool followBall;
	private bool toFollowBool;
	private Vector3 resetPos;
	private Vector3 toFollow;
	private Quaternion resetRot;

	void Start() {
		followBall = false;
		toFollowBool = true;
		resetPos = transform.localPosition;
		resetRot = transform.localRotation;
		toFollow = ball.position;
	}

	void Update () {
		// Once the ball reaches z 49.7, tracking latches off, so the camera keeps aiming at the
		// last tracked point until reset.
		if (ball.position.z < 49.7f && toFollowBool) {
			// Height is capped at 3, so a ball at y 5 is tracked at y 3.
			toFollow = new Vector3 (ball.position.x, ball.position.y > 3 ? 3 : ball.position.y, ball.position.z);
		} else {
			toFollowBool = false;
		}
			
		if (followBall) {
			//FOLLOW BALL
			Vector3 toPosition = new Vector3 (toFollow.x, toFollow.y, toFollow.z - 6);
			// The target sits 6 units behind on z, and the 0.8*deltaTime factor moves the camera
			// only part of the way each frame.
			transform.position = Vector3.Lerp (transform.position, toPosition, 0.8f*Time.deltaTime);

			Quaternion rotation = Quaternion.LookRotation (toFollow - transform.position);
			transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime * 5f);
		}
	}

	public void setFollow (bool b) {
		followBall = b;
		toFollow = ball.position;
	}

	public bool getFollow () {
		return followBall;
	}

	public void reset () {
		followBall = false;
		toFollowBool = true;
		transform.localPosition = resetPos;
		transform.localRotation = resetRot;
	}
}
