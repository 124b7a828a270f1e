/*
 * Sets the attached audio source's volume from the saved envVolume preference once, at start.
 */
using UnityEngine;

public class AmbientSound : MonoBehaviour {

    private AudioSource audioSource;

	// Use this for initialization
	void Start () {
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = PlayerPrefs.GetFloat("envVolume");	
	}
}
