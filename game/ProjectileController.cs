/*
 * Flies forward, steering toward an optional target. It checks the segment covered each frame for
 * a hit on the masked layers. On a hit it sticks at the hit point and sends damage. It then stops
 * its trail and particles, plays its sound and is removed after afterHitLifeTime.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

	[RequireComponent (typeof (AudioSource))]
	public class ProjectileController : MonoBehaviour {
		
		public float speed;
		public float damage;
		public float afterHitLifeTime;
		public LayerMask mask;
		public Transform hitPrefab;
		public Transform target;

		bool stop;

		/// <summary>
		/// Aims 1.1 units above the target's origin.
		/// </summary>
		Vector3 addHeight = new Vector3(0, 1.1f);

		void Start () {
			audio.volume = StateKeeper.Instance.FXVolume;
			// Removes the projectile after five seconds even if it never hits.
			Destroy(gameObject, 5f);
		}

		public void SetTarget (Transform _target) {
			target = _target;
		}
		
		void Update () {
			if (stop) {
				return;
			}

			Vector3 lastPos = transform.position;
			if (target != null) {
				Vector3 targetPos = target.position + addHeight;
				// Within one unit of the aim point it keeps its current heading.
				if (Vector3.Distance(targetPos, transform.position) > 1) {
					transform.LookAt(targetPos);
				}
			}
		
			transform.Translate(Vector3.forward * speed * Time.deltaTime);

			RaycastHit hit;
			// Casting from the previous to the new position catches colliders that a single
			// frame's step would skip over.
			if (Physics.Linecast(lastPos, transform.position, out hit, mask)) {
				transform.position = hit.point;
				transform.eulerAngles += new Vector3(Random.Range(-5f,5f),Random.Range(-5f,5f),0);
				EnemyController ec = hit.collider.GetComponent<EnemyController>();
				if (ec) {
					// Parenting to the enemy's outline marker makes the stuck projectile move with
					// the enemy.
					transform.parent = ec.outlineMarker.transform;
				}
				stop = true;
				Instantiate(hitPrefab, hit.point, Quaternion.identity);
				hit.collider.SendMessage("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);

				TrailRenderer_Base trail = GetComponent<TrailRenderer_Base>();
				if (trail) {
					trail.Emit = false;
				}

				ParticleSystem particles = GetComponentInChildren<ParticleSystem>();
				if (particles) {
					particles.renderer.enabled = false;
				}
			
				audio.Play();
				Destroy(gameObject, afterHitLifeTime);
			}
		}
	}
