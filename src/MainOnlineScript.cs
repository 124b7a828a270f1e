/*
 * Drives the menu and profile UI for several game modes. It seeds first-run PlayerPrefs and
 * initializes the Facebook SDK. Then, depending on sceneNum and on whether the player is logged
 * in, it shows a connect prompt or fills the challenge lists, the friend and global leaderboards,
 * the daily challenge panel or the multiplayer panel. Facebook login fetches the profile, stores
 * userId and userName in PlayerPrefs, sends the profile to the game server and then sends the coin
 * count. Server replies arrive through coroutines as '_'-separated records whose fields are split
 * on '*' and handed to item prefabs, while PlayerPrefs carries login, coins, lastCheck and
 * daily-challenge dates between scenes and launches.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.IO;

public class MainOnlineScript : MonoBehaviour {
	/// <summary>
	/// List item prefabs; if any of scoreItem, scoreItemDC or challengeItem is assigned, Start
	/// marks this instance as a menu scene rather than a profile header.
	/// </summary>
	public GameObject	scoreItem, scoreItemDC;
	public Transform	ScoresContainer;
	public RectTransform	ScoresContainerScroll;
	public Transform	globalScoresContainer;
	public RectTransform	globalScoresContainerScroll;
	public Text		bestScoreTxt;
	public Image		leaderboardToggle;
	public Sprite		leaderboardToggleFriends;
	public Sprite		leaderboardToggleGlobal;
	public GameObject	challengeItem;
	public Transform	challengesContainer;
	public Transform	myChallengesContainer;
	public CoinsPanel	coinsPanel;
	public Sprite		defaultAvatar;
	
	public GameObject	fbConnectBtn;
	public GameObject	fbConnectRewardImg;
	public Image		myAvatar;
	public Text		myName;
	public Text		myCoins;
	public Text		nothingTxt;
	public GameObject	menuConnectBtn;

	/// <summary>
	/// Besides the values listed here, Start handles 3 (daily challenge), 4 (multiplayer) and 5
	/// (practice), and Update and CheckFbInit treat negative values, such as -1, as the home
	/// screen.
	/// </summary>
	public int	sceneNum;	//0: challenges ,1: timeout ,2: crossbar

	/// <summary>
	/// Facebook id and first name of the logged-in player, loaded from PlayerPrefs or set by
	/// profileCallback; id is also the avatar cache file name.
	/// </summary>
	string	id = string.Empty;
	string	name = string.Empty;
	/// <summary>
	/// Coins granted by profileCallback on the first successful login only, guarded by the
	/// gotLoginReward key.
	/// </summary>
	int fbConnectReward = 50;
	bool menuScene;

	/// <summary>
	/// Indexed by sceneNum, so it only covers scenes 0 to 2 in the order challenges, timeout,
	/// crossbar.
	/// </summary>
	Action[] showScoreMethods;
	/// <summary>
	/// tapInterval is true for one second after a first Escape press on the home screen; noChal and
	/// noMyChal record that the server returned no challenge records, for noChallenge to read.
	/// </summary>
	bool tapInterval, noChal, noMyChal;
	/// <summary>
	/// True while the global leaderboard is the one slid into view; toggleScores flips it.
	/// </summary>
	bool isGlobal;
	public Text rankDCtxt;
	public GameObject getRewardDCBtn;
	/// <summary>
	/// Coins for yesterday's daily-challenge rank, set by getDCResultFromServer and paid by
	/// onGetRewardDC.
	/// </summary>
	int rewardDC;
	public Button newDCgame;
	public Text todayDCScoreTxt;
	public Text serverTime;
	public GameObject DCUIcontainer,MultiUIcontainer;
	public Text myLevelTxt;
	public GameObject updateBtn;

	/// <summary>
	/// Date keys and the raw parameter string from the daily-challenge server replies, copied into
	/// PlayerPrefs when a reward is claimed or a new game starts.
	/// </summary>
	string DCtoday;
	string DCyesterday;
	string DCparams;

	public Text totalShotsTxt,targetShotsTxt,averageScoreTxt,missedShotsTxt;

	// Use this for initialization
	void Start () {
		// The first-run defaults are written only while the welcome key is missing, and setting it
		// last makes this block run once per install.
		if(!PlayerPrefs.HasKey("welcome")) {
			PlayerPrefs.SetInt("coins", 2500);
			PlayerPrefs.SetString("players", "sigurdsson");
			PlayerPrefs.SetString("fields", "vlines");
			PlayerPrefs.SetString("balls", "classic");
			PlayerPrefs.SetString("decors", "wales");
			PlayerPrefs.SetInt("p",0);
			PlayerPrefs.SetInt("f",0);
			PlayerPrefs.SetInt("b",0);
			PlayerPrefs.SetInt("d",0);
			PlayerPrefs.SetInt("welcome",1);
		}
		// Any stored balance above 100000 is reset to 1500 with a toast, before any UI reads the
		// coin count.
		if(PlayerPrefs.GetInt("coins")>100000){
			PlayerPrefs.SetInt("coins",1500);
			Toast.show("Cheating kills the fun");
		}
		showScoreMethods = new Action[]{showChallenges,showTimeoutScores,showCrossbarScores};
		if(sceneNum==1) {
			bestScoreTxt.text = PlayerPrefs.GetFloat("timeoutScore") + string.Empty; 
		}
		else if(sceneNum==2) {
			bestScoreTxt.text = PlayerPrefs.GetInt("crossbarScore") + string.Empty; 
		}
		else if(sceneNum==3){
			onDCopen();
		}
		else if(sceneNum==4){
			onMultiOpen();
		}
		else if(sceneNum==5){
			onPracticeMenuOpen();
		}
		// The global leaderboard panel starts 500 units to the right, out of view, for the scenes
		// that have one; toggleScores relies on this starting offset.
		if(sceneNum==1||sceneNum==2||sceneNum==4){
			globalScoresContainerScroll.anchoredPosition = new Vector2(globalScoresContainerScroll.anchoredPosition.x+500,globalScoresContainerScroll.anchoredPosition.y);
		}

		if(scoreItem != null || challengeItem != null || scoreItemDC != null){ 
			menuScene = true;
		}

		// lastCheck starts at "0" so the first challenge request sends a defined value;
		// getChallengesFromServer later replaces it with the server's value.
		if(!PlayerPrefs.HasKey("lastCheck"))	PlayerPrefs.SetString("lastCheck","0");
		// The practice menu (5) works offline and never touches the SDK; otherwise CheckFbInit
		// runs either from the Init callback or at once if the SDK is already initialized.
		if(sceneNum != 5){
			if(!FB.IsInitialized) FB.Init(OnInitComplete);
			else StartCoroutine(CheckFbInit());
		}
	}
	
	// Update is called once per frame
	void Update () {
		// In a mode scene, Escape returns home. On the home screen (negative sceneNum), a second
		// press within one second of the first saves prefs and quits.
		if (Input.GetKeyDown(KeyCode.Escape)) { 
			if(sceneNum>=0) loadHome();
			else if(tapInterval) { 
				PlayerPrefs.Save();
				Application.Quit();
			}
			else	StartCoroutine(tapIntervalCounter());

		}
	}

	void onPracticeMenuOpen(){
		totalShotsTxt.text 		= PlayerPrefs.GetInt("ptotalShots").ToString();
		targetShotsTxt.text 	= PlayerPrefs.GetInt("ptargetShots").ToString();
		averageScoreTxt.text 	= PlayerPrefs.GetFloat("paverageScore").ToString("0.0");
		missedShotsTxt.text		= PlayerPrefs.GetInt("pmissedShots").ToString();
	}

	/// <summary>
	/// Holds tapInterval true for one second, the window in which a second Escape quits.
	/// </summary>
	IEnumerator tapIntervalCounter() {
		tapInterval = true;
		yield return new WaitForSeconds(1);
		tapInterval = false;
	}
	
	void OnInitComplete () {
		StartCoroutine(CheckFbInit());
	}
	
	/// <summary>
	/// Waits one yield so it never runs inside the SDK callback itself. It then logs a
	/// scene-specific app event, and on the home scene it activates the app only when the launch
	/// pref is positive, clearing it afterward.
	/// </summary>
	IEnumerator CheckFbInit() {
		yield return new WaitForSeconds(0);
		if(sceneNum == -1){
			if(PlayerPrefs.GetInt("launch")>0){
				FB.ActivateApp();
				FB.LogAppEvent("launch");
				PlayerPrefs.SetInt("launch",0);
			}
		}
		else if(sceneNum == 0){
			FB.LogAppEvent("challengeLaunch");
		}
		else if(sceneNum == 1){
			FB.LogAppEvent("timeoutLaunch");
		}
		else if(sceneNum == 2){
			FB.LogAppEvent("crossbarLaunch");
		}

		if(!PlayerPrefs.HasKey("firstLaunch")){
			FB.LogAppEvent("firstLaunch");
			PlayerPrefs.SetInt("firstLaunch",1);
		}

		// A live session without a stored userId is logged out, so that the branch below only
		// treats the player as connected when both agree.
		if(FB.IsLoggedIn && !PlayerPrefs.HasKey("userId"))
			FB.LogOut();


		if(	FB.IsLoggedIn && 
			PlayerPrefs.HasKey("userId")) {
			name = PlayerPrefs.GetString("userName");
			id = PlayerPrefs.GetString("userId");
			myName.text = name;
			myCoins.text = PlayerPrefs.GetInt("coins").ToString();
			// Profile headers (non-menu scenes) get the name and avatar; menu scenes load their
			// list instead.
			if(!menuScene)	setUserUI();
			else{
				if(challengeItem != null)	showChallenges();
				else if(scoreItem != null && sceneNum != 4){
					showScoreMethods[sceneNum]();
				}
			}
		}
		else {
			myName.text =  LanguageManager.lang.not_connected;
			myCoins.text = PlayerPrefs.GetInt("coins").ToString();
			// When logged out, profile headers show the connect button and menu scenes show a
			// connect prompt; the reward badge stays visible until the login reward has been
			// claimed.
			if(!menuScene)	fbConnectBtn.SetActive(true);
			else{
				if(challengeItem != null){
					nothingTxt.text = LanguageManager.lang.connect_to_see_challenges;
					menuConnectBtn.SetActive(true);
				}
				else if(scoreItem != null && sceneNum < 3){
					nothingTxt.text = LanguageManager.lang.connect_to_see_leaderboard;
					menuConnectBtn.SetActive(true);
				}
			}
			if(!PlayerPrefs.HasKey("gotLoginReward")){
				fbConnectRewardImg.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Any existing session is dropped first, so each press asks again for public profile, email
	/// and friends. A successful login continues in profileCallback.
	/// </summary>
	public void fbLogin() {
		if(FB.IsLoggedIn) FB.LogOut();
		List<string> permissions = new List<string>();
		permissions.Add("public_profile");
		permissions.Add("email");
		permissions.Add("user_friends");
		FB.LogInWithReadPermissions(permissions, result => {
			if (string.IsNullOrEmpty(result.Error)) {
				FB.API("me?fields=id,first_name,email,gender,age_range", HttpMethod.GET, profileCallback);
				if(fbConnectBtn != null)	fbConnectBtn.SetActive(false);
			} else {
				Toast.show(LanguageManager.lang.error_internet);
			}
		});
	}
	
	void profileCallback(IGraphResult result) {
		if (result.Error == null) {
			FB.LogAppEvent("login");
			var profile = result.ResultDictionary;
			id = profile["id"].ToString();
			name = profile["first_name"].ToString();
			string email = profile.ContainsKey("email")?profile["email"].ToString():"notAvailable";
			string gender = profile.ContainsKey("gender")?profile["gender"].ToString():"notAvailable";
			// Optional profile fields fall back to "notAvailable" or an empty age map. The range
			// string is min plus "-max", or "+" when max is missing: for example, min 18 and max
			// 20 give "18-20", min 21 alone gives "21+", and neither gives "+".
			var ageRange = profile.ContainsKey("age_range")?(Dictionary<string,object>)profile["age_range"]:new Dictionary<string,object>();
			string ageRangeMin = ageRange.ContainsKey("min")?ageRange["min"].ToString():string.Empty;
			string ageRangeMax = ageRange.ContainsKey("max")?"-"+ageRange["max"].ToString():"+";
			string ageRangeStr = ageRangeMin + ageRangeMax;
			// userId and userName are stored before setUserUI, because the list loaders and
			// CheckFbInit read the id from PlayerPrefs.
			PlayerPrefs.SetString("userId",id);
			PlayerPrefs.SetString("userName",name);
			setUserUI();
			string addUserStr = "http://freekick.example/FreeKickKings/funcs/addUser.php?id=" + id + "&name=" + WWW.EscapeURL(name) + 
				"&email="+ WWW.EscapeURL(email) + "&gender="+ gender +"&ageRange="+ WWW.EscapeURL(ageRangeStr);
			// The coin update is sent only after this request finishes (WaitForLogin), so the
			// server receives the profile before the balance.
			WWW userData = new WWW(addUserStr);
			StartCoroutine(WaitForLogin(userData));
			if(!PlayerPrefs.HasKey("gotLoginReward")){
				coinsPanel.changeCoins(fbConnectReward);
			}
			// Set whether or not the reward was paid, so the reward is granted at most once per
			// install.
			PlayerPrefs.SetInt("gotLoginReward",1);
		}
		else {
			Toast.show(LanguageManager.lang.error_internet);
			if(fbConnectBtn != null)	fbConnectBtn.SetActive(true);
		}
	}

	void setUserUI() {
		myName.text = name;
		if(myAvatar != null) {
			// The avatar is cached as a file named by the player id beside the data folder; when
			// that file is missing, it is downloaded from the Graph API and written there.
			FileInfo theSourceFile = new FileInfo (Application.dataPath + "/../avatars/" + id);
			if (theSourceFile != null && theSourceFile.Exists) 
			{
				byte[] fileData = File.ReadAllBytes(Application.dataPath + "/../avatars/" + id);
				// The 128x128 size is only a starting value: LoadImage resizes the texture to the
				// decoded image.
				Texture2D tex = new Texture2D(128, 128,TextureFormat.RGB24, false);
				tex.LoadImage(fileData); 
				myAvatar.sprite= Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
			}
			else{
				getProfilePic();
			}
		}
		else if(sceneNum == 3 || sceneNum == 4){ 
			SceneManager.LoadScene(sceneNum == 3 ? "DCMenuScene" : "multiplayerMenuScene");
		}
		else if(sceneNum < 3){
			showScoreMethods[sceneNum]();
			nothingTxt.text = string.Empty;
			menuConnectBtn.SetActive(false);
		}
	}

	void getProfilePic() {
		// redirect=false makes the Graph API return JSON with data.url instead of the image bytes,
		// and that URL is then downloaded. Failures are ignored, so the current sprite stays.
		FB.API("me/picture?redirect=false&height=32&width=32", HttpMethod.GET, 
			(IGraphResult result) => {
				if (result.Error == null) {
					IDictionary pictureObj = result.ResultDictionary["data"] as IDictionary;
					string imgUrl = pictureObj["url"].ToString();
					WWW www = new WWW(imgUrl);
					StartCoroutine(getProfilePicFromServer(www));
				}
			});
	}

	/// <summary>
	/// Returns the header to its logged-out look with the default avatar; it does not end the SDK
	/// session itself.
	/// </summary>
	public void resetPlayerUI() {
		myName.text = LanguageManager.lang.not_connected; 
		myCoins.text = PlayerPrefs.GetInt("coins").ToString();
		myAvatar.sprite = defaultAvatar;
		fbConnectBtn.SetActive(true);
	}
	
	/// <summary>
	/// It stops without changing anything on a download error. Otherwise it shows the 32x32 picture
	/// and saves it as JPG to the path setUserUI reads. File.WriteAllBytes does not create the
	/// avatars directory, so that directory must already exist.
	/// </summary>
	IEnumerator getProfilePicFromServer(WWW www) {
		yield return www;
		if(www.error != null) yield break;
		Texture2D tex = new Texture2D(32, 32, TextureFormat.RGB24, false);
		www.LoadImageIntoTexture(tex);
		myAvatar.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
		byte[] bytes = tex.EncodeToJPG();
		File.WriteAllBytes(Application.dataPath + "/../avatars/" + id, bytes);
	}
		
	IEnumerator WaitForLogin(WWW www) {
		yield return www;
		StartCoroutine(updateServerCoins());
	}
	
	/// <summary>
	/// Reads the coin count when it runs, which is after the addUser request in profileCallback has
	/// completed.
	/// </summary>
	IEnumerator updateServerCoins() {
		string url = "http://freekick.example/FreeKickKings/funcs/updateCoins.php?idUser=" + id + "&coins=" + PlayerPrefs.GetInt("coins");
		WWW www = new WWW(url);
		yield return www;
	}
		
	/// <summary>
	/// The player's own challenges are requested at once, while incoming challenges need the friend
	/// id list first, which arrives in the Graph callback.
	/// </summary>
	public void showChallenges() {
		StartCoroutine(getMyChallengesFromServer());
		FB.API("me/friends", HttpMethod.GET, delegate(IGraphResult result) {
			if (result.Error == null) {
				IDictionary<string, object> profile = result.ResultDictionary;
				List<object> data = (List<object>)profile["data"];
				string[] ids = new string[data.Count];
				int i = 0;
				foreach (object obj in data) {
					Dictionary<string, object> friend = (Dictionary<string, object>)obj;
					ids[i] = friend ["id"].ToString();
					i++;
				}
				StartCoroutine(getChallengesFromServer(ids.ToCommaSeparateList()));
			}
		});
	}
	
	IEnumerator getChallengesFromServer(string ids) {
		// The reply is "newCount_lastCheck_record_record..." and each record is '*'-separated
		// fields for ChallengeItemScript.
		string url = "http://freekick.example/FreeKickKings/funcs/getChallenges.php?ids=" + ids + "&lastCheck=" + PlayerPrefs.GetString("lastCheck");
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			string[] response = www.text.Split ('_');
			// With records starting at index 2, the first response[0] records get setNew. For
			// example, "3_T_a_b_c_d" gives seen = 5, so a, b and c are marked new and d is not.
			int seen = int.Parse(response[0]) + 2; // old challenges
			// Only this request advances lastCheck, and the next request sends the stored value
			// back.
			PlayerPrefs.SetString("lastCheck",response[1]); 
			if(response.Length > 2) {
				for(int i = 2; i < response.Length; i++) {
					string[] data = response[i].Split ('*');
					GameObject chal = Instantiate(challengeItem);
					chal.transform.SetParent(challengesContainer);
					chal.GetComponent<ChallengeItemScript>().initializeItem(data);
					if(i < seen)	chal.GetComponent<ChallengeItemScript>().setNew();
				}
			}
			else{
				noChal = true;
				nothingTxt.text =  LanguageManager.lang.no_challenges;
			}
		}
		else{
			nothingTxt.text = LanguageManager.lang.connection_required_challenges;
		}
	}

	/// <summary>
	/// Called with the tab being shown; it reports "no challenges" only after the matching fetch
	/// has found none, and clears the text otherwise.
	/// </summary>
	public void noChallenge(bool mine){
		if(mine)	nothingTxt.text = noMyChal? LanguageManager.lang.no_my_challenges:string.Empty;
		else nothingTxt.text = noChal? LanguageManager.lang.no_challenges:string.Empty;
	}
	
	IEnumerator getMyChallengesFromServer() {
		// It uses the same reply layout as getChallengesFromServer, but it reads lastCheck without
		// updating it. It also builds its URL before the incoming-challenge request can store a
		// new value.
		string url = "http://freekick.example/FreeKickKings/funcs/getMyChallenges.php?id=" + PlayerPrefs.GetString("userId") + "&lastCheck=" + PlayerPrefs.GetString("lastCheck");
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			string[] response = www.text.Split ('_');
			int seen = int.Parse(response[0]) + 2; // old challenges
			if(response.Length > 2) {
				for(int i = 2; i < response.Length; i++) {
					string[] data = response[i].Split ('*');
					GameObject chal = Instantiate(challengeItem);
					chal.transform.SetParent(myChallengesContainer);
					chal.GetComponent<ChallengeItemScript>().initializeItem(data);
					if(i < seen)	chal.GetComponent<ChallengeItemScript>().setNew();
				}
			}
			else{
				noMyChal = true;
			}
		}
	}

	/// <summary>
	/// The player's own id is put ahead of the friend ids, so the friend leaderboard includes the
	/// player; the global list is requested only once the friend list has loaded.
	/// </summary>
	public void showTimeoutScores() {
		FB.API("me/friends", HttpMethod.GET, delegate(IGraphResult result) {
			if (result.Error == null) {
				IDictionary<string, object> profile = result.ResultDictionary;
				List<object> data = (List<object>)profile["data"];
				string[] ids = new string[data.Count];
				int i = 0;
				foreach (object obj in data) {
					Dictionary<string, object> friend = (Dictionary<string, object>)obj;
					ids[i] = friend ["id"].ToString();
					i++;
				}
				StartCoroutine(getTimeoutScoresFromServer(PlayerPrefs.GetString("userId") + "," + ids.ToCommaSeparateList()));
				StartCoroutine(getTimeoutGlobalScoresFromServer());
			}
		});
	}
	
	IEnumerator getTimeoutScoresFromServer(string ids) {
		string url = "http://freekick.example/FreeKickKings/funcs/getTimeoutScores.php?ids=" + ids;
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			// response[0] is skipped, and each later record's index is passed as its rank,
			// starting at 1. A reply with a single segment adds no rows.
			string[] response = www.text.Split ('_');
			if(response.Length > 0) {
				for(int i = 1; i < response.Length; i++) {
					string[] data = response[i].Split ('*');
					GameObject score = Instantiate(scoreItem);
					score.transform.SetParent(ScoresContainer);
					score.GetComponent<ScoreItemScript>().initializeTimeoutItem(i,data);
				}
			}
		}
		else{
			nothingTxt.text = LanguageManager.lang.connection_required_leaderboard;
		}
	}
		
	IEnumerator getTimeoutGlobalScoresFromServer() {
		string url = "http://freekick.example/FreeKickKings/funcs/getTimeoutGlobalScores.php";
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			string[] response = www.text.Split ('_');
			if(response.Length > 0) {
				for(int i = 1; i < response.Length; i++) {
					string[] data = response[i].Split ('*');
					GameObject score = Instantiate(scoreItem);
					score.transform.SetParent(globalScoresContainer);
					score.GetComponent<ScoreItemScript>().initializeTimeoutItem(i,data);
				}
			}
		}
	}
	

	/// <summary>
	/// Same flow as showTimeoutScores, but it uses the crossbar endpoints and item layout.
	/// </summary>
	public void showCrossbarScores() {
		FB.API("me/friends", HttpMethod.GET, delegate(IGraphResult result) {
			if (result.Error == null) {
				IDictionary<string, object> profile = result.ResultDictionary;
				List<object> data = (List<object>)profile["data"];
				string[] ids = new string[data.Count];
				int i = 0;
				foreach (object obj in data) {
					Dictionary<string, object> friend = (Dictionary<string, object>)obj;
					ids[i] = friend ["id"].ToString();
					i++;
				}
				StartCoroutine(getCrossbarScoresFromServer(PlayerPrefs.GetString("userId") + "," + ids.ToCommaSeparateList()));
				StartCoroutine(getCrossbarGlobalScoresFromServer());
			}
		});
	}
	
	IEnumerator getCrossbarScoresFromServer(string ids) {
		string url = "http://freekick.example/FreeKickKings/funcs/getCrossbarScores.php?ids=" + ids;
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			string[] response = www.text.Split ('_');
			if(response.Length > 0) {
				for(int i = 1; i < response.Length; i++) {
					string[] data = response[i].Split ('*');
					GameObject score = Instantiate(scoreItem);
					score.transform.SetParent(ScoresContainer);
					score.GetComponent<ScoreItemScript>().initializeCrossbarItem(i,data);
				}
			}
		}
		else{
			nothingTxt.text = LanguageManager.lang.connection_required_leaderboard;
		}
	}
		
	IEnumerator getCrossbarGlobalScoresFromServer() {
		string url = "http://freekick.example/FreeKickKings/funcs/getCrossbarGlobalScores.php";
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			string[] response = www.text.Split ('_');
			if(response.Length > 0) {
				for(int i = 1; i < response.Length; i++) {
					string[] data = response[i].Split ('*');
					GameObject score = Instantiate(scoreItem);
					score.transform.SetParent(globalScoresContainer);
					score.GetComponent<ScoreItemScript>().initializeCrossbarItem(i,data);
				}
			}
		}
	}
	
	/// <summary>
	/// The daily challenge needs both a stored userId and a live session. Result and parameters are
	/// requested in parallel, and the panel is hidden when either condition is missing.
	/// </summary>
	public void onDCopen(){
		if(!String.IsNullOrEmpty(PlayerPrefs.GetString("userId")) && FB.IsLoggedIn){
			StartCoroutine(getDCResultFromServer());
			StartCoroutine(getDCDataFromServer());
		}
		else{
			nothingTxt.text = LanguageManager.lang.facebook_required_DC;
			menuConnectBtn.SetActive(true);
			DCUIcontainer.SetActive(false);
		}
	}

	IEnumerator getDCResultFromServer(){
		string url = "http://freekick.example/FreeKickKings/funcs/DC.php?op=result&userId="+PlayerPrefs.GetString("userId");
		WWW www = new WWW(url);
		yield return www;
		if(String.IsNullOrEmpty(www.error)){
			// The reply is "serverTime_today_yesterday_rank_row_row...", where today and yesterday
			// are compared with dates saved in PlayerPrefs and the rows are '*'-separated.
			string[] response = www.text.Split('_');
			serverTime.text = "Server Time: " + response[0];
			DCtoday = response[1];
			DCyesterday = response[2];
			int rank = Int32.Parse(response[3]);
			rankDCtxt.text = rank.ToString();
			bool gotReward = false;
			// The reward tiers are rank 1 → 2000, rank 2 → 1500, other ranks up to 10 → 1000 and
			// ranks up to 20 → 500; higher ranks earn nothing.
			if(rank == 1){
				rewardDC = 2000;
				gotReward = true;
			}
			else if(rank == 2){
				rewardDC = 1500;
				gotReward = true;
			}
			else if(rank <= 10){
				rewardDC = 1000;
				gotReward = true;
			}
			else if(rank <= 20){
				rewardDC = 500;
				gotReward = true;
			}
			// The claim button appears only while yesterday's date differs from the last claimed
			// one, so each day's reward can be claimed once.
			if(!DCyesterday.Equals(PlayerPrefs.GetString("lastDCRewardDate")) && gotReward){
				getRewardDCBtn.SetActive(true);
			}
			// A new game is allowed only when today's date differs from lastDCGame; otherwise
			// today's saved score is shown.
			if(!DCtoday.Equals(PlayerPrefs.GetString("lastDCGame"))){
				newDCgame.interactable = true;
			}
			else{
				todayDCScoreTxt.text = "Your Score Today: " + PlayerPrefs.GetFloat("DCScore");
			}
			if(response.Length > 4){
				for(int i=4;i<response.Length;i++){
					string[] data = response[i].Split ('*');
					GameObject score = Instantiate(scoreItemDC);
					score.transform.SetParent(ScoresContainer);
					// Rows start at index 4, so i - 3 gives ranks starting at 1.
					score.GetComponent<DCScoreItemScript>().initializeItem(i-3,data);
				}
			}
		}
		else{
			nothingTxt.text = LanguageManager.lang.connection_required_DC;
			DCUIcontainer.SetActive(false);
		}
	}

	/// <summary>
	/// On success the raw reply is stored whole in DCparams, which onNewDCgame forwards to the game
	/// scene; on failure it stays unset.
	/// </summary>
	IEnumerator getDCDataFromServer(){
		string url = "http://freekick.example/FreeKickKings/funcs/DC.php?op=params";
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null){
			DCparams = www.text;
		}
	}

	public void onMultiOpen(){
		StartCoroutine(checkVersion());
	}

	IEnumerator checkVersion(){
		string url = "http://freekick.example/FreeKickKings/funcs/Multiplayer.php?op=getCurrentVersion";
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			// The server's version string must equal Application.version exactly before the
			// multiplayer login check runs; any difference shows the update button instead.
			if(www.text.Equals(Application.version)){
				if(!String.IsNullOrEmpty(PlayerPrefs.GetString("userId")) && FB.IsLoggedIn){
					showMultiScores();
				}
				else{
					nothingTxt.text = LanguageManager.lang.facebook_required_Multi;
					menuConnectBtn.SetActive(true);
					MultiUIcontainer.SetActive(false);
				}
			}
			else{
				nothingTxt.text = LanguageManager.lang.update_required;
				updateBtn.SetActive(true);
				MultiUIcontainer.SetActive(false);
			}
		}
		else{
			nothingTxt.text = LanguageManager.lang.connection_required_DC;
			MultiUIcontainer.SetActive(false);
		}
	}

	/// <summary>
	/// The global list and the player's level need no friend list and start at once; the friend
	/// leaderboard waits for the Graph callback and includes the player's own id.
	/// </summary>
	public void showMultiScores(){
		StartCoroutine(getMultiGlobalScoresFromServer());
		StartCoroutine(getMyLevelFromServer());
		FB.API("me/friends", HttpMethod.GET, delegate(IGraphResult result) {
			if (result.Error == null) {
				IDictionary<string, object> profile = result.ResultDictionary;
				List<object> data = (List<object>)profile["data"];
				string[] ids = new string[data.Count];
				int i = 0;
				foreach (object obj in data) {
					Dictionary<string, object> friend = (Dictionary<string, object>)obj;
					ids[i] = friend ["id"].ToString();
					i++;
				}
				StartCoroutine(getMultiScoresFromServer(PlayerPrefs.GetString("userId") + "," + ids.ToCommaSeparateList()));
			}
		});
	}

	IEnumerator getMultiScoresFromServer(string ids) {
		string url = "http://freekick.example/FreeKickKings/funcs/Multiplayer.php?op=getScores&ids=" + ids;
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			string[] response = www.text.Split ('_');
			if(response.Length > 0) {
				for(int i = 1; i < response.Length; i++) {
					string[] data = response[i].Split ('*');
					GameObject score = Instantiate(scoreItem);
					score.transform.SetParent(ScoresContainer);
					// Multiplayer rows reuse the crossbar item layout, and a failed request is
					// reported with a toast rather than nothingTxt.
					score.GetComponent<ScoreItemScript>().initializeCrossbarItem(i,data);
				}
			}
		}
		else{
			Toast.show(LanguageManager.lang.connection_required_leaderboard);
		}
			
	}
	
	IEnumerator getMultiGlobalScoresFromServer() {
		string url = "http://freekick.example/FreeKickKings/funcs/Multiplayer.php?op=getGlobalScores";
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			string[] response = www.text.Split ('_');
			if(response.Length > 0) {
				for(int i = 1; i < response.Length; i++) {
					string[] data = response[i].Split ('*');
					GameObject score = Instantiate(scoreItem);
					score.transform.SetParent(globalScoresContainer);
					score.GetComponent<ScoreItemScript>().initializeCrossbarItem(i,data);
				}
			}
		}
	}

	IEnumerator getMyLevelFromServer() {
		string url = "http://freekick.example/FreeKickKings/funcs/Multiplayer.php?op=getMyLevel&id=" + PlayerPrefs.GetString("userId");
		WWW www = new WWW(url);
		yield return www;
		// An empty reply leaves the current level text and the myLevel pref as they were.
		if(www.error == null && www.text.Length > 0) {
			myLevelTxt.text = www.text;
			PlayerPrefs.SetString("myLevel",www.text);
		}
	}
	
	/// <summary>
	/// Finishes once the request completes and does nothing with its result.
	/// </summary>
	IEnumerator WaitForRequest(WWW www) {
		yield return www;
	}

	public void loadHome () {
		SceneManager.LoadScene ("home");
	}

	public void onGetRewardDC(){
		coinsPanel.changeCoins(rewardDC);
		// Stores the rewarded day so the claim button stays hidden until the server reports a
		// later yesterday date.
		PlayerPrefs.SetString("lastDCRewardDate",DCyesterday);
		getRewardDCBtn.SetActive(false);
	}

	public void onNewDCgame(){
		// Hands today's date, the challenge parameters and three retries to DCScene through
		// PlayerPrefs.
		PlayerPrefs.SetString("currentDCRewardDate",DCtoday);
		PlayerPrefs.SetString("currentDCparams",DCparams);
		PlayerPrefs.SetInt("tryAgainLeft",3);
		SceneManager.LoadScene ("DCScene");
	}

	/// <summary>
	/// The two leaderboard panels slide 500 units in opposite directions, so each call swaps which
	/// one is in view. This relies on the +500 starting offset set in Start and on isGlobal
	/// matching the current layout.
	/// </summary>
	public void toggleScores(){
		if(isGlobal){
			ScoresContainerScroll.anchoredPosition = new Vector2(ScoresContainerScroll.anchoredPosition.x-500,ScoresContainerScroll.anchoredPosition.y);
			globalScoresContainerScroll.anchoredPosition = new Vector2(globalScoresContainerScroll.anchoredPosition.x+500,globalScoresContainerScroll.anchoredPosition.y);
			leaderboardToggle.sprite = leaderboardToggleFriends;
		}
		else{
			ScoresContainerScroll.anchoredPosition = new Vector2(ScoresContainerScroll.anchoredPosition.x+500,ScoresContainerScroll.anchoredPosition.y);
			globalScoresContainerScroll.anchoredPosition = new Vector2(globalScoresContainerScroll.anchoredPosition.x-500,globalScoresContainerScroll.anchoredPosition.y);
			leaderboardToggle.sprite = leaderboardToggleGlobal;
		}
		isGlobal = !isGlobal;
	}
}
