/*
 * Earthquake particles hurt the hero by distance from this object: full damage within 1 unit, half
 * damage within 4.1 units, none farther out.
 */
using UnityEngine;

public class EarthQuakeHit : MonoBehaviour
{
	public float force;
	public float damage;

	private void OnParticleCollision (GameObject other)
	{
		// Example: at 3 units the first test fails and the second passes, so damage/2 is applied
		// with the full force.
		if (Vector3.Distance (HeroController.Instance.transform.position, this.transform.position) < 1f) {
			HeroController.Instance.ApplyParticleDamage (force, damage);
		} else if (Vector3.Distance (HeroController.Instance.transform.position, this.transform.position) < 4.1f) {
			HeroController.Instance.ApplyParticleDamage (force, damage / 2f);
		}
	}
}
