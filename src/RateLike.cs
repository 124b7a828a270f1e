/*
 * Runs a like-and-rate prompt that pays five coins once per action, records each payout as a
 * PlayerPrefs key, and keeps a badge showing the coins still to earn. Start rebuilds that badge
 * from the saved keys. onLikePage, onRate and the feedback coroutine each subtract five from
 * rewardSum when they pay out. A low dropdown choice opens the store page; any other choice opens
 * a feedback window, and isRating marks that feedback as a rating so a successful upload also pays
 * the rate reward.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class RateLike : MonoBehaviour
{

	public Window window;
	public Overlay overlay;
	public Dropdown dropdown;
	public Window feedbackWindow;
	public InputField field;
	public CoinsPanel coinsPanel;
	public GameObject likeRewardGO;
	public GameObject rateRewardGO;
	public Image rewardImg;
	public Sprite reward5;
	public Sprite reward10;

	bool likeRewarded;
	bool rateRewarded;
	bool isRating;
	/// <summary>
	/// Coins still available: 10 with neither reward claimed, 5 with one claimed, 0 with both; it
	/// picks the badge sprite.
	/// </summary>
	int rewardSum;

	void Start()
	{
		rewardSum = 10;
		likeRewarded = PlayerPrefs.HasKey("likeRewarded");
		rateRewarded = PlayerPrefs.HasKey("rateRewarded");

		if (likeRewarded)
		{
			likeRewardGO.SetActive(false);
			rewardSum -= 5;
		}

		if (rateRewarded)
		{
			rateRewardGO.SetActive(false);
			rewardSum -= 5;
		}

		// Example: like already claimed and rate not gives 10 − 5 = 5, so the five-coin sprite
		// shows; both claimed gives 0 and hides the badge.
		if (rewardSum == 10)
		{
			rewardImg.sprite = reward10;
		}
		else if (rewardSum == 5)
		{
			rewardImg.sprite = reward5;
		}
		else
		{
			rewardImg.gameObject.SetActive(false);
		}
	}

	public void onButtonClick()
	{
		overlay.gameObject.SetActive(true);
		overlay.show();
		window.gameObject.SetActive(true);
		window.show();
	}

	public void onClose()
	{
		// Clearing the flag here means feedback sent later without a new low rating is tagged as a
		// plain message.
		isRating = false;
		overlay.hide();
		window.hide();
	}

	public void onLikePage()
	{
		onLikeEvent();
		Application.OpenURL("fb://page/000000000000000");
		Toast.show(LanguageManager.lang.thankyou_like);
		if (!likeRewarded)
		{
			coinsPanel.changeCoins(5);
			PlayerPrefs.SetInt("likeRewarded", 1);
			likeRewarded = true;
			likeRewardGO.SetActive(false);
			rewardSum -= 5;
			// Each reward subtracts only once, so after this step the sum can only be 5 or 0.
			if (rewardSum == 5)
			{
				rewardImg.sprite = reward5;
			}
			else
			{
				rewardImg.gameObject.SetActive(false);
			}
		}
	}

	public void onRate()
	{
		onRateEvent(dropdown.value);
		// Dropdown indices 0 and 1 go to the store; any higher index is sent to the feedback
		// window instead.
		if (dropdown.value < 2)
		{
			Application.OpenURL("market://details?id=com.dallano.FreeKickKings");
			Toast.show(LanguageManager.lang.thankyou_rate);
			if (!rateRewarded)
			{
				coinsPanel.changeCoins(5);
				PlayerPrefs.SetInt("rateRewarded", 1);
				rateRewarded = true;
				rateRewardGO.SetActive(false);
				rewardSum -= 5;
				if (rewardSum == 5)
				{
					rewardImg.sprite = reward5;
				}
				else
				{
					rewardImg.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// Set before the feedback window opens so onFeedbackSend tags the text as a rating.
			isRating = true;
			window.hide();
			feedbackWindow.gameObject.SetActive(true);
			feedbackWindow.show();
		}
	}

	public void onFeedbackSend()
	{
		if (field.text.Length < 1)
		{
			Toast.show(LanguageManager.lang.write_something);
		}
		else
		{
			// The message is the version, then the tag, then the typed text; for example, version
			// 1.2 with "ok" as a rating gives "1.2-RATE:ok".
			var feedback = isRating ? "-RATE:" : "-MESG:";
			var s = Application.version + feedback + field.text;
			// The field is cleared before the upload finishes, so a failed send loses the typed
			// text.
			field.text = string.Empty;
			StartCoroutine(sendFeedbackCoroutine(s));
		}
	}

	private IEnumerator sendFeedbackCoroutine(string s)
	{
		var www = new WWW("http://dallano.example/FreeKickKings/funcs/feedback.php?msg=" + WWW.EscapeURL(s));
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Toast.show(LanguageManager.lang.feedback_success);
			// Low-rating feedback earns the same one-time rate reward as a store visit, but only
			// after the server reports no error.
			if (isRating && !rateRewarded)
			{
				coinsPanel.changeCoins(5);
				PlayerPrefs.SetInt("rateRewarded", 1);
				rateRewarded = true;
				rateRewardGO.SetActive(false);
				rewardSum -= 5;
				if (rewardSum == 5)
				{
					rewardImg.sprite = reward5;
				}
				else
				{
					rewardImg.gameObject.SetActive(false);
				}
			}
			isRating = false;
			overlay.hide();
			feedbackWindow.hide();
		}
		else
		{
			// On failure both windows stay open and isRating is kept, so the player can resend as
			// the same kind of message.
			Toast.show(LanguageManager.lang.error_internet);
		}
	}

	void onRateEvent(int stars)
	{
		var parameters = new Dictionary<string, object>();
		parameters["stars"] = stars;
		FB.LogAppEvent("rating", parameters: parameters);
	}

	void onLikeEvent()
	{
		FB.LogAppEvent("likedPage");
	}

}
