using System.Collections;
using UnityEngine;

public class DemonController : BossController {

    // SPIN (does not moves)
    protected override IEnumerator Attack() {
        string attack = "Attack";
        int id = AnimateByName(attack);
        if (attackVoice.Length > 0) {
            audio.clip = attackVoice[Random.Range(0, attackVoice.Length)];
            audio.Play();
        }
        // adding a little delay for the weapon to swing first
        yield return new WaitForSeconds(0.3f);
        // The triggers stay on until the animation ends. StopActions turns them off.
        foreach (Collider c in weaponTriggers) {
            c.enabled = true;
        }
        while (anim.IsPlaying(animDict[attack].anims[id].name)) {
            yield return new WaitForEndOfFrame();
        }
        StopActions(true);
    }

    // No back movement
    protected override IEnumerator MoveBack() {
        return MoveForward();
    }

    /// <summary>
    /// With the boss Block override, block, special and attack rolls all end in this spin.
    /// </summary>
    protected override IEnumerator Special() {
        return Attack();
    }
}
