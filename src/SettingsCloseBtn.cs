/*
 * Closing settings starts the panel's hide, shows the settings button again and deactivates this
 * button at once; show only plays its appear clip.
 */
using UnityEngine;

public class SettingsCloseBtn : MonoBehaviour {

	public SettingsPanel settingsPanel;
	public SettingsBtn settingsBtn;
	Animator anim;

	void Awake () {
		anim = GetComponent<Animator>();
	}

	public void show() {
		anim.Play("settingsCloseBtnShow");
	}

	public void onClick() {
		settingsPanel.hide();
		settingsBtn.gameObject.SetActive(true);
		gameObject.SetActive(false);
	}
}
