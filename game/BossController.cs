/*
 * A boss enemy. On Start it blocks all hero attacks, shows the boss health bar, and fades in.
 * After actionDelay it runs its conversation and allows hero attacks again. A block roll runs
 * Special instead. On death it reports to GameController unless the hero is already dead.
 */
using System.Collections;
using UnityEngine;

public class BossController : EnemyController {
    public SpeakLine[] bossConversation;
    public string thumbPicName;

	protected override void Start() {
		Debug.Log("blockAnyAttack true");
		HeroController.blockAnyAttack = true;
        base.Start();
        // base.Start has just set currentHealth to health, so the bar starts at a ratio of 1.
        UIPrimeController.Instance.UpdateBossHealth(currentHealth / health);
        StartCoroutine(FadeIn());
        StartCoroutine(Intro());
    }

    protected override IEnumerator Block()
    {
        // Because block requests run Special, this path never sets isBlocking, so ApplyDamage
        // always takes full damage from it.
        return Special();
    }

    protected override IEnumerator Death() {
        if (!HeroController.Instance.IsDead) {
            // The stored boss position is 1.7 units above the boss's pivot.
            GameController.Instance.bossPosition = transform.position + new Vector3(0f, 1.7f);
            GameController.Instance.BossDead(enemyType);
        }
        return base.Death();
    }

    protected virtual IEnumerator Intro() {
        yield return new WaitForSeconds(actionDelay);
        DialogUI.Instance.Conversation(bossConversation, thumbPicName);
        HeroController.blockAnyAttack = false;
		Debug.Log("blockAnyAttack false");
    }
    
    protected IEnumerator FadeIn() {
        // all mats not skinned behave like a burn, so 1f to 0f unburns
        float progress = 1.0f;
        while (progress > 0f) {
            foreach (Renderer r in renderers) {
                for (int i = 0; i < r.materials.Length; i++) {
                    r.materials[i].SetFloat("_Amount", progress);
                }
            }
            // The value is written before it is decremented, so the first frame shows exactly 1.
            progress -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
