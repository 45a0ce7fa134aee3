/*
 * Drives a shader float named _Amount on every renderer under this object. When dissolve is set,
 * it waits lifeTime seconds, raises the value from 0 to 1 over about a second, then destroys the
 * object. Otherwise it lowers the value from 1 to below 0 right away, plays the attached audio and
 * schedules destruction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	public class GolemEffect : MonoBehaviour {
		public float lifeTime;
		public bool dissolve;

		void Start () {
			if (dissolve) {
				StartCoroutine(DecayCorpse());
			} else {
				StartCoroutine(FadeIn());
			}
		}

		protected IEnumerator DecayCorpse () {
			yield return new WaitForSeconds(lifeTime);
			
			float decayProgress = 0;
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			while (decayProgress < 1) {
				decayProgress += Time.deltaTime;
				foreach (var r in renderers) {
					for (int i = 0; i < r.materials.Length; i++) {
						r.materials[i].SetFloat("_Amount", decayProgress);
					}
				}
				yield return new WaitForEndOfFrame();
			}
			Destroy(gameObject);
		}
		
		protected IEnumerator FadeIn () {
			
			float fadeInProgress = 1;
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			while (fadeInProgress >= 0) {
				
				foreach (var r in renderers) {
					for (int i = 0; i < r.materials.Length; i++) {
						r.materials[i].SetFloat("_Amount", fadeInProgress);
					}
				}
				fadeInProgress -= Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			audio.Play();
			// The fade loop takes about one second, so with lifeTime 4 the object is removed three
			// seconds after the fade ends, about four seconds after Start.
			Destroy(gameObject, lifeTime-1);
		}
	}
