/*
 * Fills one challenge row from a server record and starts that challenge when it is clicked.
 * initializeItem decodes the record, whose names are Base64 UTF-8, fills the texts and loads the
 * challenger's avatar. The avatar comes from a cached file under an avatars folder beside the data
 * path, or else from the Facebook Graph picture endpoint, and a download is cached as JPEG. A
 * click stores the challenge fields in PlayerPrefs and loads challengeScene after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using System.Globalization;

public class ChallengeItemScript : MonoBehaviour {

	public Image avatar;
    public Text titleTxt;
	public Text highscoreTxt;
	public Text highscorerTxt;
	public GameObject newGo;

	private string challengeId;
	private string userName;
	private string parms;
	private string highScorer;
	private string challengerId;
	private float highScore;

	void Start () {
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	/// <summary>
	/// Expects at least six fields: id, Base64 name, params, invariant-culture score, Base64 high
	/// scorer, challenger id. Bad Base64 or a bad score throws.
	/// </summary>
	public void initializeItem (string[] challenge) {
		challengeId = challenge[0];
		byte[] bytes = System.Convert.FromBase64String(challenge[1]);
		userName = System.Text.Encoding.UTF8.GetString(bytes);
		parms = challenge[2];
		highScore = float.Parse(challenge[3], CultureInfo.InvariantCulture);

		bytes = System.Convert.FromBase64String(challenge[4]);
		highScorer = System.Text.Encoding.UTF8.GetString(bytes);

		challengerId = challenge[5];

        titleTxt.text = userName + "'s Challenge";
		// One decimal place, so 12.345 shows as 12.3.
		highscoreTxt.text = highScore.ToString("0.0");
		highscorerTxt.text = highScorer;

		setAvatar (challengerId);
	}

	/// <summary>
	/// Returns null when id resolves outside the avatars folder or to the folder itself, for
	/// example an id of "../x", and that skips the cache.
	/// </summary>
	private static string avatarPath (string id) {
		string dir = Path.GetFullPath (Application.dataPath+"/../avatars/");
		// The trailing separator makes the prefix test reject sibling folders such as avatars2.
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
		// Asks for a 32x32 picture as JSON and reads its URL from data.url. On a Graph error
		// nothing changes.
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
		// Saved so that later rows with this id load from the file.
		byte[] bytes = tex.EncodeToJPG ();
		string path = avatarPath (id);
		if (path != null) {
			File.WriteAllBytes (path, bytes);
		}
	}

	public void onChallengeClick () {
		MenuPanel.slideDown();

		// The event is logged only when the challenge belongs to someone else.
		if (!challengerId.Equals(PlayerPrefs.GetString("userId"))) {
			FB.LogAppEvent ("playedFriendChallenge");
		}

		PlayerPrefs.SetString("challengeId", challengeId);
		PlayerPrefs.SetString("challengeParams", parms);
		PlayerPrefs.SetFloat("challengeHighscore", highScore);
		PlayerPrefs.SetString("challengerId", challengerId);
		PlayerPrefs.SetString("challengerUsername", userName);
		PlayerPrefs.SetString("highscorerId", highScorer);

		StartCoroutine (delayLoadScene("challengeScene"));
	}

	private IEnumerator delayLoadScene (string s) {
		// Scene loading starts 1.2 s after the slide-down call.
		yield return new WaitForSeconds (1.2f);
		SceneManager.LoadSceneAsync (s);
	}

	public void setNew () {
		newGo.SetActive(true);
	}
}
