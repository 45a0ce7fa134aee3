/*
 * Spinning sword pickup: the sword model turns 100 degrees per second. When the player touches it,
 * the hero gets the sword, a pickup effect plays at the effects volume, and the pickup is
 * destroyed.
 */
using UnityEngine;

public class ExcaliburContainer : MonoBehaviour
{
	public Transform swordObject;
	public Transform takeEffect;

	private void Update ()
	{
		swordObject.Rotate (Vector3.up, 100f * Time.deltaTime);
	}

	private void OnTriggerEnter (Collider other)
	{
		if (!other.CompareTag ("Player"))
			return;

		HeroController.Instance.IsSword = true;
		// The effect appears 0.2 units above the pickup.
		Transform swordFX = Instantiate (takeEffect, transform.position + new Vector3 (0f, 0.2f, 0f), transform.rotation) as Transform;
		swordFX.audio.volume = StateKeeper.Instance.FXVolume;
		Destroy (this.gameObject);
	}
}
