using UnityEngine;
using UnityEngine.UI;

public class UIPrimeController : MonoBehaviour
{
	public static UIPrimeController Instance { get; private set; }

	public Text finishLabel;
	public Text scoreLabel;
	public Image healthBar;
	public Image manaBar;
	public GameObject bossHUD;
	public Image bossHealthBar;
	// Holds the HUDText that shows the points of a killed enemy.
	public GameObject scorePointsPanel;
	// Holds the LoadingScreen.
	public GameObject loadingPanel;

	private Transform scoreTarget;

	private void Awake ()
	{
		Instance = this;

		// Not every scene's HUD has the boss bar (the Outro has only the loading panel).
		if (bossHUD)
			bossHUD.SetActive (false);
		loadingPanel.SetActive (false);
	}

	private void LateUpdate ()
	{
		// The points of the hooked enemy show where it stands.
		if (scoreTarget)
			scorePointsPanel.transform.position = scoreTarget.position;
	}

	public void UpdateScore (int score)
	{
		scoreLabel.text = score.ToString ();
	}

	public void UpdateHealth (float ratio)
	{
		healthBar.fillAmount = ratio;
	}

	public void UpdateMana (float ratio)
	{
		manaBar.fillAmount = ratio;
	}

	public void UpdateBossHealth (float ratio)
	{
		bossHealthBar.fillAmount = ratio;
	}

	public void EnableBossHUD ()
	{
		bossHUD.SetActive (true);
	}

	public void DisableBossHUD ()
	{
		bossHUD.SetActive (false);
	}

	public void HookNewEnemyToScore (Transform target)
	{
		scoreTarget = target;
	}

	public void UnhookEnemyFromScore ()
	{
		scoreTarget = null;
	}

	public void GoLoadingScreen ()
	{
		loadingPanel.SetActive (true);
	}
}
