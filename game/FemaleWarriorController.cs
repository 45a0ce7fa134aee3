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
        string attack = "Special";
        int id = AnimateByName(attack);
        
        while (animation.IsPlaying(animDict[attack].anims[id].name)) {
            yield return new WaitForEndOfFrame();
        }
        StopActions(true);
    }
}
