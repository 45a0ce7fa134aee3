/*
 * An enemy whose special move is a jump. It enables its weapon colliders at once, plays the
 * Special clip with jumpSound, and returns to idle when the clip ends.
 */
using System.Collections;
using UnityEngine;

public class DragonideController : EnemyController {
    public AudioClip jumpSound;

    // Jump
    protected override IEnumerator Special() {
        foreach (Collider c in weaponTriggers) {
            c.enabled = true;
        }
        int id = AnimateByName("Special");
        audio.clip = jumpSound;
        audio.Play();
        while (animation.IsPlaying(animDict["Special"].anims[id].name)) {
            yield return new WaitForEndOfFrame();
        }
        // StopActions turns the weapon colliders off again and clears actionInProgress.
        StopActions(true);
    }
}
