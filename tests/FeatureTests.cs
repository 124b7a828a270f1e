// One short test a feature of the game, played through the host example.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FeatureTests
{
	/// <summary>
	/// Its points sit on the horizontal middle of the 1280-wide Screen (640 = 1280 / 2) and rise
	/// from y 100 to 360.
	/// </summary>
	const string center = "swipe 640 100 640 360";
	/// <summary>
	/// Yesterday's UTC date as yyyy-MM-dd, so a daily-challenge score can be entered for the day
	/// before the menu opens.
	/// </summary>
	static readonly string yesterday = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd");

	[Fact]
	public void Home_firstLaunchSetsCoinsAndItems_tooManyCoinsReset_escapeTwiceQuits()
	{
		// A first launch of home shows 2500 coins and a player list holding only sigurdsson.
		Assert.Contains("myCoins: 2500", Play.start("home"));
		Assert.Equal("sigurdsson", PlayerPrefs.GetString("players"));
		// 200000 coins trips the check on the next home load, which resets the total to 1500 with
		// a toast.
		PlayerPrefs.SetInt("coins", 200000);
		SceneManager.LoadScene("home");
		string again = Play.run("wait 0.2");
		Assert.Contains("toast: Cheating kills the fun", again);
		Assert.Contains("myCoins: 1500", again);
		// The first escape alone must not quit; only a second one in a row gives [quit].
		Assert.DoesNotContain("[quit]", Play.run("key escape"));
		Assert.Contains("[quit]", Play.run("key escape"));
	}

	[Fact]
	public void FacebookConnect_sendsProfileAndCoins_paysOnce_cachesAvatar_disconnects()
	{
		// The new id serves as the Facebook id and later as the stored userId, and the name sent
		// for it is N followed by the id.
		string id = Play.newUser();
		Play.start("home", id);
		string login = Play.run("mainOnline fbLogin", "wait 2");
		Assert.Contains("addUser.php?id=" + id + "&name=N" + id + "&email=notAvailable&gender=female&ageRange=18-24", login);
		// 2550 is 50 above the 2500 of a first launch, and the repeated login below must leave it
		// at 2550, so the connect bonus is paid once.
		Assert.Contains("updateCoins.php?idUser=" + id + "&coins=2550", login);
		Assert.Contains("coinsTxt: 2550", login);
		// The avatar is cached as a file named by the user id under the data path.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "avatars", id)));
		Play.run("mainOnline fbLogin", "wait 2");
		Assert.Equal(2550, PlayerPrefs.GetInt("coins"));
		string off = Play.run("settingsPanel disconnect");
		Assert.Contains("toast: You are disconnected", off);
		Assert.Contains("[+] fbConnectBtn", off);
		Assert.Contains("toast: You are not connected", Play.run("settingsPanel disconnect"));
		// Environment variables are process-wide, so clearing these also holds for tests run later
		// in the same process; here it makes the next login send gender notAvailable.
		Environment.SetEnvironmentVariable("FB_USER_GENDER", null);
		Environment.SetEnvironmentVariable("FB_USER_AGE", null);
		Assert.Contains("&gender=notAvailable", Play.run("mainOnline fbLogin", "wait 1"));
		Assert.Equal(id, PlayerPrefs.GetString("userId"));
	}

	[Fact]
	public void Settings_openSetVolumesLanguageQualityAndClose()
	{
		Play.start("home");
		Play.run("wait 2");
		Assert.Contains("[+] settingsPanel", Play.run("settingsBtn onClick"));
		// Setting a slider or dropdown fires onValueChanged, so each change reaches the game as a
		// user's would; the two mute actions store 0.
		Play.run("set soundtrackSlider 0.3", "settingsPanel onSfxMute", "settingsPanel onEnvMute", "set graphicsDropdown 2", "set langDropdown 3");
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("soundtrackVolume"), 3);
		Assert.Equal(0f, PlayerPrefs.GetFloat("sfxVolume"));
		Assert.Equal(0f, PlayerPrefs.GetFloat("envVolume"));
		Assert.Equal(2, QualitySettings.level);
		// Dropdown index 3 gives French, as the French toast below also shows.
		Assert.Equal("French", PlayerPrefs.GetString("lang"));
		Assert.Contains("toast: Tu n'es pas connecté", Play.run("settingsPanel disconnect"));
		Play.run("set langDropdown 2");
		string close = Play.run("settingsCloseBtn onClick", "wait 1");
		Assert.Contains("[-] settingsPanel", close);
		Assert.Contains("[+] settingsBtn", close);
	}

	[Fact]
	public void ItemSelection_amongTheOwnedOnes()
	{
		Play.start("home");
		// Two owned balls, so the arrows can only move between indexes 0 and 1; the reload makes
		// home read the new list.
		PlayerPrefs.SetString("balls", "classic,ball2");
		SceneManager.LoadScene("home");
		Play.run("wait 0.2");
		Assert.Contains("menuItem: [ball2]", Play.run("menuItem tabPressed b", "rightArrow rightArrowPressed"));
		// Choosing ball2 stores its index 1 under key b.
		Assert.Equal(1, PlayerPrefs.GetInt("b"));
		// On the last owned ball the right arrow is disabled.
		Assert.Contains("[disabled] rightArrow", Play.run("rightArrow rightArrowPressed"));
		Assert.Contains("menuItem: [classic]", Play.run("leftArrow leftArrowPressed"));
	}

	[Fact]
	public void Store_buysWithCoins_tellsTheServerTheRealUser_refusesWithoutCoins()
	{
		string id = Play.newUser();
		Play.signedIn("storeScene", id);
		// list0/1 is the second item of the first list; after the confirm its buy button
		// disappears and player2 joins the owned players.
		string buy = Play.run("list0/1 onItemPressed", "storeManager onConfirm", "wait 2");
		// 1550 = 2550 − 1000, sent with the signed-in user's own id.
		Assert.Contains("updateCoins.php?idUser=" + id + "&coins=1550", buy);
		Assert.Contains("[-] list0/1/buyBtn", buy);
		Assert.Equal("sigurdsson,player2", PlayerPrefs.GetString("players"));
		// 50 coins is too few for item list2/3, so insufCoinsWindow opens instead of a purchase.
		PlayerPrefs.SetInt("coins", 50);
		Assert.Contains("[+] insufCoinsWindow", Play.run("list2/3 onItemPressed"));
	}

	[Fact]
	public void Coins_counterAnimatesToTheTotal_plusOpensEarnCoins()
	{
		Play.start("home");
		// Right after adding 100 the counter still shows a value in 2500..2599, and after 3
		// seconds it reaches the full 2600.
		Assert.Matches("coinsTxt: 25[0-9][0-9]\n", Play.run("coinsPanel changeCoins 100"));
		Assert.Contains("coinsTxt: 2600", Play.run("wait 3"));
		Assert.Contains("[+] earnCoins", Play.run("coinsPanel onCoinsPlusClick"));
	}

	[Fact]
	public void NoAds_boughtForAnHour_timeLeftShown_tooFewCoinsOpensEarnCoins()
	{
		Play.start("home");
		// An hour costs 200 coins: 2500 − 200 = 2300.
		string bought = Play.run("noAdsManager showPanel", "noAdsManager onBuyHour", "wait 3");
		Assert.Contains("remainingTxt: 60 minutes", bought);
		Assert.Contains("coinsTxt: 2300", bought);
		// Reloading home must still show 60 minutes, so the bought time survives a scene load.
		SceneManager.LoadScene("home");
		Assert.Contains("remainingTxt: 60 minutes", Play.run("wait 0.2"));
		// With 2300 coins left, onBuyWeek opens earnCoins, so a week costs more than that.
		Assert.Contains("[+] earnCoins", Play.run("noAdsManager onBuyWeek"));
	}

	[Fact]
	public void RateAndLike_rewardsOnce_lowRatingAsksFeedback_emptyRefused()
	{
		Play.start("home");
		// The second onLikePage pays nothing more: coins rise by 5 only, from 2500 to 2505.
		Assert.Contains("[open] fb://page", Play.run("rateLike onButtonClick", "rateLike onLikePage", "rateLike onLikePage", "wait 1"));
		Assert.Equal(2505, PlayerPrefs.GetInt("coins"));
		// Rating pays another 5, giving 2510.
		Assert.Contains("[open] market://", Play.run("rateLike onRate", "wait 1"));
		Assert.Equal(2510, PlayerPrefs.GetInt("coins"));
		Play.start("home");
		// rateDropdown index 3 makes onRate open the feedback window instead of a store page.
		Assert.Contains("[+] feedbackWindow", Play.run("rateLike onButtonClick", "set rateDropdown 3", "rateLike onRate"));
		// An empty feedback field is refused with a toast.
		Assert.Contains("toast: Please write something", Play.run("rateLike onFeedbackSend"));
		string sent = Play.run("set feedbackField Too hard", "rateLike onFeedbackSend", "wait 1");
		// The message is the version, RATE: and the text, URL-escaped (%3A for the colon, %20 for
		// the space).
		Assert.Contains("feedback.php?msg=1.0-RATE%3AToo%20hard", sent);
		Assert.Contains("toast: Thank you for your feedback!", sent);
		Assert.Equal(2505, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void RequestPlayer_threeLettersOrMoreSent_shorterRefused()
	{
		Play.start("home");
		// Mo has two letters, one short of the three required.
		Assert.Contains("toast: Enter a player name of three letters or more", Play.run("requestPlayer onButtonClick", "set playerField Mo", "requestPlayer onSend"));
		string sent = Play.run("set playerField Pele", "requestPlayer onSend");
		Assert.Contains("requestPlayer.php?player=Pele", sent);
		Assert.Contains("toast: Your request has been sent", sent);
	}

	[Fact]
	public void ThankYou_fetchedCachedAndShownOffline()
	{
		string id = Play.newUser();
		Play.signedIn("thankYouScene", id);
		// The first run, online, lists the user's own name N followed by the id.
		Assert.Contains("N" + id, Play.text("list"));
		// A second process runs the host assembly on thankYouScene with the same data folder and
		// an http_proxy on port 1 of the loopback address, so its HttpClient can't reach the
		// server and the name must come from the cache.
		var offline = new ProcessStartInfo("dotnet", typeof(Host).Assembly.Location + " thankYouScene") { RedirectStandardOutput = true, RedirectStandardInput = true };
		offline.Environment["GAME_DATA"] = Application.persistentDataPath;
		offline.Environment["http_proxy"] = "http://127.0.0.1:1";
		Process p = Process.Start(offline);
		// Standard input is closed at once, so the child gets no further input from the test.
		p.StandardInput.Close();
		Assert.Contains("N" + id, p.StandardOutput.ReadToEnd());
	}

	[Fact]
	public void ChallengeMode_targetWallKicksRetryFinalScoreAndChallengeFriends()
	{
		string id = Play.newUser();
		Play.signedIn("challengeScene", id);
		// A German culture, whose decimal separator is a comma, checks that numbers sent to the
		// server still use a point.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// A touch at (640,400), above the middle, lifts the target over a height of 1.5.
		Play.run("target setTouchEnabled true", "touch 640 400", "target setTouchEnabled false");
		Assert.True(GameObject.Find("target").GetComponent<Target>().getTargetPos().y > 1.5f);
		// Two addManq and one removeManq leave one child under manq, and moveforward puts the wall
		// at z 9.5.
		Assert.Contains("[+] manqMenu", Play.run("manqMenu SetActive true; manqMenu showMenu", "manq addManq", "manq addManq", "manq removeManq", "manq moveforward"));
		Assert.Equal("manqMenu", GameObject.Find("manqMenu").GetComponent<Animator>().state);
		Transform wall = GameObject.Find("manq").transform;
		Assert.Equal(1, wall.childCount);
		Assert.Equal(9.5f, wall.localPosition.z, 3);
		Play.run("manq removeManq", "manqMenu hideMenu");
		Assert.Matches("ballTxts0: [1-9]", Play.run(center, "wait 2"));
		// The retry hides retryShot and costs 10: 2540 is 10 below the 2550 the other signed-in
		// tests count from.
		Assert.Contains("[-] retryShot", Play.run("retryShot onRetryClick", "wait 1"));
		Assert.Equal(2540, PlayerPrefs.GetInt("coins"));
		string end = Play.run(center, "wait 5", center, "wait 5", center, "wait 5");
		Assert.Contains("[+] scorePanel", end);
		Assert.Matches("txtscoref: [1-9]", end);
		string sent = Play.run("challengeBtn onChallengeFriends", "wait 2");
		// The params begin with 0,0.11,30, and the regex allows only a point in the score that
		// ends the line, despite the German culture.
		Assert.Contains("addChallenge.php?id=" + id + "&params=0,0.11,30|0,", sent);
		Assert.Matches("&score=[0-9]+(\\.[0-9]+)?" + Environment.NewLine, sent);
		Assert.Contains("toast: Challenge sent to your friends!", sent);
		// 2565 = 2540 + 25 paid over this game.
		Assert.Equal(2565, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void FriendsChallenge_loadedAndBeaten_paysUpdatesServerAndSendsRequests()
	{
		string a = Play.newUser(), b = Play.newUser();
		Play.signedIn("challengeScene", a, b);
		// User a kicks three times aimed right of the middle (x 900 against 640) and sends the
		// challenge.
		Play.run("swipe 640 100 900 360", "wait 5", "swipe 640 100 900 360", "wait 5", "swipe 640 100 900 360", "wait 5", "challengeBtn onChallengeFriends", "wait 1");
		// Signed in as b with a as a friend, the menu shows a's challenge titled with a's name.
		Assert.Contains("titleTxt: N" + a + "'s Challenge", Play.signedIn("challengeMenuScene", b, a));
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Play.run("challengesContainer/0 onChallengeClick", "wait 2");
		// Opening the challenge places the ball at height 0.11.
		Assert.Equal(0.11f, GameObject.Find("ballContainer").transform.position.y, 3);
		string beat = Play.run(center, "wait 5", center, "wait 5", center, "wait 8");
		Assert.Contains("updateChallenge.php?id=", beat);
		Assert.Contains("&userId=" + b + "&score=", beat);
		Assert.Contains("[facebook] app request to " + a, beat);
		// b's coins rise from 2550 by 5 + 5 + 20 over this game.
		Assert.Equal(2550 + 5 + 5 + 20, PlayerPrefs.GetInt("coins"));
		// a's challenge list from the server holds b's name N followed by the id, in Base64.
		Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("N" + b)), Play.server("getMyChallenges.php?id=" + a + "&lastCheck=0"));
	}

	[Fact]
	public void ChallengesList_promptsWhenNotConnectedOrNone_marksNewOnes()
	{
		// Without a signed-in user the list only asks to connect.
		Assert.Contains("nothingTxt: Connect with Facebook to see your friends' challenges", Play.start("challengeMenuScene"));
		Assert.Contains("nothingTxt: No challenges from your friends yet", Play.signedIn("challengeMenuScene", Play.newUser()));
		Assert.Contains("You have not made any challenge yet", Play.run("mainOnline noChallenge true"));
		string friend = Play.newUser(), me = Play.newUser();
		Play.server("addUser.php?id=" + friend + "&name=Fay");
		// Fay's challenge with score 3 is put on the server directly, before the menu opens.
		Play.server("addChallenge.php?id=" + friend + "&params=0,0.11,30|0,1.22,50|0,0,39|0&score=3");
		string first = Play.signedIn("challengeMenuScene", me, friend);
		Assert.Contains("titleTxt: Fay's Challenge", first);
		// newGo shows on the first view and is gone after the menu reloads, so a challenge counts
		// as new only once.
		Assert.True(Play.shown("newGo"));
		SceneManager.LoadScene("challengeMenuScene");
		Play.run("wait 1");
		Assert.False(Play.shown("newGo"));
	}

	[Fact]
	public void Timeout_timerAddedTimeLastShotEndPanelBestScoreKeptAndSent()
	{
		Play.start("timeoutScene");
		Assert.Matches("timer: (39|40)", Play.run(center, "wait 1.5"));
		// lastShotPanel opens after 40 s more, and the score panel 6 s after that.
		Assert.Contains("[+] lastShotPanel", Play.run("wait 40"));
		string end = Play.run("wait 6");
		Assert.Contains("[+] scorePanel", end);
		Assert.Contains("highscore: WOHOO! / NEW HIGHSCORE", end);
		// idUser is empty because this start gives no user id.
		Assert.Contains("updateTimeoutScore.php?idUser=&score=", end);
		Assert.True(PlayerPrefs.GetFloat("timeoutScore") > 9);
		Assert.Equal(5 + 20, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void Leaderboards_friendsBestFirst_ownBestSynced_toggleShowsGlobal()
	{
		string a = Play.newUser(), b = Play.newUser();
		// Ann has 30 on the server and b has 12.5, while b's local best is set to 20.5 below.
		Play.server("addUser.php?id=" + a + "&name=Ann");
		Play.server("updateTimeoutScore.php?idUser=" + a + "&score=30");
		Play.server("updateTimeoutScore.php?idUser=" + b + "&score=12.5");
		Play.start("home", b, a);
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		PlayerPrefs.SetFloat("timeoutScore", 20.5f);
		Play.run("mainOnline fbLogin", "wait 1");
		SceneManager.LoadScene("timeoutMenuScene");
		string board = Play.run("wait 1");
		// The German culture shows the best as 20,5 on screen, while the sync sends 20.5.
		Assert.Contains("bestScoreTxt: 20,5", board);
		// Ann's 30 ranks first and b second.
		Assert.Contains("ScoresContainer/0/nameTxt: Ann", board);
		Assert.Contains("ScoresContainer/1/nameTxt: N" + b, board);
		// The local 20.5 beats the stored 12.5, so it is sent up.
		Assert.Contains("updateTimeoutScore.php?idUser=" + b + "&score=20.5", board);
		Assert.Contains("leaderboardToggle: [leaderboardToggleGlobal]", Play.run("mainOnline toggleScores"));
	}

	[Fact]
	public void Crossbar_fiveKicksHitsShownBestScoreKeptAndSent()
	{
		Play.start("crossbarScene");
		// A swipe to y 393, above the 360 of center, counts as a hit, while the center kicks here
		// do not.
		Assert.Contains("hitsTxt: 1/5", Play.run("swipe 640 100 640 393", "wait 3.5"));
		string end = Play.run(center, "wait 3.5", "swipe 640 100 640 393", "wait 3.5", center, "wait 3.5", center, "wait 3.5");
		// Two hits in five kicks give a score of 2, also kept as the menu's best.
		Assert.Contains("txtscoref: 2", end);
		Assert.Contains("updateCrossbarScore.php?idUser=&score=2", end);
		SceneManager.LoadScene("crossbarMenuScene");
		Assert.Contains("bestScoreTxt: 2", Play.run("wait 0.5"));
	}

	[Fact]
	public void DailyChallenge_rankRewardOnce_playsTheDaysSetup_tryAgainThreeTimes()
	{
		string id = Play.newUser();
		// A score dated yesterday gives the user rank 1 in the menu and a reward of 2000 coins,
		// paid once.
		Play.server("DC.php?op=add&userId=" + id + "&score=8&date=" + yesterday);
		string menu = Play.signedIn("DCMenuScene", id);
		Assert.Contains("rankDCtxt: 1", menu);
		Assert.Contains("[+] getRewardDCBtn", menu);
		Play.run("getRewardDCBtn onGetRewardDC", "wait 2");
		Assert.Equal(2550 + 2000, PlayerPrefs.GetInt("coins"));
		SceneManager.LoadScene("DCMenuScene");
		// After the reload the reward button is no longer shown.
		Assert.DoesNotContain("getRewardDCBtn", Play.run("wait 0.5"));
		Assert.Contains("[scene] DCScene", Play.run("newDCgame onNewDCgame"));
		string end = Play.run(center, "wait 5", center, "wait 5", center, "wait 5");
		Assert.Contains("DC.php?op=add&userId=" + id + "&score=", end);
		Assert.Contains("&date=" + DateTime.UtcNow.ToString("yyyy-MM-dd"), end);
		// Three tries use all of them (0/3), and a fourth press finds the button disabled.
		Assert.Contains("tryAgainLeftTxt: 0/3", Play.run("tryAgainBtn onTryAgain", "tryAgainBtn onTryAgain", "tryAgainBtn onTryAgain"));
		Assert.Contains("[disabled] tryAgainBtn", Play.run("tryAgainBtn onTryAgain"));
	}

	[Fact]
	public void Multiplayer_findMatchKickRelayOpponentsKickReplayedForfeitOnTimeout()
	{
		string me = Play.newUser(), opp = Play.newUser();
		Play.server("addUser.php?id=" + opp + "&name=Opp");
		Assert.Contains("myLevelTxt: 1", Play.signedIn("multiplayerMenuScene", me));
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// Cancelling right after connect must stop the search, so no checkPlayer2 request follows.
		Play.run("multiManager connect", "multiManager onCancel", "wait 2");
		Assert.DoesNotContain("checkPlayer2", Play.run("wait 2"));
		Assert.Contains("matchLoading: Finding an opponent...", Play.run("multiManager connect"));
		// The opponent joins through the server; the second '*'-separated field of the reply is
		// the match id.
		string match = Play.server("Multiplayer.php?op=find&idUser=" + opp + "&selectedPlayer=sigurdsson").Split('*')[1];
		string start = Play.run("wait 1.5");
		Assert.Contains("oppNameTxt: Opp", start);
		Assert.Equal(0.11f, GameObject.Find("ballContainer").transform.position.y, 3);
		Assert.Contains("[sound] sfx kick", Play.run(center, "wait 5"));
		// My kick is stored on the server as text in parentheses for player 2 to fetch.
		Assert.StartsWith("(", Play.server("Multiplayer.php?op=checkOppShot&idMatch=" + match + "&playerNb=2&turn=1"));
		// The opponent's shot goes in as raw shot data, and its replay puts a score on
		// oppBallTxts0.
		Play.server("Multiplayer.php?op=addShotData&idMatch=" + match + "&playerNb=2&shotData=(0,1.22,50)*0.5*(0,0,0)&score=10&shotNb=1");
		Assert.Matches("oppBallTxts0: [0-9]", Play.run("wait 6"));
		// After my next kick the opponent sends nothing for 31 s, so the game names me, player 1,
		// the winner and shows the score panel.
		string forfeit = Play.run(center, "wait 5", "wait 31");
		Assert.Contains("toast: Your opponent left the game", forfeit);
		Assert.Contains("op=setWinner&idMatch=" + match + "&playerNb=1&id=" + me, forfeit);
		Assert.Contains("[+] scorePanel", forfeit);
		// Application.version is a static field shared by every test, so it is set back to 1.0 at
		// once; 0.9 makes the menu ask for an update.
		Application.version = "0.9";
		string update = Play.signedIn("multiplayerMenuScene", me);
		Application.version = "1.0";
		Assert.Contains("nothingTxt: Please update the game to play multiplayer", update);
	}

	[Fact]
	public void Practice_statisticsKeptAndShownOnItsMenu()
	{
		Play.start("freeScene");
		// One center kick hits the target; the swipe to y 700, near the top of the 720-high
		// screen, misses.
		Play.run(center, "wait 4", "swipe 640 100 640 700", "wait 4");
		SceneManager.LoadScene("practiceMenuScene");
		string menu = Play.run("wait 0.2");
		Assert.Contains("totalShotsTxt: 2", menu);
		Assert.Contains("targetShotsTxt: 1", menu);
		Assert.Contains("missedShotsTxt: 1", menu);
		// The average of the two kicks lies between 4.0 and 5.9.
		Assert.Matches("averageScoreTxt: [45]\\.[0-9]", menu);
		// A fresh FB_USER_ID for this login, which must call addUser.php without any [error] line.
		Environment.SetEnvironmentVariable("FB_USER_ID", Play.newUser());
		string login = Play.run("mainOnline fbLogin", "wait 1");
		Assert.DoesNotContain("[error]", login);
		Assert.Contains("addUser.php", login);
	}

	[Fact]
	public void Screenshot_sharedToFacebook_rewardOnce()
	{
		Play.start("challengeScene", Play.newUser());
		// Sharing posts Screenshot.jpg, and the second share pays nothing more, so the total stays
		// at 5.
		string shared = Play.run("screenshot onShareClick 1", "wait 1");
		Assert.Contains("[facebook] photo posted: Screenshot.jpg", shared);
		Assert.Contains("toast: Shared on Facebook!", shared);
		Play.run("screenshot onShareClick 1", "wait 1");
		Assert.Equal(5, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void Pause_stopsGameTime_resumes_mainAndModeMenus()
	{
		Play.start("timeoutScene");
		// Pausing sets timeScale to 0, so the timer text must not change through 5 s of waiting.
		Play.run(center, "pausePanel show", "wait 1");
		Assert.Equal(0f, Time.timeScale);
		string timer = Play.text("timer");
		Play.run("wait 5");
		Assert.Equal(timer, Play.text("timer"));
		Play.run("pausePanel onResumeClick");
		Assert.Equal(1f, Time.timeScale);
		// onModeMenuClick loads the scene named in its argument.
		Assert.Contains("[scene] timeoutMenuScene", Play.run("pausePanel onModeMenuClick timeoutMenuScene"));
		Play.start("crossbarScene");
		Assert.Contains("[scene] home", Play.run("pausePanel show", "wait 1", "pausePanel onMainMenuClick"));
	}

	[Fact]
	public void Navigation_menuTransitionsBackButtonsLoadingPanelEscapeToHome()
	{
		Play.start("home");
		// The menu transition loads crossbarMenuScene after more than 0.5 s but within 1.5 s.
		Assert.DoesNotContain("[scene]", Play.run("menuManager onElementClick crossbarMenuScene", "wait 0.5"));
		Assert.Contains("[scene] crossbarMenuScene", Play.run("wait 1"));
		// newGameBtn shows the loading panel first, and the crossbar scene follows within 1.5 s.
		Assert.Contains("[+] loading", Play.run("newGameBtn onNewCrossbarClick"));
		Assert.Contains("[scene] crossbarScene", Play.run("wait 1.5"));
		SceneManager.LoadScene("timeoutMenuScene");
		Play.run("wait 0.2");
		Assert.Contains("[scene] home", Play.run("key escape"));
		SceneManager.LoadScene("thankYouScene");
		Play.run("wait 0.2");
		Assert.Contains("[scene] home", Play.run("backBtn onBackBtn"));
	}

	[Fact]
	public void Sound_volumesAppliedAtSceneStart_wallFigurePlaysWhenHit()
	{
		Play.start("home");
		// Volumes set in home's settings are stored and applied when challengeScene starts.
		Play.run("wait 2", "settingsBtn onClick", "set sfxSlider 0.4", "set soundtrackSlider 0.6", "set envSlider 0.2");
		SceneManager.LoadScene("challengeScene");
		Play.run("wait 0.2");
		Assert.Equal(0.6f, GameObject.Find("soundtrack").GetComponent<AudioSource>().volume, 3);
		Assert.Equal(0.2f, GameObject.Find("ambientSound").GetComponent<AudioSource>().volume, 3);
		// Two addManq put figures in the way; the kick to y 330 hits one, which plays its sound at
		// the sfx volume 0.4 and stops the ball short of z 41.
		string hit = Play.run("manq addManq", "manq addManq", "swipe 640 100 640 330", "wait 2");
		Assert.Contains("[sound] sfx kick volume 0.4", hit);
		Assert.Contains("[sound] manq(Clone) volume 0.4", hit);
		Assert.True(GameObject.Find("ball").transform.position.z < 41);
	}
}
