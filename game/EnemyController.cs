/*
 * The base AI for melee enemies. Start sets animation layers, goes idle, and starts the coroutine
 * named by initAction. Each Update counts down currentDelay. Once that delay has run out and no
 * action is in progress, Update picks a random action, unless the hero or this enemy is dead, the
 * game is in its idle phase, or a conversation is open. Actions are coroutines started by name so
 * ApplyDamage can stop them by name, and most end in StopActions, which frees the AI for the next
 * pick. Damage leads to Wounded or Death, and Death ends in DecayCorpse.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class EnemyController : NPCController {

    public float health = 50.0f;
    public EnemyType enemyType;
    public int enemyRewardScore;
    public string initAction;
    public LayerMask frontObjMask;
    public Collider[] weaponTriggers;
    public float backSpeed;
    public Transform scoreHolder;
    public Transform outlineMarker;
    public HUDText scoreHUDText;
    public float weaponColliderDelay;
    /// <summary>
    /// This countdown runs before the weapon colliders switch on in Attack. It starts at 0, so the
    /// first attack waits a single frame.
    /// </summary>
    private float currentWeaponColliderDelay;
    
    public AudioClip[] attackVoice;
    public AudioClip[] hitVoice;
    public AudioClip[] deathVoice;

    /// <summary>
    /// While actionInProgress is true, Update picks no new action; RemoveBattleEffect is what
    /// clears it.
    /// </summary>
    protected bool actionInProgress;
    protected float currentDelay;
    public float currentHealth;
    protected bool isBlocking;
    protected BattleAction battleAction;
    /// <summary>
    /// Tracks the current material state so the two switch methods touch the MaterialControllers
    /// only when the state changes.
    /// </summary>
    private bool isNormalMaterial = true;
    private FS_ShadowSimple shadowSimple;
    private CapsuleCollider bodyCollider;

    protected override void Start() {
        shadowSimple = GetComponentInChildren<FS_ShadowSimple>();
		base.Start();
		UpdateAnimationLayers();
        StopActions(true);
        currentDelay = actionDelay;
        // StopActions has just cleared the flag, so it is set again to keep Update from picking
        // actions until something clears it.
        actionInProgress = true;
        // initAction must name a coroutine method of this object, because it is started by string.
        StartCoroutine(initAction);
        currentHealth = health;
        
        bodyCollider = GetComponent<CapsuleCollider>();
        // This fixed radius replaces whatever value the collider had.
        bodyCollider.radius = .55f;
        
        if (UIPrimeController.Instance) {
            scoreHUDText = UIPrimeController.Instance.scorePointsPanel.GetComponentInChildren<HUDText>();
            UIPrimeController.Instance.HookNewEnemyToScore(scoreHolder);
        }
    }

    protected virtual void Update() {
        if(!controller.isGrounded){
           Move(0);
        }

        // The delay keeps counting down even while an action runs. With actionDelay 2 and a 0.5 s
        // attack, the next pick still waits the full 2 s. MoveForward and MoveBack also rely on
        // this countdown to end.
        if (currentDelay > 0f || actionInProgress) {
            currentDelay -= Time.deltaTime;
            return;
        }
        if (HeroController.Instance.IsDead || currentHealth <= 0f || GameController.Instance.IsIdlePhase || DialogUI.Instance.IsConversation) {
            return;
        }
        RaycastHit hit;
        // If anything in frontObjMask lies between the camera and outlineMarker, the enemy
        // switches to its outline materials.
        if (Physics.Linecast(Camera.main.transform.position, outlineMarker.position, out hit, frontObjMask)) {
            MaterialToOutline();
        } else {
            MaterialToNormal();
        }
        GenerateAction();
    }

    public void MaterialToNormal() {
        if (isNormalMaterial) return;
        isNormalMaterial = true;
        foreach (MaterialController mc in GetComponentsInChildren<MaterialController>()) {
            mc.ToNormal();
        }
    }
    public void MaterialToOutline() {
        if (!isNormalMaterial) return;
        isNormalMaterial = false;
        foreach (MaterialController mc in GetComponentsInChildren<MaterialController>()) {
            mc.ToOutline();
        }
    }

    public virtual void ApplyDamage(float damage) {
        // A dead enemy ignores further damage. While blocking, damage is cut to a fifth, so 10
        // becomes 2.
        if (currentHealth <= 0) return;
        if (isBlocking) {
            currentHealth -= (damage / 5f);
        } else {
            currentHealth -= damage;
        }
        if (enemyType == EnemyType.BOSS || enemyType == EnemyType.FINAL_BOSS) {
            UIPrimeController.Instance.UpdateBossHealth(currentHealth / health);
        }
        // Stopping by name works because GenerateAction starts these coroutines by string.
        StopCoroutine("Attack");
        StopCoroutine("Block");
        StopCoroutine("MoveForward");
        StopCoroutine("MoveBack");
        StopCoroutine("Special");
        // This clears actionInProgress, so after a hit the AI resumes once currentDelay has run
        // out.
        RemoveBattleEffect();

        if (currentHealth > 0) {
            StartCoroutine("Wounded");
        } else {
            StartCoroutine("Death");
        }
    }

    protected void RemoveBattleEffect() {
        foreach (Collider c in weaponTriggers) {
            c.enabled = false;
        }
        isBlocking = false;
        actionInProgress = false;
    }

    /// <summary>
    /// With isIdle false, the animation follows the current battleAction, so a movement clip keeps
    /// playing instead of switching to Idle.
    /// </summary>
    protected void StopActions(bool isIdle) {
        RemoveBattleEffect();
        anim.Stop();
        if (isIdle) {
            battleAction = BattleAction.IDLE;
            AnimateByName("Idle");
        } else {
            switch (battleAction) {
                case BattleAction.ADVANCE:
                    AnimateByName("MoveForward");
                    break;
                case BattleAction.RETREAT:
                    AnimateByName("MoveBack");
                    break;
                default:
                    AnimateByName("Idle");
                    break;
            }
        }
    }

    protected void GenerateAction() {
        // Each action gets a fresh actionDelay window, and the move coroutines run for exactly
        // that window.
        currentDelay = actionDelay;
        actionInProgress = true;

        battleAction = BattleAction.ATTACK;
        // Rolls from 0 to 10 retreat, 10 to 20 advance, 20 to 30 block, and 30 to 40 use the
        // special; everything from 40 up attacks, which is 60%. For example, a roll of 35 gives
        // SPECIAL.
        float roll = Random.Range(0f, 100f);
        if (roll < 10f) {
            battleAction = BattleAction.RETREAT;
        } else if (roll < 20f) {
            battleAction = BattleAction.ADVANCE;
        } else if (roll < 30f) {
            battleAction = BattleAction.BLOCK;
        } else if (roll < 40f) {
            battleAction = BattleAction.SPECIAL;
        }

        switch (battleAction) {
            case BattleAction.ATTACK:
                StartCoroutine("Attack"); 
                break;
            case BattleAction.SPECIAL: 
                StartCoroutine("Special"); 
                break;
            case BattleAction.BLOCK:
                StartCoroutine("Block");
                break;
            case BattleAction.ADVANCE:
                StartCoroutine("MoveForward");
                break;
            case BattleAction.RETREAT:
                StartCoroutine("MoveBack"); 
                break;
            default:
                break;
        }
    }

    protected virtual IEnumerator Idle() {
        AnimateByName("Idle");
        yield return new WaitForSeconds(actionDelay);
        StopActions(true);
    }

    protected virtual IEnumerator Attack() {
        string attack = "Attack";
        int id = AnimateByName(attack);
        if (attackVoice.Length > 0) {
            audio.clip = attackVoice[Random.Range(0, attackVoice.Length)];
            audio.Play();
        }
        // Only the first collider waits, because after the loop the countdown is negative and the
        // others switch on in the same frame.
        foreach (Collider c in weaponTriggers) {
            while (currentWeaponColliderDelay >= 0f) {
				currentWeaponColliderDelay -= Time.deltaTime;
				yield return null;
			}
			c.enabled = true;
        }
		// The countdown is reset so the next attack waits weaponColliderDelay before its first
		// collider switches on.
		currentWeaponColliderDelay = weaponColliderDelay;
		
        while (anim.IsPlaying(animDict[attack].anims[id].name)) {
            yield return new WaitForEndOfFrame();
        }
        StopActions(true);
    }

    protected virtual IEnumerator Special() {
        StopActions(true);
        yield break;
    }

    protected virtual IEnumerator Block() {
        // Blocking counts only when AnimateByName returns a non-negative id, and it lasts 2 s.
        isBlocking = AnimateByName("Block") >= 0;
        yield return new WaitForSeconds(2.0f);
        StopActions(true);
    }

    protected virtual IEnumerator Wounded() {
        AnimateByName("Wounded");
        if (hitVoice.Length > 0) {
            audio.clip = hitVoice[Random.Range(0, hitVoice.Length)];
            audio.Play();
        }
        // Wounded does not call StopActions, since ApplyDamage has already cleared
        // actionInProgress.
        yield return new WaitForEndOfFrame();
    }

    protected virtual IEnumerator Death() {
        // Removing the enemy first means code that reads Enemies, such as the archer's targeting,
        // no longer sees it.
        GameController.Instance.Enemies.Remove(transform);
        MaterialToNormal();

        // Both colliders are disabled so the corpse can no longer be hit or block movement.
        GetComponent<CapsuleCollider>().enabled = false;
        GetComponent<CharacterController>().enabled = false;
        anim.Stop();
        int deathId = AnimateByName("Death"); 

        if (deathVoice.Length > 0) {
            audio.clip = deathVoice[Random.Range(0, deathVoice.Length)];
            audio.Play();
        }
        
        // A FINAL_BOSS awards no score here.
        if (enemyType != EnemyType.FINAL_BOSS) {
            GameController.Instance.AddScore(enemyRewardScore);
            if (scoreHUDText) {
                scoreHUDText.Add("+" + enemyRewardScore, Color.red, 0f);
            }
        }
        // The code waits for the death clip before unhooking the score display, hiding the boss
        // HUD and starting the decay.
        yield return new WaitForSeconds(animDict["Death"].anims[deathId].length);
        UIPrimeController.Instance.UnhookEnemyFromScore();
        UIPrimeController.Instance.DisableBossHUD();
        if (shadowSimple != null) {
            GetComponentInChildren<FS_ShadowSimple>().enabled = false;
        }
        StartCoroutine(DecayCorpse());
    }

    protected virtual IEnumerator MoveForward() {
        // Advancing is skipped within 3 units of the hero and retreating at 4 or more, so between
        // 3 and 4 either move is allowed.
        if (Vector3.Distance(HeroController.Instance.transform.position, transform.position) < 3) {
            StopActions(true);
            yield break;
        }
        AnimateByName("MoveForward");

        // The enemy keeps moving until Update's countdown of currentDelay reaches 0.
        while(currentDelay > 0f) {
            Move(forwardSpeed);
            if (battleAction != BattleAction.ADVANCE) {
                battleAction = BattleAction.ADVANCE;
                AnimateByName("MoveForward");
            }
            yield return new WaitForEndOfFrame();
        }
        StopActions(true);
    }

    protected virtual IEnumerator MoveBack() {
        if (Vector3.Distance(HeroController.Instance.transform.position, transform.position) >= 4f) {
            StopActions(true);
            yield break;
        }
        AnimateByName("MoveBack");
        while(currentDelay > 0f) {
            Move(backSpeed);
            if (battleAction != BattleAction.RETREAT) {
                battleAction = BattleAction.RETREAT;
                AnimateByName("MoveBack");
            }
            yield return new WaitForEndOfFrame();
        }
        StopActions(true);
    }

    protected IEnumerator DecayCorpse() {
        float decayProgress = 0f;
        // The burn runs until the value passes 1, which takes about one second, and then the
        // object is destroyed.
        while (decayProgress <= 1f) {
            foreach (Renderer r in renderers) {
                for (int i = 0; i < r.materials.Length; i++) {
                    r.materials[i].SetFloat("_Amount", decayProgress);
                }
            }
            decayProgress += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Left empty so enemies do not start path following.
    /// </summary>
    protected override void StartPath() {}

    /// <summary>
    /// Movement clips go on layer 0 and Attack and Wounded on layer 1, so in Unity's layered
    /// Animation the attack and hit clips take precedence over movement.
    /// </summary>
    private void UpdateAnimationLayers() {
        UpdateAnimationLayersByName("Idle", 0);
        UpdateAnimationLayersByName("MoveForward", 0);
        UpdateAnimationLayersByName("MoveBack", 0); 
        UpdateAnimationLayersByName("Attack", 1); 
        UpdateAnimationLayersByName("Wounded", 1);
    }

    private void UpdateAnimationLayersByName(string name, int layer) {   
        for (int i = 0; i < animDict[name].anims.Length; i++) {
            anim[animDict[name].anims[i].name].layer = layer;
        }
    }
}
