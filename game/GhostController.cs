/*
 * A ghost boss. Its attack enables the weapon colliders and spawns directAttack at the first
 * weapon trigger, then at the second 0.9 s later, with a voice clip each time. Its special spawns
 * forceAttack 0.8 s in. Death spawns deathEffect and then runs the base boss death.
 */
using System.Collections;
using UnityEngine;

public class GhostController : BossController {

    public Transform forceAttack;
    public Transform directAttack;
    public float forceDamage;
    public float forcePush;
    public float channelTime;
    public float directDamage;
    public Transform deathEffect;
    public AudioClip channelSound;

    protected override IEnumerator Attack() {
        foreach (Collider c in weaponTriggers) {
            c.enabled = true;
        }
        string attack = "Attack";
        int id = AnimateByName(attack);
        
        yield return new WaitForSeconds(0.9f);
        Instantiate(directAttack, weaponTriggers[0].transform.position, transform.rotation);
        // This needs at least one attack voice and two weapon triggers. The same clip replays for
        // the second spawn.
        audio.clip = attackVoice[Random.Range(0, attackVoice.Length)];
        audio.Play();

        yield return new WaitForSeconds(.9f);
        Instantiate(directAttack, weaponTriggers[1].transform.position, transform.rotation);
        audio.Play();
        
        while (animation.IsPlaying(animDict[attack].anims[id].name)) {
            yield return new WaitForEndOfFrame();
        }
        StopActions(true);
    }

    /// <summary>
    /// BossController routes block rolls here too, so the ghost uses this move for both special and
    /// block rolls.
    /// </summary>
    protected override IEnumerator Special() {
        AnimateByName("Special");
        yield return new WaitForSeconds(.8f);
        Instantiate(forceAttack, transform.position, transform.rotation);
        yield return new WaitForSeconds(.4f);
        StopActions(true);
    }

    protected override IEnumerator Death() {
        // The effect spawns before the base boss death runs.
        Instantiate(deathEffect, transform.position, transform.rotation);
        return base.Death();
    }
}
