/*
 * Drives the settings panel. On first run Start seeds full volumes, and on later runs it pushes
 * the saved volumes into the music and effects players. It then fills the sliders and picks a
 * language from PlayerPrefs or the device language. Slider and dropdown callbacks write through to
 * those players, the envVolume key, the language manager and the quality level. Animations show
 * and hide the panel, which deactivates itself 1.5 seconds after Start.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{

	Animator anim;
	bool showing;
	public Soundtrack soundtrack;
	public Slider soundtrackSlider;
	public SFX sfx;
	public Slider sfxSlider;
	public Slider envSlider;
	public MainOnlineScript mainOnline;
	public LanguageManager langManager;
	public Dropdown langDropdown;
	public Dropdown graphicsDropdown;

	/// <summary>
	/// This order must match langDropdown's options, because the dropdown index selects from this
	/// array and is set back from it.
	/// </summary>
	string[] langs = { "Arabic", "Chinese", "English", "French", "Italian", "German", "Portuguese", "Russian", "Spanish", "Turkish" };

	void Start()
	{
		anim = GetComponent<Animator>();

		// A missing soundtrackVolume key marks a first run, so all three volumes start at full.
		if (!PlayerPrefs.HasKey("soundtrackVolume"))
		{
			PlayerPrefs.SetFloat("soundtrackVolume", 1.0f);
			soundtrack.setVolume(1.0f);

			PlayerPrefs.SetFloat("sfxVolume", 1.0f);
			sfx.setVolume(1.0f);

			PlayerPrefs.SetFloat("envVolume", 1.0f);
		}
		else
		{
			soundtrack.setVolume(PlayerPrefs.GetFloat("soundtrackVolume"));
			sfx.setVolume(PlayerPrefs.GetFloat("sfxVolume"));
		}

		soundtrackSlider.value = PlayerPrefs.GetFloat("soundtrackVolume");
		sfxSlider.value = PlayerPrefs.GetFloat("sfxVolume");
		envSlider.value = PlayerPrefs.GetFloat("envVolume");

		var deviceLang = Application.systemLanguage.ToString();
		// The device language is used only when none is saved: ChineseSimplified or
		// ChineseTraditional maps to Chinese, and any language not listed maps to English.
		if (string.IsNullOrEmpty(PlayerPrefs.GetString("lang")))
		{
			if (indexOf(langs, deviceLang) >= 0)
			{
				langManager.setLang(deviceLang);
			}
			else if (deviceLang.Equals("ChineseSimplified") || deviceLang.Equals("ChineseTraditional"))
			{
				langManager.setLang("Chinese");
			}
			else
			{
				langManager.setLang("English");
			}
		}
		else
		{
			langManager.setLang(PlayerPrefs.GetString("lang"));	
		}

		// indexOf returns -1 when the saved name is not in langs.
		langDropdown.value = indexOf(langs, PlayerPrefs.GetString("lang"));
		graphicsDropdown.value = PlayerPrefs.GetInt("graphics2");

		Invoke("onHideEnd", 1.5f);
	}

	public void togglePanel()
	{
		if (showing)
		{
			showing = false;
			hide();
		}
		else
		{
			showing = true;
			show();
		}
	}

	public void show()
	{
		anim.Play("settingsShow");
	}

	public void hide()
	{
		anim.Play("settingsHide");
	}

	public void onHideEnd()
	{
		gameObject.SetActive(false);
	}

	public void onSoundtrackVolumeChange()
	{
		soundtrack.setVolume(soundtrackSlider.value);
	}

	public void onSoundtrackMute()
	{
		soundtrack.setVolume(0f);
		soundtrackSlider.value = 0f;
	}

	public void onSfxVolumeChange()
	{
		sfx.setVolume(sfxSlider.value);
	}

	public void onSfxMute()
	{
		sfx.setVolume(0f);
		sfxSlider.value = 0f;
	}

	public void onEnvVolumeChange()
	{
		PlayerPrefs.SetFloat("envVolume", envSlider.value);
	}

	public void onEnvMute()
	{
		envSlider.value = 0f;
	}

	public void onLangChange()
	{
		langManager.setLang(langs[langDropdown.value]);
	}

	public void onGraphicsChange()
	{
		QualitySettings.SetQualityLevel(graphicsDropdown.value, true);
		// The same index sets the quality level and is saved, so option order must follow the
		// project's quality levels.
		PlayerPrefs.SetInt("graphics2", graphicsDropdown.value);
	}

	public void disconnect()
	{
		// The player counts as connected if either a Facebook session or a stored userId exists,
		// and disconnecting clears both.
		if (!FB.IsLoggedIn && !PlayerPrefs.HasKey("userId"))
		{
			Toast.show(LanguageManager.lang.youre_not_connected);
		}
		else
		{
			FB.LogAppEvent("disconnect");
			PlayerPrefs.DeleteKey("userId");
			FB.LogOut();
			mainOnline.resetPlayerUI();
			Toast.show(LanguageManager.lang.disconnect_success);
		}
	}

	int indexOf(string[] array, string val)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].Equals(val))
			{
				return i;
			}
		}
		return -1;
	}

}
