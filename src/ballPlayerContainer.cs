using UnityEngine;

// The ball, the kicker and the wall, turned to face the goal.
public class ballPlayerContainer : MonoBehaviour {

	public Transform goal;

	public void setPosition(Vector3 p) {
		transform.position = p;
		Vector3 toGoal = goal.position - p;
		transform.rotation = Quaternion.LookRotation(new Vector3(toGoal.x, 0, toGoal.z));
	}

	public Vector3 getPosition() {
		return transform.position;
	}
}
