/*
 * Fades a black overlay out after blackScreenDelay seconds and, 0.1 s after the fade begins,
 * starts the linked front slideshow.
 */
using UnityEngine;
using UnityEngine.UI;

public class OutroBlackScreen : MonoBehaviour {

    public OutroFront outroFront;
    private Image image;
    public float blackScreenDelay = 1;

	void Start () {
        image = GetComponent<Image>();


        Invoke("FadeBackScreen", blackScreenDelay);	
	}

    public void FadeBackScreen() {
        image.CrossFadeAlpha(0f, 1f, true);

        Invoke("StartOutroFront", 0.1f);
    }

    public void StartOutroFront() {
        outroFront.startOutro();
    }
}
