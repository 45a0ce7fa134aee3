using UnityEngine;
using UnityEngine.UI;

public class DialogUI : MonoBehaviour
{
	public static DialogUI Instance { get; private set; }

	// A child of this object, so that hiding it does not stop this Update.
	public GameObject panel;
	public Text lineText;
	public Image picture;
	public Sprite heroPicture;
	// The other speakers' pictures, found by sprite name.
	public Sprite[] pictures;

	private SpeakLine[] lines;
	private int currentLine;
	private Sprite speakerPicture;
	private float lineShownTime;

	public bool IsConversation {
		get { return lines != null; }
	}

	private void Awake ()
	{
		Instance = this;
		panel.SetActive (false);
	}

	public void Conversation (SpeakLine[] newLines, string picName)
	{
		if (newLines == null || newLines.Length == 0)
			return;

		speakerPicture = null;
		foreach (Sprite sprite in pictures) {
			if (sprite.name == picName)
				speakerPicture = sprite;
		}

		lines = newLines;
		currentLine = 0;
		panel.SetActive (true);
		ShowLine ();
	}

	private void Update ()
	{
		// A touch of the frame the line came up in has not been seen by the player yet.
		if (lines == null || Time.time <= lineShownTime)
			return;

		foreach (Touch touch in Input.touches) {
			if (touch.phase == TouchPhase.Began) {
				NextLine ();
				return;
			}
		}
	}

	private void ShowLine ()
	{
		lineText.text = lines [currentLine].text;
		picture.sprite = lines [currentLine].isHero ? heroPicture : speakerPicture;
		lineShownTime = Time.time;
	}

	private void NextLine ()
	{
		currentLine++;
		if (currentLine < lines.Length) {
			ShowLine ();
			return;
		}

		lines = null;
		panel.SetActive (false);
	}
}
