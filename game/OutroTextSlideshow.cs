/*
 * Shows caption slides after the picture outro: once two Finished events arrive, each text fades
 * in, holds, fades out and pauses before the next, with the main menu loading after the last.
 * ShowSlide, HideSlide and ShowNextSlide chain through Invoke, so only one timer step is pending
 * at a time. On Android, Escape returns to the menu at any point.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class TextSlideController
{
    public string text = "Put text here";
    public float textFadingTimeIn = 1f;
    public float textFadingTimeOut = 1f;
    public float slideDuration = 5f;
    public int textSize = 60;
}

public class OutroTextSlideshow : MonoBehaviour {

    public TextSlideController[] textSlides;
    public Outro frontOutro;
    public Outro backOutro;

    private int currentSlide = 0;
    private Text text;
    /// <summary>
    /// Text slides only start once both picture layers have raised Finished.
    /// </summary>
    private int finishedCount = 2;

    public string mainMenuSceneName = "MainMenu";
	void Start () {
        frontOutro.Finished += Finished;
        backOutro.Finished += Finished;

        text = GetComponentInChildren<Text>();

        // A zero-length fade to alpha 0 hides the text at once, so nothing shows before the first
        // fade-in.
        text.CrossFadeAlpha(0f, 0f, true);
	}

    void Finished()
    {
        finishedCount--;
        if (finishedCount <= 0)
        {
            ShowSlide(); 
        }
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                GameHelper.Instance.SceneLoad(mainMenuSceneName);
                return;
            }
        }
    }

    void ShowSlide()
    {
        text.fontSize = textSlides[currentSlide].textSize;
        text.text = textSlides[currentSlide].text;

        text.CrossFadeAlpha(1f, textSlides[currentSlide].textFadingTimeIn, true);

        // The hold counts from the start of the fade-in, e.g. a 5 s slide with a 1 s fade-in stays
        // fully visible for 4 s.
        Invoke("HideSlide", textSlides[currentSlide].slideDuration);
    }

    void HideSlide()
    {
        text.CrossFadeAlpha(0f, textSlides[currentSlide].textFadingTimeOut, true);

        // Half a second of blank screen after each fade-out before the next slide.
        Invoke("ShowNextSlide", textSlides[currentSlide].textFadingTimeOut + 0.5f);
    }

    void ShowNextSlide()
    {
        currentSlide++;

        // After the last text slide the main menu scene loads.
        if (currentSlide >= textSlides.Length)
        {
            Application.LoadLevel(mainMenuSceneName);
        }
        else
        {
            ShowSlide();
        }
    }
}
