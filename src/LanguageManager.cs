/*
 * Holds the Language all scripts read; setLang replaces it and saves the name for the next start.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour {

	// The saved language, else English.
	public static Language lang = Language.load(PlayerPrefs.GetString("lang"));

	public void setLang(string name) {
		lang = Language.load(name);
		PlayerPrefs.SetString("lang", name);
	}
}
