/*
 * Fills one leaderboard row from a server record holding an id, a Base64 UTF-8 name and a score,
 * and adds medals for ranks one to three. When the row belongs to the stored userId, it syncs the
 * best score: a lower server value triggers an upload of the local one, and otherwise the local
 * preference takes the server value. Avatars load from an avatars folder beside the data path. If
 * the file is missing, the picture comes from the Graph API, is shown, and is written to that
 * folder for next time.
 */
using System.Text;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Facebook.Unity;
using System.IO;
using System.Globalization;

public class ScoreItemScript : MonoBehaviour {

	public Text rankTxt;
	public Text nameTxt;
	public Text scoreTxt;
	public Image avatar;
	public GameObject throne;

	public Image medal;
	public Sprite medalGold;
	public Sprite medalSilver;
	public Sprite medalBronze;
	
	private string id;
	private string userName;
	private string score;
	private int rank;

	/// <summary>
	/// scoreItem needs at least three entries (id, Base64 name, score); a malformed Base64 name
	/// makes Convert throw FormatException.
	/// </summary>
	public void initializeTimeoutItem(int r, string[] scoreItem)
	{

		if (r == 1)
		{
			medal.gameObject.SetActive(true);
			medal.sprite = medalGold;
			throne.SetActive(true);
			// Only rank one gets the taller row, which leaves room for the throne.
			GetComponent<LayoutElement>().preferredHeight = 75f;
		}

		if (r == 2)
		{
			medal.gameObject.SetActive(true);
			medal.sprite = medalSilver;
		}

		if (r == 3)
		{
			medal.gameObject.SetActive(true);
			medal.sprite = medalBronze;
		}

		id = scoreItem[0];
		var userNameBytes = Convert.FromBase64String(scoreItem[1]);
		userName = Encoding.UTF8.GetString(userNameBytes);
		score = scoreItem[2];
		rank = r;

		if (id.Equals(PlayerPrefs.GetString("userId")))
		{
			// Invariant culture makes "12.5" parse the same way in every locale.
			float s = float.Parse(score, CultureInfo.InvariantCulture);

			// Example: server 12.5 with local 14.0 uploads 14.0; server 15.0 with local 14.0
			// stores 15.0 locally.
			if (s < PlayerPrefs.GetFloat("timeoutScore"))
			{
				updateTimeoutScore();
			}
			else
			{
				PlayerPrefs.SetFloat("timeoutScore", s);
			}
			// A light yellow tint marks the player's own row.
			GetComponent<Image>().color = new Color(1f, 1f, .8f);
		}

		nameTxt.text = userName;
		scoreTxt.text = score;
		rankTxt.text = "#" + rank;

		setAvatar(id);
	}

	void updateTimeoutScore()
	{
		var urlString = "http://dallano.example/FreeKickKings/funcs/updateTimeoutScore.php?" +
			"idUser=" + PlayerPrefs.GetString("userId") +
			"&score=" + PlayerPrefs.GetFloat("timeoutScore").ToString(CultureInfo.InvariantCulture);
		WWW www = new WWW(urlString);
	}


	public void initializeCrossbarItem(int r, string[] scoreItem)
	{

		if (r == 1)
		{
			medal.gameObject.SetActive(true);
			medal.sprite = medalGold;
			throne.SetActive(true);
			GetComponent<LayoutElement>().preferredHeight = 75f;
		}

		if (r == 2)
		{
			medal.gameObject.SetActive(true);
			medal.sprite = medalSilver;
		}

		if (r == 3)
		{
			medal.gameObject.SetActive(true);
			medal.sprite = medalBronze;
		}

		id = scoreItem[0];
		var userNameBytes = Convert.FromBase64String(scoreItem[1]);
		userName = Encoding.UTF8.GetString(userNameBytes);
		score = scoreItem[2];
		rank = r;

		if (id.Equals(PlayerPrefs.GetString("userId")))
		{
			// Crossbar scores are parsed as whole numbers, so text with a decimal part would throw
			// here.
			var s = int.Parse(score);
			if (s < PlayerPrefs.GetInt("crossbarScore"))
			{
				updateCrossbarScore();
			}
			else
			{
				PlayerPrefs.SetInt("crossbarScore", s);
			}
			GetComponent<Image>().color = new Color(1f, 1f, .8f);
		}

		nameTxt.text = userName;
		scoreTxt.text = score;
		rankTxt.text = "#" + rank;

		setAvatar(id);
	}

	void Start()
	{
		GetComponent<RectTransform>().localScale = Vector3.one;
	}	

	/// <summary>
	/// Returns null for an id that resolves outside the avatars folder or to the folder itself,
	/// such as "../x" or ".".
	/// </summary>
	private static string avatarPath(string id)
	{
		var dir = Path.GetFullPath(Path.Combine(Application.dataPath, "../avatars"))
			.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		var full = Path.GetFullPath(Path.Combine(dir, id));
		if (!full.StartsWith(dir, StringComparison.Ordinal) || full.Length == dir.Length)
		{
			return null;
		}
		return full;
	}

	private void setAvatar(string id)
	{
		var path = avatarPath(id);
		FileInfo finfo = path != null ? new FileInfo(path) : null;
		if (finfo != null && finfo.Exists)
		{
			byte[] fileData = File.ReadAllBytes(path);
			// LoadImage resizes the texture to the file's own size, so 128x128 is only a starting
			// size.
			var tex = new Texture2D(128, 128, TextureFormat.RGB24, false);
			tex.LoadImage(fileData);

			avatar.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
		}
		else
		{
			getAvatarFromFb(id);
		}
	}

	private void getAvatarFromFb(string id)
	{
		// A 32-pixel picture is requested with redirect off, so the reply is JSON carrying the
		// image URL rather than the image itself.
		FB.API(id + "/picture?redirect=false&height=32&width=32", HttpMethod.GET,
			result =>
			{
				if (result.Error == null)
				{
					IDictionary dict = result.ResultDictionary["data"] as IDictionary;
					string imgUrl = dict["url"].ToString();
					WWW www = new WWW(imgUrl);
					StartCoroutine(downloadAvatar(www, id));
				}
			});
	}

	IEnumerator downloadAvatar(WWW www, string id)
	{
		yield return www;
		// On a failed download the avatar stays unchanged and nothing is cached.
		if (www.error != null) yield break;
		Texture2D tex = new Texture2D(32, 32, TextureFormat.RGB24, false);
		www.LoadImageIntoTexture(tex);
		// Errors from encoding or writing the cache file are only logged, so the sprite already
		// set stays in place.
		try {
			avatar.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
			var bytes = tex.EncodeToJPG();
			var path = avatarPath(id);
			if (path != null)
			{
				File.WriteAllBytes(path, bytes);
			}
		}catch(Exception e)
		{
			Debug.Log(e);
		}
	}

	private void updateCrossbarScore()
	{
		var urlString = "http://dallano.example/FreeKickKings/funcs/updateCrossbarScore.php?" +
			"idUser=" + PlayerPrefs.GetString("userId") +
			"&score=" + PlayerPrefs.GetInt("crossbarScore");
		WWW www = new WWW(urlString);
	}
}
