using UnityEngine;
using UnityEngine.UI;

public class ChallengeMenuScript : MonoBehaviour {
	public MainOnlineScript mainOnline;
	// Use this for initialization
	void Start () {
		// Requests the challenge list from the online script when the menu starts.
		mainOnline.showChallenges();
	}
}
