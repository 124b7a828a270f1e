/*
 * Plays one of three clips through a single AudioSource, so starting a clip cuts off the one
 * playing; the volume is kept in the sfxVolume preference.
 */
using UnityEngine;

public class SFX : MonoBehaviour
{

	public AudioClip click;
	public AudioClip kick;
	public AudioClip coinsIn;

	AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerPrefs.GetFloat("sfxVolume");
	}

	public void playKick()
	{
		audioSource.clip = kick;
		audioSource.Play();
	}

	public void playClick()
	{
		audioSource.clip = click;
		audioSource.Play();
	}

	public void playCoinsIn()
	{
		audioSource.clip = coinsIn;
		audioSource.Play();
	}

	public void setVolume(float v)
	{
		audioSource.volume = v;
		PlayerPrefs.SetFloat("sfxVolume", v);
	}
}
