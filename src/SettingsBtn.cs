/*
 * Opens the settings panel and its close button, then hides this button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsBtn : MonoBehaviour
{

	public SettingsPanel settingsPanel;
	public SettingsCloseBtn settingsCloseBtn;

	void Awake()
	{

	}

	public void onClick()
	{
		settingsPanel.gameObject.SetActive(true);
		settingsPanel.show();
		settingsCloseBtn.gameObject.SetActive(true);
		settingsCloseBtn.show();
		gameObject.SetActive(false);
	}

}
