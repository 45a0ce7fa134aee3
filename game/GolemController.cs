/*
 * Replaces the whole death sequence. It spawns golemDeathPrefab, disables the colliders and hides
 * every renderer, plays a death voice, and awards score whatever the enemyType. After 2 s it
 * clears the score and boss HUD and destroys the object without the corpse decay or a boss report.
 */
using System.Collections;
using UnityEngine;

public class GolemController : TrollController {
    public Transform golemDeathPrefab;
    
    protected override IEnumerator Death() {
		GameController.Instance.Enemies.Remove(transform);
        Instantiate(golemDeathPrefab, transform.position, transform.rotation);

        GetComponent<CapsuleCollider>().enabled = false;
        GetComponent<CharacterController>().enabled = false;

        foreach (Renderer r in renderers) {
            r.enabled = false;
        }
        // This needs at least one death voice clip and an FS_ShadowSimple child.
        audio.clip = deathVoice[Random.Range(0, deathVoice.Length)];
        audio.Play();

        GameController.Instance.AddScore(enemyRewardScore);
        if (scoreHUDText) {
            scoreHUDText.Add("+" + enemyRewardScore, Color.red, 0f);
        }
        GetComponentInChildren<FS_ShadowSimple>().enabled = false;
        yield return new WaitForSeconds(2);
        UIPrimeController.Instance.UnhookEnemyFromScore();
        UIPrimeController.Instance.DisableBossHUD();
        GameController.Instance.Enemies.Remove(transform);
        Destroy(gameObject);
    }
}
