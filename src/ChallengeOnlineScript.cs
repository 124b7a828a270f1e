/*
 * Turns challenge layouts into strings and back, and reports challenge and daily-challenge scores
 * to a web server. A layout holds ball, target and manq positions as comma-separated
 * invariant-culture x,y,z triples joined by '|', then the manq number. getParams builds it from
 * the scene objects and setParams applies it. setDCParams reads a shorter form without a manq
 * position. addChallenge sends the layout and the final score, then passes 1 or 0 to the target's
 * challengeCallback. updateChallenge sends a new score and, three seconds later, sends Facebook
 * app requests chosen by who the user, the challenger and the previous high scorer are.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using Facebook.Unity;
using System.Globalization;

public class ChallengeOnlineScript : MonoBehaviour {
		
	public ballPlayerContainer ballContainer;
	public ManqsScript manq;
	public Target target;
	public TargetDC targetDC;

	private Vector3 ballPos;
	private Vector3 targetPos;
	private Vector3 manqPos;
	private int manqNb;

	// Use this for initialization
	void Start () {
	}

	public void onPlusCoins () {
	}

	public void addChallenge () {
		StartCoroutine (addChallengeCo());
	}

	private IEnumerator addChallengeCo () {
		// The score uses invariant culture, so the decimal separator is always a dot, for example
		// 12.5 and not 12,5.
		string url = "http://dallano.example/FreeKickKings/funcs/addChallenge.php?id="+PlayerPrefs.GetString("userId")+"&params="+getParams()+"&score="+target.getFinalScore().ToString(CultureInfo.InvariantCulture);
		WWW www = new WWW(url);

		yield return www;

		// Only a transport error counts as failure. The response body is not read.
		if (www.error == null) {
			target.challengeCallback(1);
		} else {
			target.challengeCallback(0);
		}
	}

	public void updateChallenge (float score) {
		string challenger = PlayerPrefs.GetString("challengerId");
		string highscorer = PlayerPrefs.GetString("highscorerId");
		string user = PlayerPrefs.GetString("userId");

		string url = "http://dallano.example/FreeKickKings/funcs/updateChallenge.php?id="+PlayerPrefs.GetString("challengeId")+"&userId="+PlayerPrefs.GetString("userId")+"&score="+score.ToString(CultureInfo.InvariantCulture);
		WWW www = new WWW(url);

		// The update request is not awaited. The app requests below start on their own after a 3 s
		// delay.
		StartCoroutine(WaitForRequest(www));

		StartCoroutine(sendAppRequests(user, challenger, highscorer));
	}

	/// <summary>
	/// On their own challenge, the user notifies the previous high scorer unless that is
	/// themselves. On someone else's challenge, the challenger is always notified, and the previous
	/// high scorer is notified too when that is a third person.
	/// </summary>
	private IEnumerator sendAppRequests (string userId, string challengerId, string highscorerId) {
		yield return new WaitForSeconds(3);
		if (userId.Equals(challengerId)) {
			if (!userId.Equals(highscorerId)) {
				FB.AppRequest ("I surpassed you on my challenge!", new string[]{highscorerId}, null, null, null, null, "You made it! Let them know who's the best now!");
			}
		} else {
			if (!userId.Equals(highscorerId)) {
				if (!challengerId.Equals(highscorerId)) {
					FB.AppRequest ("I surpassed you on "+ PlayerPrefs.GetString("challengerUsername") +"'s challenge!", new string[]{highscorerId}, null, null, null, null, "You made it! Let them know who's the best now!");
					FB.AppRequest ("Try harder in your next challenge. Check my new score!", new string[]{challengerId}, null, null, null, null, "You made it! Let them know who's the best now!");
				} else {
					FB.AppRequest ("Try harder in your next challenge. Check my new score!", new string[]{challengerId}, null, null, null, null, "You made it! Let them know who's the best now!");
				}
			} else {
				FB.AppRequest ("Try harder in your next challenge. Check my new score!", new string[]{challengerId}, null, null, null, null, "You made it! Let them know who's the best now!");
			}
		}
	}

	public void setParams (string p) {
		// For example, "1,0.1,20|0,2,30|0,0,25|3" gives the ball, target and manq positions and
		// manq number 3. Fewer than four fields throws.
		string[] tokens = p.Split('|');

		string ball = tokens[0];
		// This local shadows the target field, which is why the field is reached through
		// this.target below.
		string target = tokens[1];
		string manqStr = tokens[2];
		int manqNb = Int32.Parse(tokens[3]);

		tokens = ball.Split(',');
		ballContainer.setPosition(new Vector3(float.Parse(tokens[0], CultureInfo.InvariantCulture), float.Parse(tokens[1], CultureInfo.InvariantCulture), float.Parse(tokens[2], CultureInfo.InvariantCulture)));

		tokens = target.Split(',');
		this.target.setTargetPos(new Vector3(float.Parse(tokens[0], CultureInfo.InvariantCulture), float.Parse(tokens[1], CultureInfo.InvariantCulture), float.Parse(tokens[2], CultureInfo.InvariantCulture)));

		tokens = manqStr.Split(',');
		manq.setManq(manqNb, new Vector3(float.Parse(tokens[0], CultureInfo.InvariantCulture), float.Parse(tokens[1], CultureInfo.InvariantCulture), float.Parse(tokens[2], CultureInfo.InvariantCulture)));
	}

	/// <summary>
	/// Works as the inverse of setParams, and it also stores the read positions in the fields.
	/// </summary>
	public string getParams () {
		ballPos = ballContainer.getPosition();
		targetPos = target.getTargetPos();
		manqPos = manq.getManqPos();
		manqNb = manq.getManqNumber();

		// Invariant culture keeps dots as decimal separators, so the commas between coordinates
		// stay unambiguous.
		string ball = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", ballPos.x, ballPos.y, ballPos.z);
		string tar = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", targetPos.x, targetPos.y, targetPos.z);
		string manqStr = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", manqPos.x, manqPos.y, manqPos.z);
		string output = ball+"|"+tar+"|"+manqStr+"|"+manqNb;

		return output;
	}

	/// <summary>
	/// Daily-challenge form is ball|target|manqNb with no manq position, and it is applied to
	/// targetDC instead of target.
	/// </summary>
	public void setDCParams (string p) {
		string[] tokens = p.Split('|');

		string ball = tokens[0];
		string target = tokens[1];
		int manqNb = Int32.Parse(tokens[2]);

		tokens = ball.Split(',');
		ballContainer.setPosition(new Vector3(float.Parse(tokens[0], CultureInfo.InvariantCulture), float.Parse(tokens[1], CultureInfo.InvariantCulture), float.Parse(tokens[2], CultureInfo.InvariantCulture)));

		tokens = target.Split(',');
		this.targetDC.setTargetPos(new Vector3(float.Parse(tokens[0], CultureInfo.InvariantCulture), float.Parse(tokens[1], CultureInfo.InvariantCulture), float.Parse(tokens[2], CultureInfo.InvariantCulture)));

		manq.setManq(manqNb);
	}

	public void setDCscore (float score) {
		// The date sent is the value stored under currentDCRewardDate in PlayerPrefs.
		string url = "http://dallano.example/FreeKickKings/funcs/DC.php?op=add&userId="+ PlayerPrefs.GetString("userId") +"&score="+score.ToString(CultureInfo.InvariantCulture)+"&date="+ PlayerPrefs.GetString("currentDCRewardDate");
		WWW www = new WWW(url);

		StartCoroutine(WaitForRequest(www));
	}

	/// <summary>
	/// Only waits for the request to finish. The result is ignored.
	/// </summary>
	private IEnumerator WaitForRequest(WWW www){
        yield return www;
    }

	/// <summary>
	/// Fetches the daily-challenge layout and passes the response body to setDCParams.
	/// </summary>
	private IEnumerator getParamsFromServer () {
		WWW www = new WWW("http://dallano.example/FreeKickKings/funcs/DC.php?op=params");
        yield return www;
		setDCParams(www.text);
	}
}
