/*
 * Level flow controller: it fades in level music and, once the camera intro calls StartGame,
 * spawns one enemy wave at a time ahead of the hero. A boss takes the place of the next wave once
 * a trigger flags it. Boss death either moves to the next level with saved progress or plays the
 * final explosion and outro. Other scripts reach it through the static Instance, and IsIdlePhase
 * gates the spawn loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	public Transform[] enemyPrefabs;
	public bool randomFirstEnemyId = true;
	public int firstEnemyId = 0;
	public Transform npcPrefab;
	public Transform healthPotionPrefab;
	public Transform manaPotionPrefab;
	public Transform bossPrefab;
	public AudioClip regularMusic;
	public AudioClip bossMusic;
	public AudioClip victoryMusic;
	public LayerMask frontObjMask;
	public Vector3 bossPosition;
	public LastExplosion explosionForLastLevel;
	private float normalAudioVolume;

	private int previousEnemyId = -1;
	private bool isFirstEnemy = true;
	private bool spawnBoss = false;
	private bool isEnd = false;

	public static GameController Instance {
		get;
		private set;
	}

	public bool IsIdlePhase {
		get;
		private set;
	}

	public List<Transform> Enemies {
		get;
		private set;
	}

	private void Awake ()
	{
		// A newer controller replaces the old one. Clearing the old npcPrefab means its StartGame
		// spawns no NPC if called before the deferred Destroy takes effect.
		if (Instance != null) {
			Instance.npcPrefab = null;
			Destroy (Instance.gameObject);
		}
		Instance = this;
	}

	private void Start ()
	{
		if (UIPrimeController.Instance) {
			UIPrimeController.Instance.finishLabel.text = string.Empty;
			UIPrimeController.Instance.UpdateScore (StateKeeper.Instance.Score);
		}

		IsIdlePhase = true;

		audio.volume = StateKeeper.Instance.MusicVolume;
		// The saved music volume is stored as the target, then volume starts at 0 so
		// IncreaseMusicVolume can fade it in.
		normalAudioVolume = audio.volume;
		audio.volume = 0f;
		audio.clip = regularMusic;
		audio.Play ();
		StartCoroutine (IncreaseMusicVolume ());

		Enemies = new List<Transform> ();
		// Started by name so StopPlay can end it with StopCoroutine("MakeNewEnemy"), which only
		// stops coroutines started by string.
		StartCoroutine ("MakeNewEnemy");
	}

	private void Update ()
	{
		// isEnd makes the menu load happen once instead of every frame while the hero is missing
		// or Escape is held.
		if (!isEnd) {
			if (HeroController.Instance == null || Input.GetKeyDown (KeyCode.Escape)) {
				isEnd = true;
				GameHelper.Instance.SceneLoad ("MainMenu");
			}
		}
	}

	public void StartGame ()
	{
		IsIdlePhase = false;

		if (npcPrefab)
			Instantiate (npcPrefab, HeroController.Instance.transform.position + new Vector3 (2.55f, 0f, 15f), Quaternion.identity);
	}

	/// <summary>
	/// Spawning stops and the volume drops back from the 10% boss boost. The victory clip is played
	/// for every type but FINAL_BOSS. BOSS leads to the next level, FINAL_BOSS to the ending, and
	/// any other type only stops play.
	/// </summary>
	public void BossDead (EnemyType enemyType)
	{
		StopPlay ();

		audio.volume = normalAudioVolume;
		audio.clip = victoryMusic;

		if (enemyType != EnemyType.FINAL_BOSS)
			audio.Play ();
		
		if (enemyType == EnemyType.BOSS)
			SwitchToNextLevel ();
		else if (enemyType == EnemyType.FINAL_BOSS)
			Finish ();
	}

	public void StopPlay ()
	{
		StopCoroutine ("MakeNewEnemy");
		IsIdlePhase = true;
		
		UIPrimeController.Instance.UnhookEnemyFromScore ();
	}

	public void Finish ()
	{
		UIPrimeController.Instance.finishLabel.text = string.Empty;
		StartCoroutine (WaitAndQuit ());
	}

	public void AddScore (int points)
	{
		StateKeeper.Instance.Score += points;
		UIPrimeController.Instance.UpdateScore (StateKeeper.Instance.Score);
	}

	/// <summary>
	/// Only sets a flag; MakeNewEnemy spawns the boss at its next check once the field is clear.
	/// </summary>
	public void SpawnBoss (EnemyType bossType)
	{
		spawnBoss = true;
	}

	private void SwitchToNextLevel ()
	{
		if (Application.loadedLevelName.Equals ("Level1"))
			UIPrimeController.Instance.finishLabel.text = "Level 1 - 1 Complete";
		else if (Application.loadedLevelName.Equals ("Level2"))
			UIPrimeController.Instance.finishLabel.text = "Level 1 - 2 Complete";
		else if (Application.loadedLevelName.Equals ("Level3"))
			UIPrimeController.Instance.finishLabel.text = "Level 1 - 3 Complete";
		else if (Application.loadedLevelName.Equals ("Level4"))
			UIPrimeController.Instance.finishLabel.text = "Level 1 - 4 Complete";
		
		StartCoroutine (SwitchLevel ());
	}

	private IEnumerator MakeNewEnemy ()
	{
		// Every 2 seconds outside the idle phase, a new wave appears only when no EnemyController
		// or NPCSpawner is left in the scene.
		while (true) {
			while (IsIdlePhase)
				yield return null;

			if (GameObject.FindObjectsOfType<EnemyController> ().Length <= 0 && GameObject.FindObjectsOfType<NPCSpawner> ().Length <= 0) {
				if (spawnBoss) {
					UIPrimeController.Instance.EnableBossHUD ();

					// Default spawn offset is 8 units ahead of the hero; a boss prefab with an
					// NPCSpawner supplies its own distance.
					Vector3 distanceDelta = new Vector3 (8f, 0, 0);

					NPCSpawner ns = bossPrefab.GetComponent<NPCSpawner> ();
					if (ns)
						distanceDelta.x = ns.distanceDelta;

					Instantiate (bossPrefab, HeroController.Instance.transform.position + distanceDelta, Quaternion.Euler (0f, 270f, 0f));   	
					// Boss music is 10% louder than the current volume; BossDead restores
					// normalAudioVolume.
					audio.volume *= 1.1f;
					audio.clip = bossMusic;
					audio.Play ();
					spawnBoss = false;
				} else {
					GenerateEnemy ();
				}
			}

			yield return new WaitForSeconds (2f);
		}
	}

	private void GenerateEnemy ()
	{
		int id = previousEnemyId;
		
		// The first enemy is random or fixed by firstEnemyId. Later picks reroll until they differ
		// from the previous one, unless there is only one prefab.
		if (isFirstEnemy) {
			if (randomFirstEnemyId)
				id = Random.Range (0, enemyPrefabs.Length);
			else
				id = firstEnemyId;
			
			isFirstEnemy = false;
		}

		while (id == previousEnemyId && enemyPrefabs.Length > 1)
			id = Random.Range (0, enemyPrefabs.Length);

		// Keeps a negative firstEnemyId from indexing the array, e.g. -1 with a single prefab,
		// where the reroll loop is skipped.
		if (id < 0)
			id = 0;
		
		previousEnemyId = id;
		
		Vector3 distanceDelta = new Vector3 (10f, 0, 0);

		NPCSpawner ns = enemyPrefabs [id].GetComponent<NPCSpawner> ();
		if (ns)
			distanceDelta.x = ns.distanceDelta;
				
		Transform enemy = Instantiate (enemyPrefabs [id], HeroController.Instance.transform.position + distanceDelta, Quaternion.Euler (0f, 270f, 0f)) as Transform;
		// Only directly spawned enemies go into Enemies; spawner prefabs are not tracked.
		if (!ns)
			Enemies.Add (enemy);

		// After 30 seconds of level time each wave may bring a potion 13 units ahead. Range(0,100)
		// gives 0 to 99, so the health potion appears in 39 of 100 cases. Otherwise a mana potion
		// appears with 39% of the remaining 61%, about 24% overall, and about 37% of waves get no
		// potion.
		if (Time.timeSinceLevelLoad > 30f) {
			if (Random.Range (0, 100) > 60) {
				Instantiate (healthPotionPrefab, HeroController.Instance.transform.position + new Vector3 (13f, 0f, 0f), Quaternion.identity);
			} else {
				if (Random.Range (0, 100) > 60) {
					Instantiate (manaPotionPrefab, HeroController.Instance.transform.position + new Vector3 (13f, 0f, 0f), Quaternion.identity);
				}
			}
		}
	}

	private IEnumerator SwitchLevel ()
	{
		yield return new WaitForSeconds (5f);
		
		yield return StartCoroutine (FadeOutMusic ());
		UIPrimeController.Instance.finishLabel.text = string.Empty;
		
		// For any scene not listed, ContinueFromLevel keeps its stored value and that scene is
		// loaded.
		if (Application.loadedLevelName.Equals ("Level1"))
			StateKeeper.Instance.ContinueFromLevel = "Level2";
		else if (Application.loadedLevelName.Equals ("Level2"))
			StateKeeper.Instance.ContinueFromLevel = "Level3";
		else if (Application.loadedLevelName.Equals ("Level3"))
			StateKeeper.Instance.ContinueFromLevel = "Level4";
		
		// The score is copied to SavedScore and persisted before the scene change.
		StateKeeper.Instance.SavedScore = StateKeeper.Instance.Score;
		StateKeeper.Instance.Save ();
		
		GameHelper.Instance.SceneLoad (StateKeeper.Instance.ContinueFromLevel);
	}

	private IEnumerator WaitAndQuit ()
	{
		yield return new WaitForSeconds (1f);
		
		UIPrimeController.Instance.finishLabel.text = string.Empty;
		explosionForLastLevel.position = bossPosition;
		explosionForLastLevel.StartExplosion ();
		
		// The 9-second delay leaves time for the explosion before the outro scene.
		Invoke ("LoadOutro", 9f);
	}

	private void LoadOutro ()
	{
		GameHelper.Instance.SceneLoad ("Outro");
	}

	private IEnumerator IncreaseMusicVolume ()
	{
		// Rises 0.1 per second, so reaching 0.8 from 0 takes about 8 seconds. The final assignment
		// trims the overshoot of the last step.
		while (audio.volume < normalAudioVolume) {
			audio.volume += Time.deltaTime * 0.1f;
			yield return new WaitForEndOfFrame ();
		}
		
		audio.volume = normalAudioVolume;
	}

	private IEnumerator FadeOutMusic ()
	{
		// Falls 0.5 per second, so a volume of 1 fades out in about 2 seconds, and SwitchLevel
		// waits for it.
		while (audio.volume > 0f) {
			audio.volume -= Time.deltaTime * 0.5f;
			yield return new WaitForEndOfFrame ();
		}
		audio.Stop ();
	}
}
