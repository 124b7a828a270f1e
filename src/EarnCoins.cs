using UnityEngine;
using UnityEngine.UI;

public class EarnCoins : MonoBehaviour {

	public Text priceTxt;
	Animator anim;

	void Awake () {
		anim = GetComponent<Animator>();
	}

	// A positive price is what the player could not pay; 0 opens the panel from the coins button.
	public void show(int price) {
		gameObject.SetActive(true);
		priceTxt.text = price > 0 ? price.ToString() : string.Empty;
		anim.Play("earnCoinsShow");
	}

	public void hide() {
		anim.Play("earnCoinsHide");
	}

	public void onAnimEnd() {
		gameObject.SetActive(false);
	}
}
