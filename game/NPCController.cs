/*
 * Moves an NPC back and forth between two named iTween paths while crossfading to random clips
 * from named animation groups. Start tunes every clip and builds the name lookup before StartPath
 * first runs. Each StartPath flips the direction, idles, waits pause seconds, then follows one
 * path. iTween's onComplete calls StartPath again, so the round trip repeats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	[RequireComponent (typeof (AudioSource))]
	public class NPCController : MonoBehaviour {

		public Animation anim;
		public AnimationContainer[] animations;
		public Renderer[] renderers;
		public string forwardPathName;
		public string backPathName;
		public float pause;
		public float forwardSpeed;
		protected CharacterController controller;

		protected Dictionary<string, AnimationContainer> animDict;

		private bool flyDirection;

		public float actionDelay = 2f;

		protected virtual void Start () {

			audio.volume = StateKeeper.Instance.FXVolume;

			controller = GetComponent<CharacterController>();

			animDict = new Dictionary <string, AnimationContainer>();
			for (int i = 0; i < animations.Length; i++) {
				for (int j = 0; j < animations[i].anims.Length; j++) {
					// Every clip in a group gets that group's wrap mode and speed.
					anim[animations[i].anims[j].name].wrapMode = animations[i].wrapMode;
					anim[animations[i].anims[j].name].speed = animations[i].animationSpeed;
				}
				// Dictionary.Add throws if two groups share a name.
				animDict.Add(animations[i].name, animations[i]);
			}
			renderers = gameObject.GetComponentsInChildren<Renderer>();
			StartPath();
		}

		protected virtual void StartPath () {
			// flyDirection starts false, so the first trip uses forwardPathName.
			flyDirection = !flyDirection;
			transform.eulerAngles = new Vector3(0,180,0);
			AnimateByName("Idle");
			if (flyDirection) {
				StartCoroutine(WaitAndFollow(forwardPathName));
			} else {
				StartCoroutine(WaitAndFollow(backPathName));
			}
		}

		protected void Move(float goSpeed) {
			Vector3 moveDirection = transform.forward * goSpeed;
			// Falls at the speed of gravity, scaled by frame time in Move.
			moveDirection.y = Physics.gravity.y;
			controller.Move(moveDirection * Time.deltaTime);
		}

		protected int AnimateByName (string animName) {
			if (animDict[animName].anims.Length <= 0) {
				return -1;
			}
			// The integer Random.Range excludes its upper bound, so pos is always a valid index.
			int pos = Random.Range (0, animDict[animName].anims.Length);
			anim.CrossFade (animDict[animName].anims[pos].name);
			return pos;
		}

		protected virtual IEnumerator WaitAndFollow (string path) {
			yield return new WaitForSeconds (pause);
			AnimateByName ("MoveForward");
			// Travel speed is fixed at 10 here, and the callback name must match StartPath for the
			// loop to continue.
			iTween.MoveTo (gameObject, iTween.Hash ("path", iTweenPath.GetPath (path), "orientToPath", true, "EaseType", iTween.EaseType.linear, "onComplete", "StartPath", "speed", 10));
		}
	}
