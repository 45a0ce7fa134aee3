/*
 * Shows a slideshow on a UI Image. Each slide either pans sideways across a picture scaled to
 * screen height or shrinks from scaleSize toward 0.95, and its caption fades with it. Two
 * instances can be chained: a component with startDelay registers with OutroFront, otherwise with
 * OutroBack, and setOutro subscribes the target's startOutro to the registrant's FinishSlide.
 * Update does nothing until startOutro sets inited. Near the end of each slide it raises
 * FinishSlide, fades out and calls nextImage, which loads the next slide and waits to be started
 * again. Finished is raised after the last slide.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Per-slide settings for Outro: picture, motion type, timings, caption and starting scale.
/// </summary>
[Serializable]
public class SlideController
{
    public Sprite sprite;
    public bool scaleTween = false;
    public float spriteTweenTime = 5f;
    public float spriteFadingTime = 1f;

    public string text = "Put text here";
    public float textFadingTime = 1f;
    public int textSize = 50;

    public Vector3 scaleSize = new Vector3(1.5f, 1.5f);
}

public class Outro : MonoBehaviour
{
    public SlideController[] slides;

    protected int currentSlide = 0;
    protected Image image;
    protected RectTransform rectTransform;
    protected Canvas canvas;

    protected float tweenTime;

    /// <summary>
    /// Pivot positions are normalized; a pan slide moves the pivot from startPosition.x to
    /// finishPosition.x.
    /// </summary>
    protected float timeSinceLast = 1f;

    protected Vector2 startPosition = new Vector2(0.05f, 0.5f);
    protected Vector2 finishPosition = new Vector2(0.9f, 0.5f);
    protected Vector2 screenSize;
    protected Vector2 currentPosition;

    protected bool isFaded = false;
    protected bool isTextFaded = false;

    protected bool inited = false;
    protected bool finished = false;

    public bool startDelay = false;
    public Text text;

    public Outro outro;

    void Awake()
    {
    }

    /// <summary>
    /// Sets the picture's height to the canvas height plus 20 and scales its width by the same
    /// factor. Then it picks a finish pivot so the pan covers the extra width. Example: a 2000x1000
    /// picture on 1920x1080 gives scale 0.926, width 2160 and height 1100. finishPosition.x = 0.05
    /// + (1 - 1920/(2160*0.9)) ≈ 0.062.
    /// </summary>
    public void setParams()
    {
        tweenTime = 0f;
        currentPosition = startPosition;
        image = GetComponent<Image>();
        image.SetNativeSize();
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();

        screenSize = new Vector2(canvas.pixelRect.size.x, canvas.pixelRect.size.y);

        image.sprite = slides[currentSlide].sprite;

        float w = rectTransform.sizeDelta.x;
        float h = rectTransform.sizeDelta.y;
        float scale = h / screenSize.y;

        h = screenSize.y + 20f;
        w /= scale;

        text.text = slides[currentSlide].text;
        text.fontSize = slides[currentSlide].textSize;
        rectTransform.sizeDelta = new Vector2(w, h);
        rectTransform.pivot = startPosition;

        scale = 1f - screenSize.x / (w - w * startPosition.x * 2);
        finishPosition.Set(startPosition.x + scale, .5f);
    }

    void OnDisable()
    {
        if (outro != null)
        {
            outro.FinishSlide -= startOutro;
        }
    }

    /// <summary>
    /// A startDelay component registers with the front instance and gets sorting order 1. Otherwise
    /// it registers with the back instance and gets sorting order 2.
    /// </summary>
    protected void tryToAddOutro()
    {
        if (startDelay)
        {
            if(OutroFront.instance != null){
                OutroFront.instance.setOutro(this);
            }

            canvas.sortingOrder = 1;
            
            
        }
        else
        {
            if(OutroBack.instance != null){
                OutroBack.instance.setOutro(this);
            }
            canvas.sortingOrder = 2;
            
        }
       
    }

    void Start()
    {
        tryToAddOutro();
    }

    void OnEnable()
    {
        tryToAddOutro();

        if (startDelay)
        {
            image.CrossFadeAlpha(1f, 0f, true);
        }
        else
        {
            image.CrossFadeAlpha(1f, 0f, true);
        }
    }

    /// <summary>
    /// Reaching past the last slide raises Finished and stops Update for good. Otherwise the next
    /// slide is loaded, its tween restarts from 0, and inited is cleared so it waits for startOutro
    /// again.
    /// </summary>
    void nextImage()
    {
        currentSlide++;

        if (currentSlide == slides.Length)
        {
            Debug.Log("Finished");
            Finished();

            finished = true;
        }
        else
        {
            image.sprite = slides[currentSlide].sprite;

            text.text = slides[currentSlide].text;
            text.fontSize = slides[currentSlide].textSize;

            if (!slides[currentSlide].scaleTween)
            {
                // A pan slide undoes a scale slide's centred anchors and scale, and fits its own picture.
                rectTransform.anchorMin = new Vector2(0f, 0.5f);
                rectTransform.anchorMax = new Vector2(0f, 0.5f);
                rectTransform.localScale = Vector3.one;
                setParams();
                currentPosition = startPosition;
            }
            else
            {
                resize();
            }

            rectTransform.pivot = currentPosition;

            tweenTime = 0f;
            isFaded = false;
            inited = false;

            isTextFaded = false;

            image.CrossFadeAlpha(1f, 0f, true);
            text.CrossFadeAlpha(1f, 0f, true);
        }
    }

    /// <summary>
    /// For a scale slide, fits the picture's width to the canvas, keeps its proportions with 20
    /// units added to the height, centres it and starts at scaleSize.
    /// </summary>
    void resize()
    {
        float w, h;
        float scale = 0f;
        if (slides[currentSlide].scaleTween)
        {
            image.SetNativeSize();

            w = rectTransform.sizeDelta.x;
            h = rectTransform.sizeDelta.y;

            scale = w / screenSize.x;

            w = screenSize.x;
            h = (h / scale) + 20f;

            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);

            rectTransform.sizeDelta = new Vector2(w, h);
            currentPosition = new Vector2(.5f, .5f);

            rectTransform.localScale = new Vector3(slides[currentSlide].scaleSize.x, slides[currentSlide].scaleSize.y);
        }
    }

    public void startOutro()
    {
        inited = true;
    }

    public delegate void Action();
    /// <summary>
    /// Both events start with an empty handler, so raising them with no subscribers does not throw.
    /// </summary>
    public event Action FinishSlide = () => { };
    public event Action Finished = () => { };

    /// <summary>
    /// Keeps only the first Outro given. startOutro is added to that component's FinishSlide, so
    /// this instance starts when the other one ends a slide.
    /// </summary>
    public void setOutro(Outro _outro)
    {
        if(outro == null){
            outro = _outro;
        }
           

        outro.FinishSlide += startOutro;
    }

    protected void dephToBack()
    {
        // Moves this canvas two sorting layers back as its slide fades, so the other slideshow can
        // draw on top.
        canvas.sortingOrder -= 2;
    }

    private Vector3 cachedVector = new Vector3();
    void Update()
    {
        if ((!inited) || (finished))
        {
            return;
        }

        // tweenTime runs 0..1 over spriteTweenTime seconds.
        if (tweenTime < 1)
        {
            // Example: with spriteTweenTime 5, about 0.2 is added per second, so the fade starts
            // after about 4.5 s.
            tweenTime += Time.deltaTime / slides[currentSlide].spriteTweenTime;

            if (slides[currentSlide].scaleTween)
            {
                var currScale = Mathf.Lerp(slides[currentSlide].scaleSize.x, 0.95f, tweenTime);
                cachedVector.Set(currScale, currScale, 0);
                rectTransform.localScale = cachedVector;
            }
            else
            {
                currentPosition.Set(Mathf.Lerp(startPosition.x, finishPosition.x, tweenTime), 0.5f);
                rectTransform.pivot = currentPosition;
            }

            // Once past 0.9 (0.85 for the caption), the slide signals FinishSlide and schedules
            // nextImage after 1 s. The image fades, and the canvas drops back 0.2 s before the
            // fade ends.
            if ((!isFaded) && (tweenTime > 0.9f))
            {
                FinishSlide();
                Invoke("nextImage", 1f);
                isFaded = true;

                image.CrossFadeAlpha(0f, slides[currentSlide].spriteFadingTime, true);
                Invoke("dephToBack", (slides[currentSlide].spriteFadingTime - 0.2f));
            }

            if ((!isTextFaded) && (tweenTime > 0.85f))
            {
                isTextFaded = true;
                text.CrossFadeAlpha(0f, slides[currentSlide].textFadingTime, true);
            }
        }
    }
}
