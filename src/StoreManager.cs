/*
 * Builds the shop screen and handles purchases. Start creates one StoreItem per price entry in
 * four categories, marks it owned when its sprite name appears in that category's comma-separated
 * PlayerPrefs string, and parents it under the matching list. A click routed through StoreItemList
 * opens the confirm or the insufficient-coins window, depending on the saved coin balance.
 * onConfirm appends the id to the category string, deducts the price, sends the new balance online
 * and logs a purchase event. selectedItem and actualWindow carry state from the click to the
 * confirm or cancel handler.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class StoreManager : MonoBehaviour {

	public CoinsPanel coinsPanel;
	public EarnCoins earnCoins;

	public Text myCoins;
	public Text myName;

	/// <summary>
	/// Index of the visible tab in tabs and scrollRects; it starts at 0, so tab 0 should be the one
	/// shown when the scene opens.
	/// </summary>
	private int actualTab;

	/// <summary>
	/// Set by onItemClick; onConfirm reads it, so a click must come first.
	/// </summary>
	private StoreItem selectedItem;
	public GameObject storeItemPrefab;

	public Overlay overlay;
	public Window confirmWindow;
	public Window insufCoinsWindow;
	/// <summary>
	/// Whichever window onItemClick opened, so onCancel hides the right one.
	/// </summary>
	private Window actualWindow;

	/// <summary>
	/// All three arrays share the tab index; Start fills lists 0 to 3 with players, fields, balls
	/// and decors.
	/// </summary>
	public RectTransform[] tabs;
	public RectTransform[] lists;
	public RectTransform[] scrollRects;

	public Sprite[] playersSprites;
	public Sprite[] fieldsSprites;
	public Sprite[] ballsSprites;
	public Sprite[] decorsSprites;

	/// <summary>
	/// Each price array's length sets how many items Start creates for its category, and price i
	/// pairs with sprite i of the matching sprite array, so every sprite array needs at least as
	/// many entries.
	/// </summary>
	private int[] playersPrices = new int[] { 1000,1000,1000,1000,1000,1000,1000,1000,1000,1000,1000,1000,1000,1000,1000,1000,1000,
											   2000,2000,2000,2000,2000,2000,2000,2000,
											  3000,3000,3000 
	};

	private int[] fieldsPrices = new int[] { 200,200,200,200,200,200 };

	private int[] ballsPrices = new int[] { 100,100,100,100,100,100,100,100,100,100,100,100 };

	private int[] decorsPrices = new int[] { 1000,1000,1000,1000,1000 };

	private void Start(){
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(OnInitComplete);
		} else {
			// Init is not called on this branch, so OnInitComplete will not run and the name check
			// is started directly.
			StartCoroutine (CheckFbInit ());
		}
		
		myCoins.text = PlayerPrefs.GetInt ("coins").ToString();

		// onConfirm prepends a comma on every purchase, so a saved value such as ",a,b" splits
		// into "", "a" and "b"; StringSplitOptions.None keeps that leading empty entry.
		string[] playersList = PlayerPrefs.GetString ("players").Split(new string[] { "," }, System.StringSplitOptions.None);
		for (int i = 0; i < playersPrices.Length; i++) {
			GameObject item = Instantiate(storeItemPrefab, storeItemPrefab.transform.localPosition, Quaternion.identity);
			bool owned = contains(playersList, playersSprites [i].name);
			item.GetComponent<StoreItem>().init(playersSprites[i], playersPrices[i], "players", owned);
			item.transform.SetParent(lists[0].transform);
		}

		string[] fieldsList = PlayerPrefs.GetString ("fields").Split(new string[] { "," }, System.StringSplitOptions.None);
		for (int i = 0; i < fieldsPrices.Length; i++) {
			GameObject item = Instantiate(storeItemPrefab, storeItemPrefab.transform.localPosition, Quaternion.identity);
			bool owned = contains(fieldsList, fieldsSprites [i].name);
			item.GetComponent<StoreItem>().init(fieldsSprites[i], fieldsPrices[i], "fields", owned);
			item.transform.SetParent(lists[1].transform);
		}

		string[] ballsList = PlayerPrefs.GetString ("balls").Split(new string[] { "," }, System.StringSplitOptions.None);
		for (int i = 0; i < ballsPrices.Length; i++) {
			GameObject item = Instantiate(storeItemPrefab, storeItemPrefab.transform.localPosition, Quaternion.identity);
			bool owned = contains(ballsList, ballsSprites [i].name);
			item.GetComponent<StoreItem>().init(ballsSprites[i], ballsPrices[i], "balls", owned);
			item.transform.SetParent(lists[2].transform);
		}

		string[] decorsList = PlayerPrefs.GetString ("decors").Split(new string[] { "," }, System.StringSplitOptions.None);
		for (int i = 0; i < decorsPrices.Length; i++) {
			GameObject item = Instantiate(storeItemPrefab, storeItemPrefab.transform.localPosition, Quaternion.identity);
			bool owned = contains(decorsList, decorsSprites [i].name);
			item.GetComponent<StoreItem>().init(decorsSprites[i], decorsPrices[i], "decors", owned);
			item.transform.SetParent(lists[3].transform);
		}
	}

	/// <summary>
	/// The Escape key returns to the home scene.
	/// </summary>
	private void Update(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			SceneManager.LoadScene("home");
		}
	}

	private void OnInitComplete (){
		StartCoroutine (CheckFbInit ());
	}

	private IEnumerator CheckFbInit(){
		// The zero-second wait moves the login check to a later frame.
		yield return new WaitForSeconds (0);
		if (FB.IsLoggedIn) {
			myName.text = PlayerPrefs.GetString ("userName");
		} else {
			myName.text = LanguageManager.lang.not_connected;
		}
	}

	public void onItemClick(StoreItem item){
		selectedItem = item;

		overlay.gameObject.SetActive (true);
		overlay.show ();

		// The price is compared with the saved balance, so an item costing exactly the balance,
		// 1000 against 1000, gets the confirm window.
		if (selectedItem.getPrice () > PlayerPrefs.GetInt ("coins")) {
			actualWindow = insufCoinsWindow;
		}else{
			actualWindow = confirmWindow;
		}
			
		actualWindow.gameObject.SetActive (true);
		actualWindow.show ();
	}

	public void onConfirm(){
		overlay.hide ();
		confirmWindow.hide ();

		// The category string grows as ",id" appends, and the key is the item's type, one of the
		// four category names used in Start.
		PlayerPrefs.SetString (selectedItem.getType (), PlayerPrefs.GetString (selectedItem.getType ()) + "," + selectedItem.getId ());
		selectedItem.setOwned ();
		// The price is passed negative so it is subtracted; the request built in updateCoinsOnline
		// reads "coins" from PlayerPrefs right after changeCoins runs.
		updateCoins (selectedItem.getPrice () * -1);

		onPurchaseEvent(selectedItem.getPrice (), selectedItem.getId());
	}

	public void onGetCoins(){
		earnCoins.show (0);
	}

	public void onCancel(){
		overlay.hide ();
		actualWindow.hide ();
	}

	/// <summary>
	/// Hides the current tab's scroll view and slides its tab to x -26, then shows tab t and moves
	/// its tab to x -17; clicking the active tab does nothing.
	/// </summary>
	public void onTabClick(int t){
		if (t != actualTab) {
			scrollRects [actualTab].gameObject.SetActive (false);
			tabs [actualTab].anchoredPosition = new Vector2 (-26, tabs [actualTab].anchoredPosition.y);

			scrollRects [t].gameObject.SetActive (true);
			tabs [t].anchoredPosition = new Vector2 (-17, tabs [t].anchoredPosition.y);
			actualTab = t;
		}
	}

	private void updateCoins(int c){
		coinsPanel.changeCoins (c);
		StartCoroutine(updateCoinsOnline());
	}

	/// <summary>
	/// Sends the saved user id and coin count as query parameters; the response is waited for but
	/// not read.
	/// </summary>
	IEnumerator updateCoinsOnline (){

		WWW www = new WWW("http://game-backend.example/FreeKickKings/funcs/updateCoins.php?idUser="+PlayerPrefs.GetString("userId")+
			"&coins="+PlayerPrefs.GetInt("coins"));

		yield return www;
	}

	/// <summary>
	/// Exact, case-sensitive comparison; val must not be null because Equals is called on it.
	/// </summary>
	bool contains(string[] array, string val){
		for (int i = 0; i < array.Length; i++) {
			if (val.Equals(array [i])) {
				return true;
			}
		}
		return false;
	}

	public void onPurchaseEvent(int coins, string item){
		var parameters = new Dictionary<string, object>();
		parameters ["coins"] = coins;
		parameters ["item"] = item;
		// Logs the event with no summed value and the price and item id as parameters.
		FB.LogAppEvent("purchase", null, parameters);
	}

	public void loadHome(){
		SceneManager.LoadScene("home");
	}
}
