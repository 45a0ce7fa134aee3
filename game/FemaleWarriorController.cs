/*
 * Replaces the special action with an attack that arms every weapon trigger, plays a sound and the
 * Special clip, then returns to idle.
 */
using System.Collections;
using UnityEngine;

public class FemaleWarriorController : BossController {

    public AudioClip specialSound;

    // SPIN (does not moves)
    protected override IEnumerator Special() {
        foreach (Collider c in weaponTriggers) {
            c.enabled = true;
        }
        audio.clip = specialSound;
        audio.Play();
        string special = "Special";
        int id = AnimateByName(special);
        
        while (animation.IsPlaying(animDict[special].anims[id].name)) {
            yield return new WaitForEndOfFrame();
        }
        // StopActions disables the weapon triggers again, closing the hit window opened above.
        StopActions(true);
    }
}
