/*
 * Sells ad-free time for coins. The end of the ad-free period is kept as a UTC time string under
 * noAds; Start sets it to now on first run, then shows the remaining time instead of the buy
 * button while that end lies in the future. Each buy handler checks the coin balance, logs an app
 * event, charges the coins, and sets the new end time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class NoAdsManager : MonoBehaviour {
	public GameObject noAdsBtn, remainingGO;
	public Text remainingTxt;
	public Overlay overlay;
	public Window noAdsWindow;
	public EarnCoins earnCoins;
	public CoinsPanel coinsPanel;

	void Start () {
		if (!PlayerPrefs.HasKey ("noAds")) {
			PlayerPrefs.SetString ("noAds", System.DateTime.UtcNow.ToString());
		}
		System.DateTime noadsLimit = System.DateTime.Parse(PlayerPrefs.GetString ("noAds"));
		System.TimeSpan remaining = noadsLimit - System.DateTime.UtcNow;
		if (remaining.TotalMinutes > 0) {
			noAdsBtn.SetActive (false);
			remainingGO.SetActive (true);

			// Remaining time rounds up: 90 minutes shows 2 hours, and 30.5 minutes shows 31
			// minutes.
			if (remaining.TotalMinutes < 60) {
				remainingTxt.text = Mathf.CeilToInt((float)remaining.TotalMinutes) + " " + LanguageManager.lang.minutes;
			} 
			else {
				remainingTxt.text = Mathf.CeilToInt((float)remaining.TotalHours) + " " + LanguageManager.lang.hours;
			}
		}
	}

	public void showPanel() {
		overlay.gameObject.SetActive (true);
		overlay.show ();
		noAdsWindow.gameObject.SetActive (true);
		noAdsWindow.show ();
	}

	public void onBuyHour() {
		if (PlayerPrefs.GetInt ("coins") >= 200) {
			onNoAdsEvent ("hour");
			coinsPanel.changeCoins (-200);
			// The new end is counted from now, replacing any earlier end rather than adding to it.
			PlayerPrefs.SetString ("noAds", System.DateTime.UtcNow.AddHours(1).ToString());
			noAdsBtn.SetActive (false);
			remainingGO.SetActive (true);
			remainingTxt.text = "60 " + LanguageManager.lang.minutes;
			overlay.hide ();
			noAdsWindow.hide ();
		} 
		else {
			earnCoins.gameObject.SetActive (true);
			// Without enough coins the earn-coins panel opens instead and nothing is charged.
			earnCoins.show (0);
		}
	}

	public void onBuyDay() {
		if (PlayerPrefs.GetInt ("coins") >= 1000) {
			onNoAdsEvent ("day");
			coinsPanel.changeCoins (-1000);
			PlayerPrefs.SetString ("noAds", System.DateTime.UtcNow.AddDays(1).ToString());
			noAdsBtn.SetActive (false);
			remainingGO.SetActive (true);
			remainingTxt.text = "24 " + LanguageManager.lang.hours;
			overlay.hide ();
			noAdsWindow.hide ();
		} 
		else {
			earnCoins.gameObject.SetActive (true);
			earnCoins.show (0);
		}
	}

	public void onBuyWeek() {
		if (PlayerPrefs.GetInt ("coins") >= 10000) {
			onNoAdsEvent ("week");
			coinsPanel.changeCoins (-10000);
			PlayerPrefs.SetString ("noAds", System.DateTime.UtcNow.AddDays(7).ToString());
			noAdsBtn.SetActive (false);
			remainingGO.SetActive (true);
			remainingTxt.text = "168 " + LanguageManager.lang.hours;
			overlay.hide ();
			noAdsWindow.hide ();
		}
		else {
			earnCoins.gameObject.SetActive (true);
			earnCoins.show (0);
		}
	}
	/// <summary>
	/// Sends a noAds event to the Facebook SDK with the period bought.
	/// </summary>
	public void onNoAdsEvent(string period) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["period"] = period;
		FB.LogAppEvent (
			"noAds",
			parameters: parameters
		);
	}
}
