/*
 * Lets the player browse owned items in four categories and remembers the pick for each. Start
 * reads comma-separated item names from PlayerPrefs, loads a sprite for each from Resources, and
 * files the arrays under the keys p, f, b and d. Those same keys are the PlayerPrefs entries that
 * hold each category's selected index. Tab and arrow handlers change the current array or index,
 * and updateItem shows the sprite, sets the arrow states and saves the index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuItemScript : MonoBehaviour {
	public RectTransform[] tabs;

	Sprite[] playersImg, fieldsImg, ballsImg, decorsImg;
	Sprite[] selectedArray;
	Dictionary<string, Sprite[]> arrays;

	int selectedIndex;
	string selectedArrayString, previousTab;

	Image img;

	public Button rightArrow, leftArrow;

	void Start () {
		string[] playersArray = PlayerPrefs.GetString ("players").Split (',');
		string[] fieldsArray = PlayerPrefs.GetString ("fields").Split (',');
		string[] ballsArray = PlayerPrefs.GetString ("balls").Split (',');
		string[] decorsArray = PlayerPrefs.GetString ("decors").Split (',');

		playersImg = new Sprite[playersArray.Length];
		fieldsImg = new Sprite[fieldsArray.Length];
		ballsImg = new Sprite[ballsArray.Length];
		decorsImg = new Sprite[decorsArray.Length];

		for (int i = 0; i < playersArray.Length; i++) {
			playersImg [i] = Resources.Load<Sprite> ("items/players/" + playersArray [i]);
		}
		for (int i = 0; i < fieldsArray.Length; i++) {
			fieldsImg [i] = Resources.Load<Sprite> ("items/fields/" + fieldsArray [i]);
		}
		for (int i = 0; i < ballsArray.Length; i++) {
			ballsImg [i] = Resources.Load<Sprite> ("items/balls/" + ballsArray [i]);
		}
		for (int i = 0; i < decorsArray.Length; i++) {
			decorsImg [i] = Resources.Load<Sprite> ("items/decors/" + decorsArray [i]);
		}

		img = GetComponent<Image> ();

		// The keys double as the tab argument passed to tabPressed and as the PlayerPrefs keys for
		// each category's selected index.
		arrays = new Dictionary<string, Sprite[]> ();
		arrays.Add ("p", playersImg);
		arrays.Add ("f", fieldsImg);
		arrays.Add ("b", ballsImg);
		arrays.Add ("d", decorsImg);

		selectedArrayString = "p";
		selectedArray = arrays [selectedArrayString];
		selectedIndex = PlayerPrefs.GetInt (selectedArrayString);
		updateItem ();

		// The first tab is pushed out to -17 here because updateTab does nothing when the pressed
		// tab equals previousTab.
		previousTab = "p";
		tabs[0].anchoredPosition = new Vector2 (-17, tabs [0].anchoredPosition.y);
	}

	public void rightArrowPressed() {
		selectedIndex++;
		updateItem ();
	}

	public void leftArrowPressed() {
		selectedIndex--;
		updateItem ();
	}

	public void tabPressed(string s) {
		selectedArrayString = s;
		selectedArray = arrays [s];
		selectedIndex = PlayerPrefs.GetInt (s);
		updateTab (s);
		updateItem ();
	}

	/// <summary>
	/// Moves every tab back to x -26, then moves the chosen one to -17; does nothing if s is
	/// already the current tab.
	/// </summary>
	void updateTab(string s) {
		if (!s.Equals(previousTab)) {
			foreach (RectTransform tab in tabs) {
				tab.anchoredPosition = new Vector2 (-26, tab.anchoredPosition.y);
			}
			if (s.Equals ("p")) {
				tabs [0].anchoredPosition = new Vector2 (-17, tabs [0].anchoredPosition.y);
			} 
			else if (s.Equals ("f")) {
				tabs [1].anchoredPosition = new Vector2 (-17, tabs [1].anchoredPosition.y);
			} 
			else if (s.Equals ("b")) {
				tabs [2].anchoredPosition = new Vector2 (-17, tabs [2].anchoredPosition.y);
			} 
			else if (s.Equals ("d")) {
				tabs [3].anchoredPosition = new Vector2 (-17, tabs [3].anchoredPosition.y);
			}
			previousTab = s;
		}
	}

	void updateItem() {
		// The arrows bound the index: with three items, index 2 disables the right arrow and index
		// 0 the left, so presses keep an index that starts inside the array within it.
		if (selectedIndex == selectedArray.Length - 1) {
			rightArrow.interactable = false;
		} 
		else {
			rightArrow.interactable = true;
		}
		if (selectedIndex == 0) {
			leftArrow.interactable = false;
		} 
		else {
			leftArrow.interactable = true;
		}
		img.sprite = selectedArray[selectedIndex];
		// Saving on every change lets the next tabPressed or Start restore this choice.
		PlayerPrefs.SetInt (selectedArrayString, selectedIndex);
	}
}
