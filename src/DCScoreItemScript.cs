/*
 * Fills one daily-challenge leaderboard row with a rank medal, the decoded name, the reward and
 * the avatar, and tints the row of the current user. Avatars come from a file cache under an
 * avatars folder beside the data path, or else from the Facebook Graph picture endpoint, and
 * downloads are written back to that cache as JPEG.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FyberPlugin;
using Facebook.Unity;
using System.IO;

public class DCScoreItemScript : MonoBehaviour {

	public Text rankTxt;
	public Text nameTxt;
	public Text rewardTxt;
	public Image avatar;
	public GameObject throne;

	public Image medal;
	public Sprite medalGold;
	public Sprite medalSilver;
	public Sprite medalBronze;

	private string id;
	private string userName;
	private int rank;

	// Use this for initialization
	void Start () {
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	public void initializeItem (int r, string[] scoreItem) {
		// The top three ranks get gold, silver and bronze medals. First place also shows the
		// throne and a taller row of 75.
		if (r == 1) {
			medal.gameObject.SetActive(true);
			medal.sprite = medalGold;
			throne.SetActive(true);
			GetComponent<LayoutElement>().preferredHeight = 75;
		} else if (r == 2) {
			medal.gameObject.SetActive(true);
			medal.sprite = medalSilver;
		} else if (r == 3) {
			medal.gameObject.SetActive(true);
			medal.sprite = medalBronze;
		}

		// scoreItem[0] is the user id and scoreItem[1] a Base64 UTF-8 name. Bad Base64 throws.
		id = scoreItem[0];
		byte[] bytes = System.Convert.FromBase64String(scoreItem[1]);
		userName = System.Text.Encoding.UTF8.GetString(bytes);
		
		int reward = 0;
		// Reward by rank: 1 gets 2000, 2 gets 1500, 3 to 10 get 1000, and the rest get 500. Rank
		// 7, for example, shows 1000.
		if (r == 1) {
			reward = 2000;
		} else if (r == 2) {
			reward = 1500;
		} else if (r <= 10) {
			reward = 1000;
		} else {
			reward = 500;
		}

		rank = r;
		
		if (id.Equals(PlayerPrefs.GetString("userId"))) {
			// A light yellow tint marks the current user's own row.
			GetComponent<Image>().color = new Color (1, 1, 0.8f);
		}

        nameTxt.text = userName;
		rewardTxt.text = reward+"";
        rankTxt.text = "#"+rank;

		setAvatar (id);
	}

	/// <summary>
	/// Returns null when id resolves outside the avatars folder or to the folder itself. The
	/// trailing separator keeps sibling folders such as avatars2 from passing the prefix test.
	/// </summary>
	private static string avatarPath (string id) {
		string dir = Path.GetFullPath (Application.dataPath+"/../avatars/");
		if (!dir.EndsWith (Path.DirectorySeparatorChar.ToString ())) {
			dir += Path.DirectorySeparatorChar;
		}
		string path = Path.GetFullPath (Path.Combine (dir, id));
		return path.StartsWith (dir, System.StringComparison.Ordinal) && path.Length > dir.Length ? path : null;
	}

	private void setAvatar (string id) {
		string path = avatarPath (id);
		FileInfo fileInfo = path != null ? new FileInfo (path) : null;
		
		if (fileInfo != null && fileInfo.Exists) {
			byte[] bytes = File.ReadAllBytes (path);
			// LoadImage replaces the size with the file's own, so 128x128 is only a starting size.
			Texture2D tex = new Texture2D (128, 128, TextureFormat.RGB24, false);
			tex.LoadImage (bytes);
			avatar.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);	
		} else {
			getAvatarFromFb (id);
		}
	}

	private void getAvatarFromFb (string id) {
		// On a Graph error nothing happens and the avatar keeps its current sprite.
		FB.API(id+"/picture?redirect=false&height=32&width=32", HttpMethod.GET, delegate (IGraphResult result) {
			if (result.Error == null) {
				IDictionary data = result.ResultDictionary["data"] as IDictionary;
				string picURL = data["url"].ToString();
				WWW www = new WWW(picURL);
				StartCoroutine(downloadAvatar(www, id));
			}
		});
	}

	private IEnumerator downloadAvatar (WWW www, string id) {
		yield return www;
		// A failed download leaves both the sprite and the cache untouched.
		if (www.error != null) yield break;
		Texture2D tex = new Texture2D (32, 32, TextureFormat.RGB24, false);
		www.LoadImageIntoTexture (tex);
		avatar.sprite = Sprite.Create (tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
		// The downloaded image is cached by id, so later rows for this user read it from disk.
		byte[] bytes = tex.EncodeToJPG ();
		string path = avatarPath (id);
		if (path != null) {
			File.WriteAllBytes (path, bytes);
		}
	}
}
