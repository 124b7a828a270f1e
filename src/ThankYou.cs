using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

/// <summary>
/// Shows the list cached on disk first, then replaces it with the server copy.
/// </summary>
public class ThankYou : MonoBehaviour {

	public Text list;
	
	private string filePath;
	
	void Start() {

		filePath = Application.persistentDataPath + "/thankYou";
		
		// if you have saved it before, then show it
		if(File.Exists(filePath)) {
			list.text = File.ReadAllText(filePath);
		}

		// trying to get it from the server
		StartCoroutine(getTheList());
	}
	
	private IEnumerator getTheList() {
		
		WWW www = new WWW("http://game-server.example/FreeKickKings/funcs/thankYou"); 
		yield return www;
		
		// The text and the cache are overwritten only on a successful request, so offline use
		// keeps the last saved list.
		if(string.IsNullOrEmpty(www.error)) {
			list.text = www.text;

			// save it 
			File.WriteAllText(filePath, www.text);
		}
	}

	public void onEmailClick() {
		Application.OpenURL("mailto:info@game-server.example");
	}

	public void onFacebookClick() {
		Application.OpenURL("fb://page/example-page");
	}
}
