/*
 * Runs online matchmaking and turn-based play against a server over HTTP. connect starts
 * findMatch, which either gets an opponent at once or polls through checkPlayer2. Both paths end
 * in loadMatchScene, which saves the match data to PlayerPrefs for Awake to read back after the
 * scene loads. In the match, OnMatchStart gives player 1 the first turn, then takeTurn and
 * leaveTurn alternate: the local side runs a 15-second shot countdown and the remote side is
 * polled by waitForOppShot. The canceled flag stops pending matchmaking coroutines once their
 * request returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using System.Globalization;

public class MultiplayerManager : MonoBehaviour {

	int playerNb;
	int matchId;
	int secondsLeft = 20;
	string userId;
	string selectedPlayer;
	string opponentId;
	string opponentPlayer;
	string opponentName, opponentLevel;

	public Text myNameTxt, myLevelTxt;
	public Text oppNameTxt, oppLevelTxt;
	public TargetMultiplayer target;

	GameObject player;

	public Text matchLoading;
	public Overlay overlay;

	bool canceled;
	/// <summary>
	/// Keeps the 30-second opponent timeout from being rescheduled on each one-second poll.
	/// </summary>
	bool waitingCountDownStarted;

	void Awake() {
		userId = PlayerPrefs.GetString ("userId");
		playerNb = PlayerPrefs.GetInt ("MplayerNb");
		matchId = PlayerPrefs.GetInt ("MmatchId");
		selectedPlayer = PlayerPrefs.GetString("MselectedPlayer");
		opponentId = PlayerPrefs.GetString ("MopponentId");
		opponentPlayer = PlayerPrefs.GetString ("MopponentPlayer");
		opponentName = PlayerPrefs.GetString("MopponentName");
		opponentLevel = PlayerPrefs.GetString("MopponentLevel");
	}

	public void connect() {
		canceled = false;
		overlay.gameObject.SetActive (true);
		overlay.show ();
		matchLoading.gameObject.SetActive (true);
		matchLoading.text = LanguageManager.lang.preparing_match;

		string[] playersArray = PlayerPrefs.GetString ("players").Split (',');
		selectedPlayer = playersArray [PlayerPrefs.GetInt ("p")];

		StartCoroutine (findMatch ());
	}

	IEnumerator findMatch() {
		if (!canceled) {
			string url = "http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=find" +
			             "&idUser=" + userId +
			             "&selectedPlayer=" + selectedPlayer;
			WWW www = new WWW (url);
			yield return www;
			if (canceled) yield break;
			if (string.IsNullOrEmpty (www.error)) {
				// Reply fields are split on '*': player number, match id, opponent's player, match
				// parameters, then opponent name and level when a match is found.
				string[] data = www.text.Split ('*');
				playerNb = int.Parse (data [0]);
				matchId = int.Parse (data [1]);
				PlayerPrefs.SetString("multiParams", data[3]);

				if (playerNb == 2) { //match found
					Debug.Log (www.text);
					opponentPlayer = data [2];
					opponentName = data[4];
					opponentLevel = data[5];
					loadMatchScene ();

				} 
				else { //no match found, put the player in wait
					matchLoading.text = LanguageManager.lang.finding_opponent;
					StartCoroutine (checkPlayer2 ());
				}
			} 
			else { //no Connection
				Toast.show(LanguageManager.lang.error_internet);
				overlay.hide ();
				matchLoading.gameObject.SetActive (false);
			}
		}
	}

	IEnumerator checkPlayer2() {
		yield return new WaitForSeconds (1f);
		string url = "http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=checkPlayer2&idMatch=" + matchId;
		WWW www = new WWW (url);
		yield return www;
		if (canceled) yield break;
		if (string.IsNullOrEmpty (www.error)) {
			// A reply of two characters or fewer means no second player yet, so the coroutine
			// starts a fresh copy of itself and polls again a second later.
			if (www.text.Length > 2) {
				Debug.Log(www.text);
				string[] data = www.text.Split ('*');
				opponentId = data [0];
				matchId = int.Parse (data [1]);
				opponentPlayer = data [2];
				opponentName = data[3];
				opponentLevel = data[4];
				loadMatchScene ();
			} 
			else {
				StartCoroutine (checkPlayer2 ());
			}
		}
		else { //no Connection
			Toast.show(LanguageManager.lang.error_internet);
			onCancel ();
		}
	}

	public void OnMatchStart() {
		setAvatar (userId, true);
		setAvatar (opponentId, false);
		WWW incrementCountWWW = new WWW ("http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=incrementGames" +
			"&id=" + userId);

		myNameTxt.text = PlayerPrefs.GetString ("userName");
		myLevelTxt.text = PlayerPrefs.GetString ("myLevel");
		oppNameTxt.text = PlayerPrefs.GetString ("MopponentName");
		oppLevelTxt.text = PlayerPrefs.GetString ("MopponentLevel");

		// Player 1 always shoots first.
		if (playerNb == 1) {
			takeTurn ();
		} 
		else {
			leaveTurn ();
		}
	}

	void takeTurn() {
		target.ImShooting = true;
		target.turnIndicator.SetActive (true);
		target.oppTurnIndicator.SetActive (false);
		target.ball.setPlayable (true);

		if (player != null) {
			Destroy (player);
		}
		player = Instantiate (Resources.Load<GameObject>("players/" + selectedPlayer));
		player.transform.SetParent (target.ballContainer.transform, false);
		secondsLeft = 15;
		// The first tick comes after one second; countDown ends the turn when time runs out unless
		// onMyShot cancels it first.
		InvokeRepeating ("countDown", 1f, 1f);

	}

	void leaveTurn() {
		target.ImShooting = false;
		target.turnIndicator.SetActive (false);
		target.oppTurnIndicator.SetActive (true);
		target.ball.setPlayable (false);

		if (player != null) {
			Destroy (player);
		}
		player = Instantiate (Resources.Load<GameObject> ("players/" + opponentPlayer));
		player.transform.SetParent (target.ballContainer.transform, false);

		StartCoroutine (waitForOppShot ());
	}

	public void onShot() {
		if (target.ImShooting) {
			// The shot number is 4 minus the shots left, so with shotsLeft at 3 the server gets
			// shot 1.
			string url = "http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=addShotData" +
			             "&idMatch=" + matchId +
			             "&playerNb=" + playerNb +
			             "&shotData=" + target.ball.getShotData () +
			             "&score=" + target.LastShotScore.ToString(CultureInfo.InvariantCulture) +
			             "&shotNb=" + (4 - target.shotsLeft);
			WWW www = new WWW (url);
		}
	}

	public void onShotEnd() {
		// Both conditions mean player 2 has just shot, so a round ends only after each side has
		// shot once; then shotsLeft drops, or at 1 the score panel shows and turns stop switching.
		if (target.ImShooting && playerNb == 2 ||
			!target.ImShooting && playerNb == 1) {
			if (target.shotsLeft > 1) {
				target.shotsLeft--;
			}
			else {
				target.showScorePanel ();
				return;
			}
		}
		switchTurn ();
	}

	void switchTurn() {
		if (target.ImShooting) {
			leaveTurn ();
		} 
		else {
			takeTurn ();
		}
	}

	public void onGameEnd(float myScore,float oppScore) {
		// A tie counts as a win here; only the winning side reports, and the request is not
		// awaited.
		if (myScore >= oppScore) { //updating number of won games
			WWW winWWW = new WWW("http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=setWinner"+
				"&idMatch=" + matchId +
				"&playerNb=" + playerNb + 
				"&id=" + userId);
		}
	}

	public void onMyShot() {
		CancelInvoke ("countDown");
	}

	/// <summary>
	/// Runs once a second: 15 ticks take secondsLeft to 0, the next one ends the turn, and the
	/// warning appears when the value reaches 5.
	/// </summary>
	void countDown() {
		if (secondsLeft > 0) {
			secondsLeft--;
		} 
		else {
			onCountDownEnd ();
		}
		if (secondsLeft == 5) {
			target.countdownWarning.SetActive (true);
		}
	}

	void onCountDownEnd() {
		CancelInvoke("countDown");
		// Fires a fixed shot so the turn still ends when the player never shoots.
		target.ball.remoteShot ("(10,10,50)*0.2*(0,0,0)");
	}

	public void onCancel() {
		WWW cancelWWW = new WWW ("http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=cancel"+
			"&idMatch=" + matchId);
		overlay.hide();
		matchLoading.gameObject.SetActive (false);
		// The flag is set last; coroutines already waiting on a request see it when the request
		// returns and stop.
		canceled = true;
	}

	IEnumerator waitForOppShot() {
		if (!waitingCountDownStarted) {
			waitingCountDownStarted = true;
			Invoke ("waitingCountdown", 30);
		}
		yield return new WaitForSeconds (1f);

		// Asks for the opponent's shot for this turn; an empty reply means none yet and the poll
		// repeats, while any text is handed to the ball to replay.
		string url = "http://dallano.example/FreeKickKings/funcs/Multiplayer.php?op=checkOppShot&idMatch=" + matchId +
					 "&playerNb=" + playerNb +
		             "&turn=" + (4 - target.shotsLeft);
		WWW www = new WWW (url); 
		yield return www;

		if (string.IsNullOrEmpty(www.error)) {
			if (string.IsNullOrEmpty (www.text)) {
				StartCoroutine (waitForOppShot ());
			} 
			else {
				waitingCountDownStarted = false;
				CancelInvoke ("waitingCountdown");
				target.ball.remoteShot (www.text);
			}
		}
		else {
			onConnectionProblem ();
		}
	}

	void waitingCountdown() {
		// CancelInvoke with no name stops every pending Invoke on this object, including the shot
		// countdown.
		CancelInvoke ();
		Toast.show ("Your opponent left the game");
		target.oppForfeit ();
	}

	void onConnectionProblem() {
		CancelInvoke ();
		Toast.show ("Internet Connection Lost");
		target.forfeit ();
	}

	void setAvatar(string id, bool mine) {
		getAvatarOnline (id, mine);
	}

	void getAvatarOnline(string id, bool mine) {
		// The Graph API picture call with redirect=false returns JSON whose data.url holds the
		// image address, which is then downloaded.
		FB.API (id + "/picture?redirect=false&height=64&width=64", HttpMethod.GET, result => {
			if (result.Error == null) {
				IDictionary data = result.ResultDictionary ["data"] as IDictionary;
				string url = data ["url"].ToString ();
				WWW www = new WWW (url);
				StartCoroutine (getAvatarFromServer (www, id, mine));
			}
		});
	}

	IEnumerator getAvatarFromServer(WWW www, string id, bool mine) {
		yield return www;
		Texture2D tex = new Texture2D (64, 64, TextureFormat.RGB24, false);
		// LoadImageIntoTexture replaces the texture's contents and size with the downloaded image.
		www.LoadImageIntoTexture (tex);
		if (mine) {
			target.myAvatar.sprite = Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), Vector2.zero);
		}
		else {
			target.oppAvatar.sprite = Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), Vector2.zero);
		}
	}

	/// <summary>
	/// This object is gone after the scene change, so state goes through PlayerPrefs under
	/// M-prefixed keys that Awake reads back.
	/// </summary>
	void loadMatchScene() {
		PlayerPrefs.SetInt ("MplayerNb", playerNb);
		PlayerPrefs.SetInt ("MmatchId", matchId);
		PlayerPrefs.SetString ("MselectedPlayer", selectedPlayer);
		PlayerPrefs.SetString ("MopponentId", opponentId);
		PlayerPrefs.SetString ("MopponentPlayer", opponentPlayer);
		PlayerPrefs.SetString ("MopponentName", opponentName);
		PlayerPrefs.SetString ("MopponentLevel", opponentLevel);

		SceneManager.LoadScene ("multiplayerScene");
	}

	public void onUpdateClick() {
		// Opens the game's store listing through a market URI.
		Application.OpenURL("market://details?id=com.dallano.FreeKickKings");
	}
	    
}
