/*
 * Plays its sound, at the saved effects volume, whenever an object named "ball" collides with it.
 */
using UnityEngine;

public class SingleManq : MonoBehaviour
{

	AudioSource audioSource;

	void Start()
	{
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerPrefs.GetFloat("sfxVolume");
	}

	void OnCollisionEnter(Collision col)
	{
		if (col.gameObject.name == "ball")
		{
			audioSource.Play();
		}
	}

}
