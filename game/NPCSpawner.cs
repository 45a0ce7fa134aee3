/*
 * Spawns the effect prefab at once and sets its volume if it has an AudioSource. After spawnDelay
 * it spawns the NPC at the same place, adds it to the game's enemy list if it is tagged Enemy,
 * then removes the spawner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	public class NPCSpawner : MonoBehaviour {
		public Transform npcToSpawn;
		public Transform spawnEffect;
		public float spawnDelay;
		public float distanceDelta;

		void Start () {
			StartCoroutine(StartSpawning());
		}

		protected virtual IEnumerator StartSpawning () {
			Transform se = Instantiate(spawnEffect, transform.position, transform.rotation) as Transform;
			if (se.GetComponent<AudioSource>() != null) {
				se.audio.volume = StateKeeper.Instance.FXVolume;
			}

			yield return new WaitForSeconds(spawnDelay);

			Transform t = Instantiate(npcToSpawn, transform.position, transform.rotation) as Transform;

			if (t.CompareTag("Enemy")) {
				GameController.Instance.Enemies.Add(t);
			}
			Destroy(gameObject);
		}
	}
