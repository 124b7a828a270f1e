/*
 * Sends a player name of at least three characters to a server endpoint. The window closes at
 * once, and a toast reports the result when the coroutine finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class RequestPlayer : MonoBehaviour
{

	public Window window;
	public Overlay overlay;
	public InputField field;

	public void onButtonClick()
	{
		overlay.gameObject.SetActive(true);
		overlay.show();
		window.gameObject.SetActive(true);
		window.show();
	}

	public void onClose()
	{
		overlay.hide();
		window.hide();
	}

	public void onSend()
	{
		if (field.text.Length < 3)
		{
			Toast.show(LanguageManager.lang.enter_player_name);
		}
		else
		{
			var s = field.text;
			field.text = string.Empty;
			StartCoroutine(sendRequestCoroutine(s));
			// The windows close before the request completes, so the outcome reaches the player
			// only as a toast.
			overlay.hide();
			window.hide();
		}
	}

	private IEnumerator sendRequestCoroutine(string s)
	{
		WWW www = new WWW("http://dallano.example/FreeKickKings/funcs/requestPlayer.php?player=" + WWW.EscapeURL(s));
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Toast.show(LanguageManager.lang.request_success);
		}
		else
		{
			Toast.show(LanguageManager.lang.error_internet);
		}
	}

}
