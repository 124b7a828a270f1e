// The rules, branches and error paths the features rest on.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test opens its scene through Play.start or Play.signedIn, which also gives it a new
/// temporary data folder, and then drives the scene with the host's text commands. Most checks look
/// for markers in the returned log, such as "[+] name" or "name: text", or in the text of UI
/// objects.
/// </summary>
public class RuleTests
{
	[Fact]
	public void Scoring_byDistanceFromTheTarget()
	{
		Play.start("freeScene");
		GameObject target = GameObject.Find("targetFree");
		// Each hit is sent straight to the target, at height 1.22 plus the distance and at z 50.
		// The score read back should step down: 0.5 gives 7.5, 1.5 gives 4.0, and 4.5 gives 1.0.
		foreach (var (distance, score) in new[] { (0.5f, "7.5"), (1.5f, "4.0"), (2.5f, "3.0"), (3.5f, "2.0"), (4.5f, "1.0") }) {
			target.SendMessage("OnBallHit", new Vector3(0, 1.22f + distance, 50));
			Assert.Contains("scoreShot: " + score, Play.run("wait 0.1"));
		}
	}

	[Fact]
	public void Kick_replayedFromItsShotDataLandsAlike_autoKickMisses()
	{
		Play.start("challengeScene");
		ballScript ball = GameObject.Find("ball").GetComponent<ballScript>();
		Transform hit = GameObject.Find("hitPoint").transform;
		Play.run("swipe 600 100 660 370", "wait 2");
		Vector3 first = hit.position;
		// The hit's z is set to 49.99, so the distance to the target point comes almost entirely
		// from the x and y offsets.
		float distance = Vector3.Distance(new Vector3(first.x, first.y, 49.99f), GameObject.Find("target").GetComponent<Target>().getTargetPos());
		Assert.InRange(distance, 0.05f, 0.99f);
		// The shown score is 10 minus 5 times the distance, rounded to one decimal place. For
		// example, a distance of 0.3 gives 8.5.
		Assert.Equal((Mathf.Round((10 - 5 * distance) * 10) / 10).ToString("0.0"), Play.text("ballTxts0"));
		ball.reset();
		// The shot is replayed from the ball's own shot data after a reset. It must land within
		// 0.001 of the first hit.
		ball.remoteShot(ball.getShotData());
		Play.run("wait 2");
		Assert.True(Vector3.Distance(first, hit.position) < 0.001f);
		ball.reset();
		// The hit marker is parked at y -10 before the automatic kick. If that kick hit anything,
		// the marker would move away from -10.
		hit.position = Vector3.up * -10;
		ball.remoteShot("(10,10,50)*0.2*(0,0,0)");
		Play.run("wait 4");
		Assert.Equal(-10f, hit.position.y);
	}

