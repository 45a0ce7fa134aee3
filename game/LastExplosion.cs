/*
 * StartExplosion shows the explosion object only if one is assigned, plays the attached sound 0.18
 * s later, and 2.65 s after that clears the hero's goToMenu flag and applies 1000 damage.
 */
using UnityEngine;

public class LastExplosion : MonoBehaviour 
{
	public GameObject explosion;
	private AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource> ();
	}

	public Vector3 position
	{
		set
		{
			transform.position = value;
		}
	}

	private void ApplyDamage()
	{
		HeroController.Instance.goToMenu = false;
		HeroController.Instance.ApplyDamage (1000f);
	}

	private void PlaySound()
	{
		audioSource.Play ();
		Invoke ("ApplyDamage", 2.65f);
	}

	public void StartExplosion()
	{
		if (explosion != null) {
			explosion.SetActive (true);
			Invoke ("PlaySound", 0.18f);
		}
	}
}
