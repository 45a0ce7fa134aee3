/*
 * Starts the assigned music half a second after the scene starts.
 */
using UnityEngine;

public class SlideshowMusic : MonoBehaviour {

    public AudioSource slideshowMusic;

	void Start () {
        slideshowMusic.PlayDelayed(0.5f);
	}
	
	void Update () {
	
	}
}
