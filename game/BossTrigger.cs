/*
 * Boss trigger: when the player enters it, the next boss spawn is flagged, every archer is
 * despawned and the trigger destroys itself so it fires once.
 */
using UnityEngine;

public class BossTrigger : MonoBehaviour
{
	public EnemyType bossType;

	private void OnTriggerEnter (Collider other)
	{
		if (!other.CompareTag ("Player"))
			return;

		GameController.Instance.SpawnBoss (bossType);

		foreach (ArcherController arc in GameObject.FindObjectsOfType(typeof(ArcherController)))
			arc.ForceDespawn ();

		Destroy (this.gameObject);
	}
}
