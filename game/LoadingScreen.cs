/*
 * Shows load progress, given from 0 to 1, as a bar fill and rounded percentage text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
	public Image progressBar;
	public Text progressLabel;

	// progress goes from 0 to 1.
	public void Refresh (float progress)
	{
		progressBar.fillAmount = progress;
		progressLabel.text = "Loading " + Mathf.RoundToInt (progress * 100f) + "%";
	}
}
