/*
 * Special blocks, plays a random Special clip with the scream sound, waits for that clip to
 * finish, then calls StopActions(true).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	public class OgreController : EnemyController {
		public float screamPower;
		public float screamForce;
		public AudioClip screamSound;

		protected override IEnumerator Special () {
			isBlocking = true;
			int pos = AnimateByName ("Special");
			audio.clip = screamSound;
			audio.Play();
			while (animation.IsPlaying(animDict["Special"].anims[pos].name)) {
				yield return new WaitForEndOfFrame();
			}
			StopActions(true);
		}
	}
