/*
 * Shares a screenshot of the result screen to the player's Facebook photos. onShareClick asks for
 * publish permission and starts the coroutine once it is granted. The working flag blocks repeat
 * clicks until the upload callback or a failed login clears it. The coroutine swaps the score
 * panel for a banner filled from the chosen mode, captures the frame, shrinks wide captures to 960
 * pixels and posts the JPEG. It pays five coins on the first successful share.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Screenshot : MonoBehaviour
{

	public GameObject scorePanel;
	public GameObject scBanner;
	public GameObject reward;
	public CoinsPanel coinsPanel;
	public Text scBannerScore;
	public Text scBannerText;
	public Target target;
	public TargetTimeout targetTimeout;
	public TheCrossBar targetCrossbar;

	/// <summary>
	/// True from a click until the share finishes or fails; it stops uploads from running in
	/// parallel.
	/// </summary>
	bool working;
	Animator anim;
	/// <summary>
	/// Held only in memory, so the share reward is limited to once per instance of this component.
	/// </summary>
	bool shared;

	void Awake()
	{
		anim = GetComponent<Animator>();
		if (!FB.IsInitialized)
		{
			FB.Init();
		}
	}

	public void onShareClick(int i)
	{
		if (!working)
		{
			working = true;
			var perms = new List<string>() { "publish_actions" };
			FB.LogInWithPublishPermissions(perms, result =>
			{
				if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
				{
					// Login can succeed while the player declines publishing, so the granted
					// permissions are checked before sharing.
					if (contains(AccessToken.CurrentAccessToken.Permissions, "publish_actions"))
					{
						StartCoroutine(ShareScreenshot(i));
					}
					else
					{
						Toast.show(LanguageManager.lang.publish_permission_required);
						working = false;
					}
				}
				else
				{
					Toast.show(LanguageManager.lang.error_internet);
					working = false;
				}
			});
		}
	}

	private IEnumerator ShareScreenshot(int i)
	{
		scBanner.SetActive(true);
		scorePanel.SetActive(false);
		var gameMode = "-";
		// i picks the mode: 1 challenge, 2 timeout, 3 crossbar. Any other value shares with mode
		// "-" and leaves the banner score unchanged. Each branch resets that mode's target after
		// reading its final score.
		if (i == 1)
		{
			scBannerScore.text = target.getFinalScore() + "/10";
			scBannerText.text = LanguageManager.lang.banner;
			target.reset();
			gameMode = "challenge";
		}
		else if (i == 2)
		{
			scBannerScore.text = targetTimeout.getFinalScore().ToString();
			scBannerText.text = LanguageManager.lang.banner;
			targetTimeout.reset();
			gameMode = "timeout";
		}
		else if (i == 3)
		{
			scBannerScore.text = targetCrossbar.getFinalScore().ToString();
			scBannerText.text = LanguageManager.lang.banner;
			targetCrossbar.resetForScreenshot();
			gameMode = "crossbar";
		}
		anim.Play("ShareButtonWorking");
		// Waiting one frame lets the banner render, and waiting for the end of frame makes the
		// image complete before ReadPixels copies it.
		yield return 0;
		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;
		var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		// Example: a 1920x1080 capture becomes 960x540, and the full-size texture is destroyed.
		if (width > 960)
		{
			var full = tex;
			tex = ScaleTexture(tex, 960);
			Destroy(full);
		}
		var screenshot= tex.EncodeToJPG(100);
		Destroy(tex);

		WWWForm wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", screenshot, "Screenshot.jpg");
		// The post runs asynchronously, so the lines below restore the UI on the next frame
		// without waiting for the result.
		FB.API("me/photos", HttpMethod.POST, result =>
		{
			if (string.IsNullOrEmpty(result.Error))
			{
				Toast.show(LanguageManager.lang.share_success);
				if (!shared)
				{
					reward.SetActive(false);
					coinsPanel.changeCoins(5);
					shared = true;
				}
			}
			else
			{
				Toast.show(LanguageManager.lang.error_internet);
			}
			working = false;
			anim.Play("ShareButtonIdle");
		}, wwwForm);

		yield return 0;
		scBanner.SetActive(false);
		scorePanel.SetActive(true);
		onShareEvent(gameMode);
	}

	private Texture2D ScaleTexture(Texture2D source, int targetWidth)
	{
		// Integer division keeps the aspect ratio; for example, 960 × 1080 / 1920 = 540.
		int targetHeight = (targetWidth * source.height) / source.width;

		Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
		Color[] rpixels = result.GetPixels(0);
		// This reduces to 1/targetWidth, one normalized source step per output pixel.
		float incX = (1.0f / source.width) * ((float)source.width / targetWidth);
		float incY = (1.0f / source.height) * ((float)source.height / targetHeight);
		for (int px = 0; px < rpixels.Length; px++)
		{
			// px splits into column px % targetWidth and row floor(px / targetWidth); with width
			// 960, px 1925 samples column 5 of row 2.
			rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth),
										incY * (Mathf.Floor((float)px / targetWidth)));
		}
		result.SetPixels(rpixels, 0);
		result.Apply();
		return result;
	}

	private bool contains(IEnumerable<string> array, string val)
	{
		foreach (var s in array)
		{
			if (s.Equals(val))
			{
				return true;
			}
		}
		return false;
	}

	void onShareEvent(string mode)
	{
		var parameters = new Dictionary<string, object>();
		parameters["mode"] = mode;
		FB.LogAppEvent("shareScreenshot", parameters: parameters);
	}
}
