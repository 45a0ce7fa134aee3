/*
 * Drives the player hero from touch input and turns it into moving, blocking, melee attacks and
 * spells, and tracks health and mana for the UI. Update sends touches to ProcessTouches, which
 * picks a short action such as Attack, Block or GoForward. Attacks and hit reactions run through
 * StartWaitAction, which sets attackInProgress and starts a coroutine that returns the hero to
 * Idle when its clip ends. While that flag is set, new attacks and the automatic return to Idle
 * are held back. Melee damage is checked with timed Invoke calls (Strike, WeaponHit,
 * StopHeroAttack) and a static flag on WeaponController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroController : MonoBehaviour
{
    public float health = 100f;
    public float mana = 100f;
    public Animation heroAnimation;
    public Transform healEffect;
    public Transform manaEffect;

    public Transform [] spellEffects;
    public Transform shieldEffect;
    public Transform blockEffect;
    public Transform outlineMarker;
    public AnimationContainer[] animations;
    public CharacterController controller;
    /// <summary>
    /// Enabled by Strike during a swing and disabled again by StopActions.
    /// </summary>
    public Collider [] weaponTriggers;          //Колайдеры оружия

    public float speed;                         //Скорость передвижения по нажатию
    public float backSpeed;
    public float spellCost = 50f;
    public float spellCD = 2f;                  //КД заклинаний

    private Dictionary<string, AnimationContainer> animDict;

    //Временная переменная для различения типа касания на экране
    private float leftTouchTimer = 0f;
    /// <summary>
    /// Seconds a right-side touch has been held; the same 0.2 s split as leftTouchTimer tells a tap
    /// (attack) from a hold (walk forward).
    /// </summary>
    private float rightTouchTimer = 0f;

    /// <summary>
    /// Set on every ProcessTouches call; when touches stop, Update uses it to return to Idle once.
    /// </summary>
    private bool actionInProgress = false;
    /// <summary>
    /// True from StartWaitAction until WaitAction sees the clip end; it blocks new attacks and
    /// spells and keeps damage from interrupting an attack.
    /// </summary>
    private bool attackInProgress = false;

    private bool isBlocking = false;                    //Блокирует ли герой урон        

    private float currentHealth;
    private float currentMana;

    /// <summary>
    /// Counts melee taps so that four Attack calls are followed by one LongAttack.
    /// </summary>
    private int attackCount = 0;
    /// <summary>
    /// Counts down in Update after a spell; CastSpell refuses while it is above zero.
    /// </summary>
    private float spellDelay = 0f;

    private List<Touch> leftTouches = new List<Touch>();
    private List<Touch> rightTouches = new List<Touch>();

    public AudioClip[] attackVoice;
    public AudioClip[] hitVoice;
    public AudioClip[] deathVoice;

    /// <summary>
    /// Touch input is ignored for the first 2 seconds after spawn.
    /// </summary>
    private float startDelay = 2f;

    /// <summary>
    /// Kept so ApplyDamage can stop the running wait coroutine before playing Wounded or Death.
    /// </summary>
    private IEnumerator waitAction;                     //Ответсвенная за ожидание экшн корутина
    public bool goToMenu = true;                        //Переходить ли в меню после смерти

    private Vector3 lastMousePosition;

    public static bool blockAnyAttack = false;          //Сломать блокировку всех атак (нужен для монолога)

    public static HeroController Instance { get; private set; }
    public bool IsDead { get { return (currentHealth <= 0); } }

    /// <summary>
    /// Starts at -1 so the first particle hit after time 0 passes the one-second check in
    /// ApplyParticleDamage.
    /// </summary>
    private float lastPushTime = -1;
    //Активно ли заклинание
    public bool IsSpell
    {
        get
        {
            return isSpell;
        }
        set
        {
            isSpell = value;
        }
    }

    private bool isSword = false;           //Активен ли меч
    //Можно ли разворачивать меч
    public bool IsSword
    {
        get
        {
            return isSword;
        }
        set
        {
            isSword = value;
        }
    }

    //Таймер готовности применения заклинания
    private bool isSpell = false;
    //Создался ли щит блока героя
    public bool IsBlocking { get { return isBlocking; } }

    //Текущее выбранное заклинание
    private int currentSpell = 0;

    //Нижняя точка, которую не трогаем чтобы не мешать кнопкам
    private float lowerPoint;

    private WeaponController weaponController;

    /// <summary>
    /// Singleton: a newer hero destroys the previous instance's whole GameObject and takes its
    /// place.
    /// </summary>
    private void Awake()
    {
        if (Instance)
        {
            Destroy(Instance.gameObject);
        }

        Instance = this;
    }

    void Start()
    {
        // lowerPoint is the screen height minus the height of the HeroProperties widget; touches
        // above it on the left half are ignored in ProcessTouches.
        Bounds rendererBounds = NGUIMath.CalculateRelativeWidgetBounds(HeroProperties.Instance.transform);
        lowerPoint = Screen.height - rendererBounds.size.y;
        audio.volume = StateKeeper.Instance.FXVolume;
        currentHealth = health;
        currentMana = mana;
        blockEffect.gameObject.SetActive(isBlocking);
        if (UIPrimeController.Instance)
        {
            UIPrimeController.Instance.UpdateHealth(currentHealth / health);
            UIPrimeController.Instance.UpdateMana(currentMana / mana);
        }
        // Every clip in each container gets that container's wrap mode and speed, and the
        // container is stored under its name. A repeated container name makes Dictionary.Add
        // throw.
        animDict = new Dictionary<string, AnimationContainer>();
        for (int i = 0; i < animations.Length; i++)
        {
            for (int j = 0; j < animations[i].anims.Length; j++)
            {
                heroAnimation[animations[i].anims[j].name].wrapMode = animations[i].wrapMode;
                heroAnimation[animations[i].anims[j].name].speed = animations[i].animationSpeed;
            }
            animDict.Add(animations[i].name, animations[i]);
        }

        weaponController = this.gameObject.GetComponentInChildren<WeaponController>();

        // Starts the hero in Idle with weapon triggers off.
        StopActions();
    }
    void Update()
    {
        if (startDelay > 0)
        {
            startDelay -= Time.deltaTime;
        }

        if (spellDelay > 0)
        {
            spellDelay -= Time.deltaTime;
        }

        blockEffect.gameObject.SetActive(isBlocking);

        // With no touches, an action that is not a wait-for-animation action ends and the hero
        // goes back to Idle.
        if ((Input.touchCount > 0) && (startDelay <= 0))
        {
            ProcessTouches();
        }
        else if (actionInProgress && !attackInProgress)
        {
            StopActions();
        }

        // Move(0) still applies gravity, so an airborne hero keeps falling.
        if (!controller.isGrounded)
        {
            Move(0f);
        }
    }

    void LateUpdate()
    {
        RaycastHit hit;
        // If anything on frontObjMask lies between the marker and the camera, the hero is drawn
        // with outline materials so it stays visible behind it.
        if (Physics.Linecast(outlineMarker.position, Camera.main.transform.position, out hit, GameController.Instance.frontObjMask))
        {
            MaterialToOutline();
        }
        else
        {
            MaterialToNormal();
        }
    }

    //Сменить герою заклинание
    public void UpdateSpell()
    {
        // Cycles through the effects; with 3 effects the index goes 0, 1, 2, 0.
        currentSpell++;

        if (currentSpell >= spellEffects.Length)
        {
            currentSpell = 0;
        }

        HeroProperties.Instance.ShiftIcons(currentSpell);
    }

    //Перекраска материалов в обычные
    public void MaterialToNormal()
    {
        foreach (var mat in GetComponentsInChildren<MaterialController>())
        {
            mat.ToNormal();
        }
    }

    //Перекраска в outline
    public void MaterialToOutline()
    {
        foreach (var mat in GetComponentsInChildren<MaterialController>())
        {
            mat.ToOutline();
        }
    }

    public void ApplyParticleDamage(float force, float damage)
    {
        // Allows at most one push and damage per second, however many particles hit.
        if(Time.time - lastPushTime > 1){
            lastPushTime = Time.time;
            ApplyForce(force, damage);
        }
    }

    //Вызывается если в героя врезался предмет и оттолкнул
    public void ApplyForce(float force, float power)
    {
        // Pushes along the hero's forward axis for one frame, scaled by deltaTime, before applying
        // the damage.
        Move(force);
        ApplyDamage(power);
    }

    //Герой получает урон
    public void ApplyDamage(float damage)
    {
        // A dead hero takes no more damage, so Death is not started twice.
        if (currentHealth <= 0)
        {
            return;
        }

        //Если блокирует атаку
        if (isBlocking)
        {
            // Blocking takes a fifth of the damage: a 20-point hit costs 4 health.
            currentHealth -= damage / 5f;
            Instantiate(shieldEffect, blockEffect.position, blockEffect.rotation);
        }
        else
        {
            currentHealth -= damage;
        }

        UIPrimeController.Instance.UpdateHealth(currentHealth / health);

        // A living hero that is blocking or attacking keeps its current animation; only the health
        // bar changes.
        if ((isBlocking && currentHealth > 0) || (currentHealth > 0 && attackInProgress))
        {
            return;
        }

        StopCoroutine("Attack");
        StopCoroutine("MoveForward");
        StopCoroutine("MoveBack");
        StopCoroutine("Special");
        StopCoroutine("Wounded");

        //Останавливаем скрипт, чтобы не сбить анимацию получения урона
        //Вызывается только если в этот момент не активна атака и не запущен скрипт блокирования урона
        if (waitAction != null)
        {
            StopCoroutine(waitAction);
            attackInProgress = false;
        }

        // Wounded goes through StartWaitAction, so input attacks are held until the hit clip
        // finishes.
        if (currentHealth > 0)
        {
            StartWaitAction("Wounded");

            audio.clip = hitVoice[Random.Range(0, hitVoice.Length)];
            audio.Play();
        }
        else           //Герой должен умереть
        {
            StopCoroutine("Block");
            isBlocking = false;
            StartWaitAction("Death");

            audio.clip = deathVoice[Random.Range(0, deathVoice.Length)];
            audio.Play();

            // With goToMenu set, the game is stopped and the hero object is removed 5 seconds
            // later, giving the Death clip time to play.
            if (goToMenu)
            {
                GameController.Instance.StopPlay();
                Destroy(gameObject, 5f);
            }
        }
    }

    //Восполнить здоровье
    public void RestoreHealth(float hp)
    {
        currentHealth += hp;

        // Health is capped at the starting health value; the heal effect is parented to the hero
        // so it follows it.
        if (currentHealth > health)
        {
            currentHealth = health;
        }

        UIPrimeController.Instance.UpdateHealth(currentHealth / health);

        var eff = Instantiate(healEffect, transform.position, Quaternion.identity) as Transform;
        eff.parent = transform;
    }

    //Восполнить ману
    public void RestoreMana(float mp)
    {
        // Mana is capped at the starting mana value in the same way.
        currentMana += mp;

        if (currentMana > mana)
        {
            currentMana = mana;
        }

        UIPrimeController.Instance.UpdateMana(currentMana / mana);

        var eff = Instantiate(manaEffect, transform.position, Quaternion.identity) as Transform;
        eff.parent = transform;
    }



    //Передвижение
    private void Move(float goSpeed)
    {
        // Moves only in the x/y plane: y is replaced by gravity and z is zeroed, and the step is
        // scaled by deltaTime.
        var moveDirection = transform.forward * goSpeed;

        moveDirection.y = Physics.gravity.y;
        moveDirection.z = 0;

        controller.Move(moveDirection * Time.deltaTime);
    }

    //Метод, ответсвенный за выключение активных действий и запуск Idle состояния
    private void StopActions()
    {
        foreach (var trigger in weaponTriggers)
        {
            trigger.enabled = false;
        }
        isBlocking = false;
        actionInProgress = false;

        if (!IsDead) { AnimateByName("Idle"); }
    }

    //Идти вперед
    private void GoForward()
    {
        isBlocking = false;

        AnimateByName("MoveForward");
        Move(speed);
    }

    //Назад
    private void GoBack()
    {
        isBlocking = false;

        AnimateByName("MoveBack");
        Move(backSpeed);
    }

    //Блокировка урона
    private void Block()
    {
        isBlocking = true;
        AnimateByName("Block");
    }

    //Атака 
    private void Attack()
    {
        // A press while an attack or hit clip is playing is ignored; the weapon check is scheduled
        // 0.37 s after the swing starts.
        if (attackInProgress) return;

        isBlocking = false;
        StartWaitAction("Attack");

        audio.clip = attackVoice[Random.Range(0, attackVoice.Length)];
        audio.Play();

        //Сброс таймера
        rightTouchTimer = 0;

        StrikeEffect(0.37f);
    }

    //Дальняя атака
    private void LongAttack()
    {
        // Same as Attack but with a longer 0.51 s delay before the weapon check.
        if (attackInProgress) return;

        isBlocking = false;
        StartWaitAction("LongAttack");

        audio.clip = attackVoice[Random.Range(0, attackVoice.Length)];
        audio.Play();

        //Сброс таймера
        rightTouchTimer = 0;

        StrikeEffect(0.51f);
    }

    //Заклинание
    private void CastSpell()
    {
        //Защита ото всех перенажиманий клавиши заклинания
        if (attackInProgress || currentMana < spellCost || spellDelay > 0) { return; }

        //Берем всех врагов в игре на момент 
        EnemyController[] enemies = FindObjectsOfType<EnemyController>();

        // The spell needs at least one enemy and hits only the nearest one, and only if it is
        // within 7.5 units.
        if (enemies.Length <= 0) { return; }

        int indexOfNearest = 0;

        //Цикл для получения минимального расстояния

        float distanceToNearest = Mathf.Infinity;

        for (int i = 0; i < enemies.Length; i++)
        {
            float distance = Vector3.Distance(enemies[i].transform.position, transform.position);

            if (distance < distanceToNearest)
            {
                distanceToNearest = distance;
                indexOfNearest = i;
            }
        }

        if (distanceToNearest > 7.5f) { return; }

        isBlocking = false;

        //Спавним частичку заклинания
        Instantiate(spellEffects[currentSpell], enemies[indexOfNearest].transform.position, Quaternion.identity);

        // With mana 100 and a cost of 50, two casts are possible before mana must be restored.
        currentMana -= spellCost;
        if (UIPrimeController.Instance)
        {
            UIPrimeController.Instance.UpdateMana(currentMana / mana);
        }

        //Функция наносит f урона ближайшему врагу
        enemies[indexOfNearest].ApplyDamage(50f);

        //Сброс таймера
        leftTouchTimer = 0;

        // Starts the cooldown that Update counts down.
        spellDelay = spellCD;
    }

    //Главный метод управления
    void ProcessTouches()
    {
        // While dead, in the idle phase or in a dialogue, input is dropped and the hero is kept in
        // Idle.
        if (IsDead || GameController.Instance.IsIdlePhase || DialogUI.Instance.IsConversation)
        {
            StopActions();
            return;
        }

        actionInProgress = true;

        leftTouches.Clear();
        rightTouches.Clear();

        for (int i = 0; i < Input.touches.Length; i++)
        {
            // Touches in the top band on the left half are skipped. A touch exactly on the
            // vertical midline goes into neither list.
            if (Input.touches[i].position.y > lowerPoint)
            {
                if (Input.touches[i].position.x < Screen.width * 0.5f)
                {
                    continue;
                }
            }

            if (Input.touches[i].position.x > Screen.width * 0.5f)
            {
                rightTouches.Add(Input.touches[i]);
            }
            else if (Input.touches[i].position.x < Screen.width * 0.5f)
            {
                leftTouches.Add(Input.touches[i]);
            }
        }
        // Touches on both halves mean block. Otherwise only the first touch of a side counts:
        // within 0.2 s, a stationary double tap on the left casts a spell and a stationary touch
        // on the right attacks. After 0.2 s, a moving touch walks back on the left or forward on
        // the right.
        if (leftTouches.Count > 0)
        {
            if (rightTouches.Count > 0)
            {
                Block();
            }
            else if (leftTouches[0].phase == TouchPhase.Began)
            {
                leftTouchTimer = 0f;
            }
            else
            {
                leftTouchTimer += Time.deltaTime;

                if (leftTouchTimer <= 0.2f)
                {
                    if (leftTouches[0].phase == TouchPhase.Stationary)
                    {
                        if (blockAnyAttack) { return; }

                        if (leftTouches[0].tapCount >= 2)
                        {
                            CastSpell();
                        }
                    }
                }
                else if (leftTouchTimer > 0.2f)
                {
                    if ((leftTouches[0].phase != TouchPhase.Stationary) && (leftTouches[0].phase != TouchPhase.Ended))
                    {
                        GoBack();
                    }
                }
            }
        }
        else if (rightTouches.Count > 0)
        {
            if (rightTouches[0].phase == TouchPhase.Began)
            {
                rightTouchTimer = 0f;
            }
            else
            {
                rightTouchTimer += Time.deltaTime;

                if (rightTouchTimer <= 0.2)
                {
                    if (rightTouches[0].phase == TouchPhase.Stationary)
                    {
                        if (blockAnyAttack) { return; }

                        // The counter advances on every qualifying frame, even when Attack returns
                        // early; the pattern is four Attacks, then a LongAttack at count 4, after
                        // which the count wraps to 0.
                        if (attackCount < 4)
                        {
                            Attack();
                        }
                        else
                        {
                            LongAttack();
                        }

                        attackCount++;
                        if (attackCount > 4)
                        {
                            attackCount = 0;
                        }
                    }
                }
                else if (rightTouchTimer > 0.2f)
                {
                    if ((rightTouches[0].phase != TouchPhase.Stationary) && (rightTouches[0].phase != TouchPhase.Ended))
                    {
                        GoForward();
                    }
                }
            }
        }

    }

    //Корутина для асинхронного ожидания
    private IEnumerator WaitAction(string name, int id)
    {
        // Polls until the randomly chosen clip of that container stops playing, then clears
        // attackInProgress and goes back to Idle.
        while (heroAnimation.IsPlaying(animDict[name].anims[id].name))
        {
            yield return new WaitForEndOfFrame();
        }

        attackInProgress = false;
        StopActions();
    }

    //Проверка анимации в AnimationContainer и применение 
    int AnimateByName(string animName)
    {
        // Picks a random clip from the named container and crossfades to it, returning its index
        // so WaitAction can watch it; an unknown name makes the dictionary lookup throw.
        if (animDict[animName].anims.Length <= 0)
        {
            return -1;
        }

        int randID = Random.Range(0, animDict[animName].anims.Length);

        heroAnimation.CrossFade(animDict[animName].anims[randID].name);

        return randID;
    }

    /// <summary>
    /// The coroutine is stored in waitAction before it starts so ApplyDamage can stop it.
    /// </summary>
    void StartWaitAction(string animName)
    {
        attackInProgress = true;
        int randID = AnimateByName(animName);
        waitAction = WaitAction(animName, randID);

        StartCoroutine(waitAction);
    }

    void StrikeEffect(float delayTime)
    {
        Invoke("Strike", delayTime);
    }

    // Таймерная функция отключения атаки
    private void StopHeroAttack()
    {
        WeaponController.heroAttack = false;
    }

    // Новая функция Страйка оружия
    void WeaponHit()
    {
        // The nearest-enemy check runs only if the flag is still set after the 0.1 s wait, and
        // clears the flag so it runs once per strike.
        if (WeaponController.heroAttack == true)
        {
            WeaponController.heroAttack = false;
            StartCoroutine("FindEnemyAndAttack");
        }
    }

    void Strike()
    {
        // Raises the shared attack flag and enables weapon colliders. Any pending flag reset is
        // cancelled, the hit check runs 0.1 s later and the flag is cleared after 1 s.
        WeaponController.heroAttack = true;

        foreach (var trigger in weaponTriggers)
        {
            trigger.enabled = true;
        }

        // Страйк через 0.1 сек после отработки основных функций
        CancelInvoke("StopHeroAttack");
        Invoke("WeaponHit", 0.1f);
        Invoke("StopHeroAttack", 1f);
    }

    /// <summary>
    /// The method has no yield statements, so its body runs as soon as it is called and it returns
    /// null.
    /// </summary>
    IEnumerator FindEnemyAndAttack()
    {
        EnemyController[] enemies = FindObjectsOfType<EnemyController>();

        if (enemies.Length <= 0) { return null; }

        int indexOfNearest = 0;

        //Цикл для получения минимального расстояния
        float distanceToNearest = Mathf.Infinity;

        for (int i = 0; i < enemies.Length; i++)
        {
            float distance = Vector3.Distance(enemies[i].transform.position, transform.position);

            if (distance < distanceToNearest)
            {
                distanceToNearest = distance;
                indexOfNearest = i;
            }
        }

        CapsuleCollider capsule = enemies[indexOfNearest].gameObject.GetComponent<CapsuleCollider>();
        // Subtracts 60% of the enemy's capsule radius. At a distance of 3 with radius 1 this gives
        // 2.4, which is under 2.5, so the hit effect is shown.
        distanceToNearest = distanceToNearest - capsule.radius * 0.6f;

        if (distanceToNearest < 2.5f)
        {
            weaponController.ShowHitEffectGameObject(enemies[indexOfNearest].gameObject);
        }

        return null;
    }
}
