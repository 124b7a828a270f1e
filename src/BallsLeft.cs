/*
 * Swaps the attached Image's sprite for the entry of sprites at the given index.
 */
using UnityEngine.UI;
using UnityEngine;

public class BallsLeft : MonoBehaviour {

    private Image img;
	[SerializeField]
    public Sprite[] sprites = new Sprite[4];

	// Use this for initialization
	void Start () {
        img = GetComponent<Image>();
    }

    public void updateImage(int i) {
        img.sprite = sprites[i];
    }
}