	[Fact]
	public void RetryAndLastShot_neverPaidBelowTheirPrice()
	{
		Play.start("challengeScene");
		// Retry costs 10 coins. Clicking it without the coins shows the price, and the retry
		// button is hidden only after the kick has played out.
		string refused = Play.run("swipe 640 100 640 360", "wait 1", "retryShot onRetryClick");
		Assert.Contains("priceTxt: 10", refused);
		Assert.DoesNotContain("[-] retryShot", refused);
		Assert.Contains("[-] retryShot", Play.run("wait 4"));
		Assert.Equal(0, PlayerPrefs.GetInt("coins"));
		Play.start("timeoutScene");
		// Five coins is below the last-shot price of 10. Pressing the offer closes the panel and
		// leaves the coins untouched.
		PlayerPrefs.SetInt("coins", 5);
		// The 31-second wait lets the timeout clock run out, so the last-shot offer appears.
		Play.run("swipe 640 100 640 700", "wait 31");
		string last = Play.run("targetTimeout onLastShotPressed");
		Assert.Contains("priceTxt: 10", last);
		Assert.Contains("[-] lastShotPanel", last);
		Assert.Equal(5, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void LastShot_paidLetsOneMoreKickCountBeforeTheEnd()
	{
		Play.start("timeoutScene");
		PlayerPrefs.SetInt("coins", 100);
		Play.run("swipe 640 100 640 700", "wait 31");
		Assert.Contains("[-] lastShotPanel", Play.run("targetTimeout onLastShotPressed"));
		// The 10-coin price is taken from the 100 set above, leaving 90.
		Assert.Equal(90, PlayerPrefs.GetInt("coins"));
		// After paying, the game does not end by itself. Only the next kick brings up the score
		// panel.
		Assert.DoesNotContain("scorePanel", Play.run("wait 6"));
		Assert.Contains("[+] scorePanel", Play.run("swipe 640 100 640 360", "wait 4"));
	}

	[Fact]
	public void Timer_addsTimeByScore()
	{
		Play.start("timeoutScene");
		Play.run("wait 0.1");
		GameObject target = GameObject.Find("targetTimeout");
		// All four hits go to the same target and the timer accumulates. The readings of 40, 47,
		// 51 and 51 mean each closer hit added more time, and the 0.7 offset added none.
		foreach (var (offset, timer) in new[] { (0.1f, "40"), (0.3f, "47"), (0.5f, "51"), (0.7f, "51") }) {
			target.SendMessage("OnBallHit", new Vector3(0, 1.22f + offset, 50));
			Assert.Equal(timer, Play.text("timer"));
		}
	}

	[Fact]
	public void Timeout_weakestKickFromTheFarthestSetupScoresBeforeTheNextSetup()
	{
		Play.start("timeoutScene");
		Play.run("wait 0.1");
		// The ball container is moved to the setup position in the test name and the first player
		// model is chosen. The target is then reset, so it starts fresh from this setup.
		GameObject.Find("ballContainer").GetComponent<ballPlayerContainer>().setPosition(new Vector3(-25, 0.11f, 15));
		GameObject.Find("manq").GetComponent<ManqsScript>().setManq(0);
		TargetTimeout target = GameObject.Find("targetTimeout").GetComponent<TargetTimeout>();
		target.reset();
		// Even a 50-pixel swipe must count as a kick.
		Assert.Contains("sfx kick", Play.run("swipe 640 310 640 360"));
		Play.run("wait 1.95");
		Assert.True(target.getFinalScore() > 0);
	}

	[Fact]
	public void Timeout_totalReadsToOneDecimalShownKeptAndSent()
	{
		Play.start("timeoutScene");
		Play.run("swipe 640 100 640 700", "wait 2");
		GameObject target = GameObject.Find("targetTimeout");
		Vector3 aim = target.GetComponent<TargetTimeout>().getTargetPos();
		// Two hits at 0.98 and 0.86 above the aim point must total 10.8. That total is checked in
		// the score text, the end screen, the upload query and the saved float.
		target.SendMessage("OnBallHit", aim + Vector3.up * 0.98f);
		target.SendMessage("OnBallHit", aim + Vector3.up * 0.86f);
		Assert.Contains("scoreTxt: 10.8", Play.run("wait 1.1"));
		Play.run("wait 31");
		string end = Play.run("wait 6");
		Assert.Contains("txtscoref: 10.8", end);
		// idUser is empty because the scene was started without a signed-in user.
		Assert.Contains("updateTimeoutScore.php?idUser=&score=10.8" + System.Environment.NewLine, end);
		Assert.Equal("10.8", PlayerPrefs.GetFloat("timeoutScore").ToString());
	}

	[Fact]
	public void Multiplayer_secondPlayerWaitsFirst_lostConnectionForfeits()
	{
		string me = Play.newUser(), opp = Play.newUser();
		// The opponent is queued on the server first, so this player joins second and starts on
		// the opponent's turn.
		Play.server("Multiplayer.php?op=find&idUser=" + opp + "&selectedPlayer=sigurdsson");
		Play.signedIn("multiplayerMenuScene", me);
		Play.run("multiManager connect", "wait 0.5");
		Assert.True(GameObject.Find("oppTurnIndicator") != null && GameObject.Find("turnIndicator") == null);
		// Cancelling the match on the server, using the id the game saved, makes the game treat
		// the connection as lost. The game is then forfeited, with the opponent's score shown as
		// 10.0.
		Play.server("Multiplayer.php?op=cancel&idMatch=" + PlayerPrefs.GetInt("MmatchId"));
		string lost = Play.run("wait 2");
		Assert.Contains("toast: Internet Connection Lost", lost);
		Assert.Contains("oppFinalscoreTxt: 10.0", lost);
		Assert.Contains("winloseImg: [lose]", lost);
	}

	[Fact]
	public void DailyChallengeMenu_connectingFinishesTheLogInAndShowsTheMenusData()
	{
		string id = Play.newUser();
		Assert.Contains("[+] menuConnectBtn", Play.start("DCMenuScene", id));
		string login = Play.run("menuConnectBtn fbLogin", "wait 1");
		Assert.Contains("addUser.php?id=" + id, login);
		Assert.Contains("[scene] DCMenuScene", login);
		Assert.Contains("rankDCtxt: 1000000", login);
		Assert.Equal(2550, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void Leaderboard_ownRowAdoptsAHigherServerScore()
	{
		string me = Play.newUser();
		// The server already holds a score of 3 for this user. Signing in must raise the local
		// crossbar score to match it.
		Play.server("updateCrossbarScore.php?idUser=" + me + "&score=3");
		Play.signedIn("crossbarMenuScene", me);
		Assert.Equal(3, PlayerPrefs.GetInt("crossbarScore"));
	}

	[Fact]
	public void Language_unknownFallsBackToEnglish_savedUnderLang()
	{
		Play.start("home");
		new GameObject("lang").AddComponent<LanguageManager>().setLang("Klingon");
		Assert.Equal("Not connected", LanguageManager.lang.not_connected);
		Assert.Equal("Klingon", PlayerPrefs.GetString("lang"));
		// The saved language is put back to English so that later tests do not start with
		// "Klingon".
		PlayerPrefs.SetString("lang", "English");
	}
}
