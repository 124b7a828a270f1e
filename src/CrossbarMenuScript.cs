using UnityEngine;
using UnityEngine.UI;

public class CrossbarMenuScript : MonoBehaviour {
	public MainOnlineScript mainOnline;
	// Use this for initialization
	void Start () {
		// Loads crossbar scores through the online script when the menu starts.
		mainOnline.showCrossbarScores();
	}
}
