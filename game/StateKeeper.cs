using UnityEngine;

public class StateKeeper : MonoBehaviour
{
	private static StateKeeper instance;

	public static StateKeeper Instance {
		get {
			// Created on first use, as GameHelper is, and kept across scene loads.
			if (instance == null || !instance.gameObject) {
				GameObject go = new GameObject ("StateKeeper", new System.Type[1] { typeof(StateKeeper) });
				instance = go.GetComponent<StateKeeper> ();
				go.tag = "Persistent";
			}

			return instance;
		}
	}

	public float FXVolume { get; set; }

	public float MusicVolume { get; set; }

	// The score of the current run; it starts from the score saved at the last completed level.
	public int Score { get; set; }

	public int SavedScore { get; set; }

	public string ContinueFromLevel { get; set; }

	private void Awake ()
	{
		DontDestroyOnLoad (this);

		FXVolume = PlayerPrefs.GetFloat ("FXVolume", 1f);
		MusicVolume = PlayerPrefs.GetFloat ("MusicVolume", 1f);
		SavedScore = PlayerPrefs.GetInt ("SavedScore", 0);
		ContinueFromLevel = PlayerPrefs.GetString ("ContinueFromLevel", "Level1");
		Score = SavedScore;
	}

	public void Save ()
	{
		PlayerPrefs.SetFloat ("FXVolume", FXVolume);
		PlayerPrefs.SetFloat ("MusicVolume", MusicVolume);
		PlayerPrefs.SetInt ("SavedScore", SavedScore);
		PlayerPrefs.SetString ("ContinueFromLevel", ContinueFromLevel);
		PlayerPrefs.Save ();
	}
}
