// Stand-in for Unity's UI (UnityEngine.UI Image and Text, UnityEngine Canvas), plain: no pixels.
// What the screen would show is read off these objects: sprite, text, fill and alpha.
using UnityEngine;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingOrder;

        /// <summary>The whole screen.</summary>
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
    }

    public class CanvasRenderer
    {
        internal float alpha = 1f;

        public float GetAlpha() { return alpha; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        readonly CanvasRenderer canvasRendererValue = new CanvasRenderer();
        float fadeFrom, fadeTo, fadeTime, fadeDuration;

        public CanvasRenderer canvasRenderer { get { return canvasRendererValue; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        /// <summary>Moves the alpha to the target over the duration (at once for 0).</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = canvasRendererValue.alpha;
            fadeTo = alpha;
            fadeTime = 0f;
            fadeDuration = duration;
            if (duration <= 0f) canvasRendererValue.alpha = alpha;
        }

        internal override void Tick(float dt)
        {
            if (fadeTime >= fadeDuration) return;
            fadeTime += dt;
            canvasRendererValue.alpha = Mathf.Lerp(fadeFrom, fadeTo, fadeTime / fadeDuration);
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;

        /// <summary>How much of the image shows, kept within 0 and 1.</summary>
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }

        /// <summary>Sizes the rectangle to the sprite's pixels.</summary>
        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }
}
