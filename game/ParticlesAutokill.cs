/*
 * Destroys its GameObject once the attached particle system reports no live particles.
 */
using UnityEngine;

public class ParticlesAutokill : MonoBehaviour
{
	private ParticleSystem ps;

	void Start ()
	{
		ps = GetComponent<ParticleSystem>();	
	}

	void Update ()
	{
		if (!ps.IsAlive()) {
			Destroy (this.gameObject);
		}
	}
}
