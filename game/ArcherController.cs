/*
 * A temporary ally that fades in, opens its conversation, follows the hero at a fixed offset,
 * shoots at the first listed enemy when in range, and fades out and destroys itself once its
 * lifetime is spent. Start sets every material's "_Amount" to 1, and FadeIn lowers it to 0 before
 * calling DialogUI. In WaitAndFollow, counter adds up the time spent moving, attacking and idling.
 * When counter reaches lifeTime the loop ends and FadeOut raises "_Amount" back to 1 and destroys
 * the object.
 */
using System.Collections;
using UnityEngine;

public class ArcherController : NPCController {
    public Transform projectile;
    public Transform despawnEffect;
    public float lifeTime;
    public string picName;
    public SpeakLine[] conversation;
    public bool alwaysHits;
	
	/// <summary>
	/// counter is the lifetime already used and is compared with lifeTime; actionDelayCounter is
	/// the cooldown between shots, and a shot is allowed only when it is at or below 0.
	/// </summary>
	private float counter;
	private float actionDelayCounter;
	
	public void ForceDespawn() {
		// Makes the loop condition in WaitAndFollow false at its next check, so the archer fades
		// out after its current step finishes.
		counter = lifeTime;
	}
	
	protected override void Start() {
	    foreach (Renderer r in renderers) {
	        for (int i = 0; i < r.materials.Length; i++) {
	            // The model starts fully burned (1) so it is hidden until FadeIn lowers the value.
	            r.materials[i].SetFloat("_Amount", 1f);
	        }
	    }
		StartCoroutine(FadeIn());
		base.Start();
	}
	
	protected override IEnumerator WaitAndFollow(string path)
	{      
	    while (counter < lifeTime) {
	        // While a dialog is open the archer idles, and neither its lifetime nor its cooldown
	        // advances.
	        while (DialogUI.Instance.IsConversation) {
	            AnimateByName("Idle");
				yield return new WaitForSeconds(actionDelay);
			}
			// The follow spot is 2.55 along x and 7 along z from the hero, at the archer's own
			// height, so only horizontal offset counts toward the 1.0 distance check.
			Vector3 pos = new Vector3(HeroController.Instance.transform.position.x + 2.55f, 
				transform.position.y, HeroController.Instance.transform.position.z + 7.0f);
			
			if(Vector3.Distance(transform.position, pos) >= 1.0f) {
                transform.LookAt(pos);
                AnimateByName("MoveForward");
                Move(forwardSpeed);
                yield return new WaitForEndOfFrame();
                counter += Time.deltaTime;
                actionDelayCounter -= Time.deltaTime;
            } else if (GameController.Instance.Enemies.Count > 0 && Vector3.Distance(HeroController.Instance.transform.position, 
                    GameController.Instance.Enemies[0].position) < 7.5f && actionDelayCounter <= 0) {
                transform.LookAt(GameController.Instance.Enemies[0]);
                int animId = AnimateByName("Attack");
                // The aim point is read before the wind-up wait, so the arrow is pointed where the
                // enemy's marker was when the draw began.
                Vector3 aimPoint = GameController.Instance.Enemies[0].GetComponent<EnemyController>().outlineMarker.position;
                // The arrow spawns 0.4 s before the clip ends, and the rest is waited below. With
                // a 1.2 s clip, that is 0.8 s, then the arrow, then 0.4 s.
                yield return new WaitForSeconds(animDict["Attack"].anims[animId].length - 0.4f);
                Transform arrowObj = Instantiate(projectile, transform.position + Vector3.up * 1.5f, transform.rotation) as Transform;
                // The enemy count is checked again because the first enemy may have been removed
                // during the wait.
                if (alwaysHits && GameController.Instance.Enemies.Count > 0) {
                    arrowObj.GetComponent<ProjectileController>().SetTarget(GameController.Instance.Enemies[0]);
                }
                arrowObj.LookAt(aimPoint);
                audio.Play();
                yield return new WaitForSeconds(0.4f);
                // A shot costs the full clip length of lifetime and restarts the cooldown at
                // actionDelay.
                counter += animDict["Attack"].anims[animId].length;
                actionDelayCounter = actionDelay;
            } else {
                AnimateByName("Idle");
                yield return new WaitForSeconds(actionDelay);
                // An idle step costs actionDelay of both lifetime and cooldown.
                counter += actionDelay;
                actionDelayCounter -= actionDelay;
            }
	    }
		StartCoroutine(FadeOut());
	}
	
	
	protected IEnumerator FadeIn() {
        // all mats not skinned behave like a burn, so 1f to 0f unburns
        float progress = 1.0f;
        while (progress > 0f) {
            // The value drops by frame time, so the fade lasts about one second, and the last
            // write can land slightly below 0.
            progress -= Time.deltaTime;
            foreach (Renderer r in renderers) {
                for (int i = 0; i < r.materials.Length; i++) {
                    r.materials[i].SetFloat("_Amount", progress);
                }
            }
            yield return new WaitForEndOfFrame();
        }

	    // The conversation starts only after the fade-in completes.
	    DialogUI.Instance.Conversation(conversation, picName);
	}
	
	protected IEnumerator FadeOut() {
	    AnimateByName("Idle");
	    float progress = 0f;
	    // The archer is turned to a fixed 180 degree yaw, then the Block clip plays in full before
	    // the despawn effect spawns and the one-second burn begins.
	    transform.eulerAngles = new Vector3(0f, 180f, 0f);
	    int animId = AnimateByName("Block");
	    yield return new WaitForSeconds(animDict["Block"].anims[animId].length);
	    Instantiate(despawnEffect, transform.position, transform.rotation);
        while (progress < 1f) {
            progress += Time.deltaTime;
            foreach (Renderer r in renderers) {
                for (int i = 0; i < r.materials.Length; i++) {
                    r.materials[i].SetFloat("_Amount", progress);
                }
            }
            yield return new WaitForEndOfFrame();
        }
        Destroy(gameObject);
	}
}
