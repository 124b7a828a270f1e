/*
 * Sets the music volume from soundtrackVolume on Awake and saves every later change back to that
 * key.
 */
using UnityEngine;

public class Soundtrack : MonoBehaviour
{

	AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerPrefs.GetFloat("soundtrackVolume");
	}

	public void setVolume(float v)
	{
		audioSource.volume = v;
		PlayerPrefs.SetFloat("soundtrackVolume", v);
	}

}
