/*
 * Shows the player's coin balance from PlayerPrefs and animates changes to it. changeCoins saves
 * the new total at once, then counts the shown number toward it while the coinsIn or coinsOut
 * animation plays, and finally shows the exact total.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CoinsPanel : MonoBehaviour {

    public EarnCoins earnCoinsPanel;
    public Text coinsTxt;
    public Animator coinsAnim;
	public SFX sfx;
	// Use this for initialization
	void Start () {
        updateCoinsTxt();
	}

    public void updateCoinsTxt() {
        coinsTxt.text = PlayerPrefs.GetInt("coins").ToString();
    }

    public void setCoinsTxt(int i) {
        coinsTxt.text = i.ToString();
    }

    public void changeCoins(int i) {

        StartCoroutine(changeCoinsCo(i));
    }


    public void onCoinsPlusClick () {
        earnCoinsPanel.show(0);
    }

    private IEnumerator changeCoinsCo (int i) {
        float c = PlayerPrefs.GetInt("coins");

        // The saved value is always exact. Only the text animates.
        int total = (int)c + i;

        PlayerPrefs.SetInt("coins", total);

        coinsAnim.SetBool ("stop", false);

        if (i > 0) {
			sfx.playCoinsIn ();
            coinsAnim.Play("coinsIn");
            // Each 0.03 s step closes 10% of the gap, and rounding up never shows more than
            // reached. From 100 toward 110 it shows 101, then 102, and so on until within 0.95.
            while (total - 0.95f > c) {
                c = Mathf.Lerp(c, total, 0.1f);
                setCoinsTxt(Mathf.CeilToInt(c));
                yield return new WaitForSeconds(0.03f);
            }
        }
        else {
            // A zero change also lands here. It plays coinsOut but skips the loop, since the gap
            // is already below 0.95.
            coinsAnim.Play("coinsOut");
            while (total + 0.95f < c) {
                c = Mathf.Lerp(c, total, 0.1f);
                setCoinsTxt(Mathf.FloorToInt(c));
                yield return new WaitForSeconds(0.03f);
            }     
        }
        coinsAnim.SetBool ("stop", true);
        setCoinsTxt(total);
    }
}
