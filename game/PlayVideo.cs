/*
 * Plays an intro as a flipbook of textures on a GUITexture while the audio clip plays, and stops
 * early on any touch.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GUITexture))]
[RequireComponent(typeof(AudioSource))]
public class PlayVideo : MonoBehaviour
{
    public static PlayVideo Instance { get; private set; }

    private GUITexture videoGUItex;
    private Texture2D[] mTex;
    private AudioSource movieAS;

    /// <summary>
    /// Singleton: a newer player destroys the previous one's GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance)
        {
            Destroy(Instance.gameObject);
        }

        Instance = this;
    }

    public void Start()
    {
        //Запихиваем все текстуры в массив
        mTex = Resources.LoadAll<Texture2D>("IntroVideoAll");

        //Получаем себя
        videoGUItex = GetComponent<GUITexture>();

        movieAS = GetComponent<AudioSource>();

        // The inset starts at the screen centre with zero size.
        videoGUItex.pixelInset = new Rect(Screen.width / 2, Screen.height / 2, 0, 0);
        StartCoroutine(ShowVideo());
    }

    private IEnumerator ShowVideo()
    {
        yield return new WaitForSeconds(1f);

        float videoTime = movieAS.clip.length;
        // Each frame is shown for an equal share of the clip length: a 10 s clip with 250 frames
        // gives 0.04 s per frame. If no frames load, the loop never runs and the audio stops right
        // after starting.
        float delta = videoTime / mTex.Length;

        movieAS.Play();

        for(int i = 0; i < mTex.Length; i++)
        {
            videoGUItex.texture = mTex[i];
            if (Input.touchCount > 0)
            {
                break;
            }
            yield return new WaitForSeconds(delta);
        }

        movieAS.Stop();
    }
}
