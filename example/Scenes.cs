// The scenes of the game, built in code as Unity would load them from its scene files: objects,
// components, field values, prefabs, clips, layers and tags. No game logic lives here.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PigeonCoopToolkit.Effects.Trails;

/// <summary>
/// Every build method here only creates objects and sets fields. Prefabs come from Host.MakePrefab,
/// and names tie the parts together: paths, layers, sprite names and clip names.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        for (int level = 1; level <= 4; level++)
        {
            // A C# for loop shares one variable across iterations, so each lambda copies its own
            // level. Without the copy, every scene would build Level(5).
            int n = level;
            Host.RegisterScene("Level" + n, () => Level(n));
        }
        Host.RegisterScene("MainMenu", () => { });
        Host.RegisterScene("Intro", Intro);
        Host.RegisterScene("Outro", Outro);
    }

    // ---------------------------------------------------------------- levels

    static void Level(int n)
    {
        // The layers are added before any NameToLayer or GetMask call below, so those calls can
        // resolve these names.
        Host.AddLayer(8, "Player");
        Host.AddLayer(9, "Enemy");
        Host.AddLayer(10, "FrontObj");

        // The camera waits behind the hero on -z; its fly-in goes out over the level and back.
        Vector3 camPos = new Vector3(2.25f, 2.5f, -9f);
        // The path begins and ends at the camera's own position, so the fly-in returns to where it
        // started.
        Path("CameraFlyIn", camPos, new Vector3(15f, 7f, -18f), new Vector3(35f, 9f, -14f), new Vector3(15f, 5f, -12f), camPos);
        // The camera is tilted 6 degrees down about x.
        var cam = Obj("Main Camera", null, camPos, Quaternion.Euler(6f, 0f, 0f));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // The camera's path name must match the name given to Path above.
        Add<CameraController>(cam, c => c.path = "CameraFlyIn");

        // One sparks prefab serves as the hit effect for the hero's weapon, every enemy weapon and
        // the archer's arrow.
        Transform sparks = Fx("HitSparks", 0.5f);
        Hero(sparks);

        var gc = Add<GameController>(Obj("GameController"), g =>
        {
            // The Werewolf entry is its spawner's prefab, not the werewolf itself. firstEnemyId 0
            // names index 0 of this array, the Skeleton.
            g.enemyPrefabs = new[]
            {
                Enemy<EnemyController>("Skeleton", 50f, 10, 10f, sparks).transform,
                Enemy<DarkKnightController>("DarkKnight", 70f, 15, 12f, sparks).transform,
                Enemy<OgreController>("Ogre", 100f, 25, 15f, sparks, EnemyType.BIG, e => e.screamSound = Clip("OgreScream")).transform,
                Enemy<TrollController>("Troll", 100f, 25, 15f, sparks, EnemyType.BIG, e => e.screamSound = Clip("TrollScream")).transform,
                Enemy<GolemController>("Golem", 120f, 30, 18f, sparks, EnemyType.BIG, e => e.golemDeathPrefab = GolemFx("GolemRubble", 2f, true, null)).transform,
                Enemy<DragonideController>("Dragonide", 60f, 20, 12f, sparks, EnemyType.SMALL, e => e.jumpSound = Clip("DragonideJump")).transform,
                Spawner(Enemy<WerewolfController>("Werewolf", 80f, 20, 14f, sparks, EnemyType.SMALL, e => e.screamSound = Clip("WerewolfHowl")).transform),
            };
            g.randomFirstEnemyId = false;
            g.firstEnemyId = 0;
            // The Potion calls build objects at the origin, and Prefab turns them into prefabs.
            g.npcPrefab = Archer(sparks);
            g.healthPotionPrefab = Prefab(Potion(PotionType.HEALTH, Vector3.zero));
            g.manaPotionPrefab = Prefab(Potion(PotionType.MANA, Vector3.zero));
            g.bossPrefab = Boss(n, sparks).transform;
            // The music clip name follows the level, for example "Level3Music".
            g.regularMusic = Clip("Level" + n + "Music", 120f);
            g.bossMusic = Clip("BossMusic", 120f);
            g.victoryMusic = Clip("VictoryMusic", 10f);
            g.frontObjMask = LayerMask.GetMask("FrontObj");
        });
        Audio(gc.gameObject);
        // Only the last level gets the explosion object. Its particle child starts inactive.
        if (n == 4)
        {
            var boom = Obj("LastExplosion");
            Audio(boom, "BigExplosion", 4f);
            var flash = Obj("Explosion", boom.transform);
            flash.AddComponent<ParticleSystem>();
            flash.SetActive(false);
            gc.explosionForLastLevel = Add<LastExplosion>(boom, l => l.explosion = flash);
        }

        // Along the way: potions, the sword, scenery in front, the boss trigger, a villager behind.
        Potion(PotionType.HEALTH, new Vector3(22f, 0f, 0f));
        Potion(PotionType.MANA, new Vector3(24f, 0f, 0f));
        Excalibur(new Vector3(12f, 0f, 0f));
        var pillar = Obj("Pillar", null, new Vector3(30f, 0f, -4f));
        // The pillar sits between the hero and the camera (z = -4, camera at -9). It is on
        // FrontObj, the layer named in the GameController's and each enemy's frontObjMask.
        pillar.layer = LayerMask.NameToLayer("FrontObj");
        // The solid box is 3 by 8 by 1 with its centre 4 up, so it rises from the ground to 8.
        Box(pillar, new Vector3(3f, 8f, 1f), new Vector3(0f, 4f, 0f), false);
        var trigger = Obj("BossTrigger", null, new Vector3(45f, 0f, 0f));
        Box(trigger, new Vector3(1f, 4f, 4f), new Vector3(0f, 2f, 0f), true);
        // Boss type uses the same rule as Boss(): FINAL_BOSS on level 4, otherwise BOSS.
        Add<BossTrigger>(trigger, b => b.bossType = n == 4 ? EnemyType.FINAL_BOSS : EnemyType.BOSS);
        Villager();

        // The HUD is built after the world, and the hero panel and dialog are its children.
        var hud = Hud();
        HeroPanel(hud.transform);
        Dialog(hud.transform);
    }

    static void Hero(Transform sparks)
    {
        // A 90-degree turn about y points the hero's forward (+z) along +x, toward the boss
        // trigger.
        var go = Obj("Hero", null, Vector3.zero, Quaternion.Euler(0f, 90f, 0f));
        go.layer = LayerMask.NameToLayer("Player");
        go.tag = "Player";
        var h = go.AddComponent<HeroController>();
        h.animations = Anims(go, ("Idle", 2f), ("MoveForward", 1f), ("MoveBack", 1f), ("Block", 1f),
            ("Attack", 0.7f), ("LongAttack", 1f), ("Wounded", 0.5f), ("Death", 2f));
        // Anims added this Animation; World() reads its playing clips.
        h.heroAnimation = go.GetComponent<Animation>();
        // The hero keeps its character controller. Enemies discard theirs.
        h.controller = Cc(go);
        Audio(go);
        h.attackVoice = Clips("HeroAttack1", "HeroAttack2");
        h.hitVoice = Clips("HeroHit");
        h.deathVoice = Clips("HeroDeath");
        h.speed = 4f;
        h.backSpeed = -3f;
        // The hero has one centred weapon aimed at the Enemy layer: 20 damage, reaching 1.5 ahead.
        h.weaponTriggers = new[] { Weapon(go, "Enemy", 20f, sparks, 0f, 1.5f, true) };
        // The block effect starts inactive.
        var shield = Obj("BlockEffect", go.transform, new Vector3(0f, 1f, 0.6f));
        shield.AddComponent<ShieldAnimation>();
        shield.SetActive(false);
        h.blockEffect = shield.transform;
        h.outlineMarker = Obj("OutlineMarker", go.transform, new Vector3(0f, 1.5f, 0f)).transform;
        Body(go.transform, "Knight");
        h.shieldEffect = Fx("ShieldSpark", 0.5f);
        h.healEffect = Aura("HealAura");
        h.manaEffect = Aura("ManaAura");
        // The spell order is Fireball, then Lightning, the same order as the icons in HeroPanel.
        h.spellEffects = new[] { Fx("Fireball", 1.5f, "FireballSound"), Fx("Lightning", 1.5f, "LightningSound") };
    }

    // Every enemy: clips, body colliders, voices, weapon triggers, markers, body, shadow.
    static T Enemy<T>(string name, float health, int reward, float damage, Transform sparks,
        EnemyType type = EnemyType.SMALL, System.Action<T> set = null, int hands = 1) where T : EnemyController
    {
        // The object is configured fully, including `set`, before it is made a prefab at the end.
        // A type's overrides therefore reach the prefab.
        var go = Obj(name);
        go.layer = LayerMask.NameToLayer("Enemy");
        go.tag = "Enemy";
        var e = go.AddComponent<T>();
        e.animations = Anims(go, ("Idle", 2f), ("MoveForward", 1f), ("MoveBack", 1f), ("Block", 1f),
            ("Attack", 1f), ("Special", 1.5f), ("Wounded", 0.5f), ("Death", 1.5f));
        e.anim = go.GetComponent<Animation>();
        Cc(go);
        // The hit capsule has radius 0.55, slightly wider than the 0.5 controller. Its centre is 1
        // up with height 2, so it spans from the feet to 2.
        var body = go.AddComponent<CapsuleCollider>();
        body.radius = 0.55f;
        body.height = 2f;
        body.center = Vector3.up;
        Audio(go);
        // With one hand the weapon is centred. With two (only the Ghost), the weapons sit at x =
        // -0.5 and +0.5. Every enemy weapon aims at the Player layer and reaches 2.2.
        e.weaponTriggers = Enumerable.Range(0, hands)
            .Select(i => Weapon(go, "Player", damage, sparks, hands == 1 ? 0f : i - 0.5f, 2.2f, false)).ToArray();
        e.outlineMarker = Obj("OutlineMarker", go.transform, new Vector3(0f, 1.5f, 0f)).transform;
        e.scoreHolder = Obj("ScoreHolder", go.transform, new Vector3(0f, 2.5f, 0f)).transform;
        Body(go.transform, name);
        Obj("Shadow", go.transform).AddComponent<FS_ShadowSimple>();
        e.health = health;
        e.enemyRewardScore = reward;
        e.enemyType = type;
        // "Idle" names one of the containers Anims built above.
        e.initAction = "Idle";
        e.frontObjMask = LayerMask.GetMask("FrontObj");
        e.forwardSpeed = 2f;
        e.backSpeed = -1.5f;
        e.actionDelay = 1.5f;
        e.weaponColliderDelay = 0.3f;
        // Voice clip names come from the enemy's name, for example "SkeletonAttack".
        e.attackVoice = Clips(name + "Attack");
        e.hitVoice = Clips(name + "Hit");
        e.deathVoice = Clips(name + "Death");
        set?.Invoke(e);
        Host.MakePrefab(go);
        return e;
    }

    static BossController Boss(int level, Transform sparks)
    {
        // Any level other than 1 to 3 falls to the default case and gets the Ghost.
        EnemyType type = level == 4 ? EnemyType.FINAL_BOSS : EnemyType.BOSS;
        BossController boss;
        switch (level)
        {
            case 1: boss = Enemy<DemonController>("Demon", 200f, 100, 20f, sparks, type); break;
            case 2: boss = Enemy<FemaleWarriorController>("FemaleWarrior", 200f, 100, 18f, sparks, type, b => b.specialSound = Clip("WarriorSpin")); break;
            case 3: boss = Enemy<BossController>("BlackKnight", 250f, 120, 20f, sparks, type); break;
            default:
                boss = Enemy<GhostController>("Ghost", 300f, 0, 15f, sparks, type, g =>
                {
                    g.forceAttack = Quake("GhostForceAttack", 5f, 30f, 8f);
                    g.directAttack = Quake("GhostDirectAttack", 2f, 20f, 3f);
                    g.deathEffect = Fx("GhostDeath", 2f, "GhostScream");
                }, 2);
                break;
        }
        // The pic name uses the object's name, for example "DemonFace". It must match one of the
        // sprites in Dialog, or the boss's lines show no picture.
        boss.thumbPicName = boss.name + "Face";
        // In each line, false means the boss speaks and true means the hero speaks. Every boss
        // gets the same three lines.
        boss.bossConversation = Lines((false, "So you came this far, knight."), (true, "And no further for you."), (false, "We shall see!"));
        return boss;
    }

    // The Ghost's earthquakes: particles with a collider, damage by the hero's distance.
    static Transform Quake(string name, float force, float damage, float size)
    {
        // The trigger is a square of `size` on each side and 2 tall, raised 1 so it sits on the
        // ground. The Ghost's force attack is 8 wide with 30 damage; the direct attack is 3 wide
        // with 20 damage.
        var fx = Fx(name, 1f, "Quake");
        Box(fx.gameObject, new Vector3(size, 2f, size), Vector3.up, true);
        Add<EarthQuakeHit>(fx.gameObject, q => { q.force = force; q.damage = damage; });
        return fx;
    }

    // A spawner prefab that shows its effect, then brings the (Enemy-tagged) werewolf.
    static Transform Spawner(Transform npc)
    {
        // The prefab name follows the NPC's name, for example "WerewolfSpawner".
        var go = Obj(npc.name + "Spawner");
        Add<NPCSpawner>(go, s =>
        {
            s.npcToSpawn = npc;
            s.spawnEffect = GolemFx("SummonCircle", 2.5f, false, "SummonSound");
            s.spawnDelay = 1.5f;
            s.distanceDelta = 10f;
        });
        return Prefab(go);
    }

    static Transform GolemFx(string name, float lifeTime, bool dissolve, string sound)
    {
        var go = Obj(name);
        // The rubble dissolves; the summon circle does not.
        Add<GolemEffect>(go, g => { g.lifeTime = lifeTime; g.dissolve = dissolve; });
        if (sound != null) Audio(go, sound);
        Body(go.transform, name, false);
        return Prefab(go);
    }

    static Transform Archer(Transform sparks)
    {
        var go = Obj("Archer");
        var a = go.AddComponent<ArcherController>();
        // The archer has only four clips: no Wounded or Death.
        a.animations = Anims(go, ("Idle", 2f), ("MoveForward", 1f), ("Attack", 1.2f), ("Block", 1f));
        a.anim = go.GetComponent<Animation>();
        Cc(go);
        Audio(go, "BowShot");
        // The archer's body is its only listed renderer, with no outline material.
        a.renderers = new[] { Body(go.transform, "Archer", false) };
        a.forwardSpeed = 4f;
        a.actionDelay = 1.5f;
        a.lifeTime = 60f;
        a.alwaysHits = true;
        a.picName = "ArcherFace";
        a.conversation = Lines((false, "Knight! I will cover you with my arrows."), (true, "Stay behind me, then."), (false, "Go, I am right here."));
        a.despawnEffect = Fx("ArcherDespawn", 1f);

        var arrow = Obj("Arrow");
        // The arrow hits only the Enemy layer for 15 damage, with the shared sparks on impact.
        Add<ProjectileController>(arrow, p =>
        {
            p.speed = 25f;
            p.damage = 15f;
            p.afterHitLifeTime = 1f;
            p.mask = LayerMask.GetMask("Enemy");
            p.hitPrefab = sparks;
        });
        Audio(arrow, "ArrowHit");
        arrow.AddComponent<TrailRenderer_Base>();
        var glow = Obj("Glow", arrow.transform);
        glow.AddComponent<ParticleSystem>();
        glow.AddComponent<Renderer>();
        a.projectile = Prefab(arrow);
        return Prefab(go);
    }

    /// <summary>
    /// This returns the placed scene object. Callers that want a prefab wrap it in Prefab.
    /// </summary>
    static GameObject Potion(PotionType type, Vector3 position)
    {
        var go = Obj(type == PotionType.HEALTH ? "HealthPotion" : "ManaPotion", null, position);
        // The potion's trigger box is 0.6 by 0.8 by 0.6, raised 0.4 so it rests on the ground.
        Box(go, new Vector3(0.6f, 0.8f, 0.6f), new Vector3(0f, 0.4f, 0f), true);
        Add<Potion>(go, p => { p.potionType = type; p.restorePoints = 50f; });
        Audio(go, "PotionDrink");
        Obj("Bottle", go.transform, new Vector3(0f, 0.4f, 0f)).AddComponent<Renderer>();
        return go;
    }

    static void Excalibur(Vector3 position)
    {
        var go = Obj("ExcaliburContainer", null, position);
        Box(go, new Vector3(1f, 2f, 1f), Vector3.up, true);
        var sword = Obj("Excalibur", go.transform, Vector3.up);
        sword.AddComponent<Renderer>();
        // The take effect removes itself 2 seconds after it appears.
        var take = Obj("SwordTakeEffect");
        Audio(take, "SwordTake");
        Add<destroyThisTimed>(take, d => d.destroyTime = 2f);
        Add<ExcaliburContainer>(go, e => { e.swordObject = sword.transform; e.takeEffect = Prefab(take); });
    }

    static void Villager()
    {
        // Two paths run between x = -5 and 30 behind the lane (z = 14), one in each direction. The
        // villager starts at the first path's start.
        Path("VillagerForward", new Vector3(-5f, 0f, 14f), new Vector3(30f, 0f, 14f));
        Path("VillagerBack", new Vector3(30f, 0f, 14f), new Vector3(-5f, 0f, 14f));
        var go = Obj("Villager", null, new Vector3(-5f, 0f, 14f));
        var v = go.AddComponent<NPCController>();
        v.animations = Anims(go, ("Idle", 2f), ("MoveForward", 1f));
        v.anim = go.GetComponent<Animation>();
        v.forwardPathName = "VillagerForward";
        v.backPathName = "VillagerBack";
        v.pause = 3f;
        Body(go.transform, "Villager", false);
    }

    // ---------------------------------------------------------------- level UI

    static UIPrimeController Hud(bool level = true)
    {
        var canvas = new GameObject("HUD", typeof(Canvas));
        var ui = canvas.AddComponent<UIPrimeController>();
        var t = canvas.transform;
        // The Outro passes false, leaving only the loading panel, which Status reads without a
        // guard.
        if (level)
        {
            ui.healthBar = Ui<Image>("HealthBar", t);
            ui.manaBar = Ui<Image>("ManaBar", t);
            ui.scoreLabel = Label("ScoreLabel", t);
            ui.finishLabel = Label("FinishLabel", t);
            ui.bossHUD = Ui<RectTransform>("BossHUD", t).gameObject;
            // The boss bar is a child of bossHUD, so hiding bossHUD hides the bar too.
            ui.bossHealthBar = Ui<Image>("BossHealthBar", ui.bossHUD.transform);
            ui.scorePointsPanel = Obj("ScorePointsPanel", t);
            Obj("HUDText", ui.scorePointsPanel.transform).AddComponent<HUDText>();
        }
        ui.loadingPanel = Ui<RectTransform>("LoadingPanel", t).gameObject;
        Add<LoadingScreen>(ui.loadingPanel, l =>
        {
            l.progressBar = Ui<Image>("ProgressBar", ui.loadingPanel.transform);
            l.progressLabel = Label("ProgressLabel", ui.loadingPanel.transform);
        });
        return ui;
    }

    // The hero's panel at the top left, 300x120: touches over it are not the hero's.
    static void HeroPanel(Transform hud)
    {
        var rect = Ui<RectTransform>("HeroProperties", hud, new Vector2(300f, 120f));
        // Anchors and pivot at (0, 1) pin the panel's top-left corner to the canvas's top left.
        rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0f, 1f);
        var p = rect.gameObject.AddComponent<HeroProperties>();
        p.spellIcons = new[] { Spr("FireballIcon"), Spr("LightningIcon") };
        p.spellIcon = Ui<Image>("SpellIcon", rect, new Vector2(64f, 64f));
        // The 64-pixel icon is centred 250 from the panel's left and 60 down, which puts it at the
        // right end of the 300 by 120 panel and halfway down.
        p.spellIcon.transform.localPosition = new Vector3(250f, -60f, 0f);
        // The icon starts on the first spell.
        p.spellIcon.sprite = p.spellIcons[0];
    }

    static void Dialog(Transform hud)
    {
        var d = Ui<DialogUI>("DialogUI", hud);
        // The panel is a child so that hiding it, as DialogUI does, leaves the DialogUI object
        // active.
        d.panel = Ui<RectTransform>("DialogPanel", d.transform).gameObject;
        d.lineText = Label("Line", d.panel.transform);
        d.picture = Ui<Image>("Picture", d.panel.transform);
        d.heroPicture = Spr("HeroFace");
        // These names must match the archer's picName and every boss's thumbPicName. DialogUI
        // finds a speaker's sprite by its name.
        d.pictures = new[] { "ArcherFace", "DemonFace", "FemaleWarriorFace", "BlackKnightFace", "GhostFace" }.Select(s => Spr(s)).ToArray();
    }

    // ---------------------------------------------------------------- Intro and Outro

    static void Intro()
    {
        var video = new GameObject("IntroVideo", typeof(PlayVideo));
        // The AudioSource is read right after creation with only PlayVideo listed, so it must come
        // with that component. Otherwise GetComponent gives null and this line throws.
        video.GetComponent<AudioSource>().clip = Clip("IntroSound", 5f);
    }

    static void Outro()
    {
        // The front layer shows at once; the back layer is given a start delay.
        var front = PictureLayer<OutroFront>("OutroFront", false,
            Slide("Castle", "The dark lord has fallen."),
            Slide("Village", "The villagers return to their homes."));
        var back = PictureLayer<OutroBack>("OutroBack", true,
            Slide("Forest", "The forest is quiet again."),
            Slide("Knight", "And the knight rides home.", true));

        var black = Ui<Image>("OutroBlackScreen", new GameObject("BlackCanvas", typeof(Canvas)).transform);
        // The black screen's canvas draws above the other canvases here, which keep the default
        // sorting order of 0.
        black.GetComponentInParent<Canvas>().sortingOrder = 10;
        black.sprite = Spr("Black", 4, 4);
        Add<OutroBlackScreen>(black.gameObject, b => b.outroFront = front);

        var slideshow = Ui<OutroTextSlideshow>("OutroTextSlideshow", new GameObject("TextCanvas", typeof(Canvas)).transform);
        Label("SlideText", slideshow.transform);
        slideshow.frontOutro = front;
        slideshow.backOutro = back;
        slideshow.textSlides = new[]
        {
            new TextSlideController { text = "THE END", slideDuration = 3f },
            new TextSlideController { text = "Thank you for playing", slideDuration = 3f },
        };

        // The Audio call runs inside `set`, after AddComponent, so `m.gameObject` already exists.
        Add<SlideshowMusic>(Obj("SlideshowMusic"), m => m.slideshowMusic = Audio(m.gameObject, "OutroMusic", 60f));
        Hud(false);
    }

    // One picture layer on its own canvas: an Image showing the first slide, and its caption.
    static T PictureLayer<T>(string name, bool startDelay, params SlideController[] slides) where T : Outro
    {
        // Each layer has its own canvas. The image starts on slides[0], so at least one slide is
        // needed.
        var canvas = new GameObject(name + "Canvas", typeof(Canvas));
        var image = Ui<Image>(name, canvas.transform);
        image.sprite = slides[0].sprite;
        // Both anchors sit at the left edge, halfway up.
        image.rectTransform.anchorMin = image.rectTransform.anchorMax = new Vector2(0f, 0.5f);
        var layer = image.gameObject.AddComponent<T>();
        layer.slides = slides;
        layer.startDelay = startDelay;
        layer.text = Label(name + "Caption", canvas.transform);
        return layer;
    }

    static SlideController Slide(string picture, string caption, bool scale = false)
    {
        // Scaled slides get a 1600 by 900 sprite; the others get a wide 3000 by 1000 one. Every
        // slide tweens over 4 seconds.
        return new SlideController { sprite = scale ? Spr(picture, 1600, 900) : Spr(picture, 3000, 1000), text = caption, scaleTween = scale, spriteTweenTime = 4f };
    }

    // ---------------------------------------------------------------- small helpers

    static GameObject Obj(string name, Transform parent = null, Vector3 position = default, Quaternion? rotation = null)
    {
        var go = new GameObject(name);
        if (parent) go.transform.parent = parent;
        // The position is local to the parent, or the world position when there is none. The
        // rotation is set in world space after parenting.
        go.transform.localPosition = position;
        if (rotation.HasValue) go.transform.rotation = rotation.Value;
        return go;
    }

    static T Add<T>(GameObject go, System.Action<T> set) where T : Component
    {
        // `set` runs right after AddComponent, before the caller sees the component.
        var c = go.AddComponent<T>();
        set(c);
        return c;
    }

    static Transform Prefab(GameObject go) { return Host.MakePrefab(go).transform; }

    static void Path(string name, params Vector3[] nodes)
    {
        // The path's name is set to its object's name; other objects refer to the path by that
        // name.
        Add<iTweenPath>(Obj(name), p => { p.pathName = name; p.nodes = nodes; });
    }

    static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
        return box;
    }

    // Feet-pivot character body.
    static CharacterController Cc(GameObject go)
    {
        // Height 2 with its centre 1 up spans the feet to 2, so the object's pivot stays at the
        // feet.
        var c = go.AddComponent<CharacterController>();
        c.radius = 0.5f;
        c.height = 2f;
        c.center = Vector3.up;
        return c;
    }

    // A weapon child: a trigger box in front of its owner, from 0.2 to reach ahead (side: to the
    // right), a WeaponController aimed at the named layer, and its sound.
    static Collider Weapon(GameObject owner, string target, float damage, Transform hit, float side, float reach, bool hero)
    {
        // The box's centre z is (reach + 0.2) / 2 and its depth is reach - 0.2, so it spans 0.2 to
        // reach. For reach 2.2, the centre is at 1.2 and the depth is 2.0. For the hero's 1.5, the
        // centre is at 0.85 and the depth is 1.3.
        var go = Obj("Weapon", owner.transform, new Vector3(side, 1f, (reach + 0.2f) / 2f));
        var box = Box(go, new Vector3(1f, 1.5f, reach - 0.2f), Vector3.zero, true);
        Audio(go);
        Add<WeaponController>(go, w =>
        {
            w.layer = target;
            w.damage = damage;
            w.hitPrefab = hit;
            w.weaponSounds = Clips("SwordHit1", "SwordHit2");
            w.heroWeapon = hero;
        });
        return box;
    }

    // A body renderer child; characters swap it to outline materials behind scenery.
    static Renderer Body(Transform parent, string material, bool outline = true)
    {
        var go = Obj(material + "Body", parent);
        var r = go.AddComponent<Renderer>();
        // Each material array is new, so renderers do not share materials.
        r.materials = new[] { new Material { name = material } };
        if (outline)
            Add<MaterialController>(go, m =>
            {
                m.normalMat = new[] { new Material { name = material } };
                // The outline material's name is the body's name plus "Outline".
                m.outlineMat = new[] { new Material { name = material + "Outline" } };
            });
        return r;
    }

    /// <summary>
    /// Clips with these names loop; all others play once.
    /// </summary>
    static readonly string[] Looping = { "Idle", "MoveForward", "MoveBack", "Block" };

    // An Animation with one clip per container, the container named as its clip.
    static AnimationContainer[] Anims(GameObject go, params (string name, float length)[] clips)
    {
        var anim = go.AddComponent<Animation>();
        return clips.Select(c =>
        {
            var clip = new AnimationClip { name = c.name, length = c.length };
            // Each clip is added under its own name, so IsPlaying by that name works, and World()
            // prints these names.
            anim.AddClip(clip, c.name);
            return new AnimationContainer { name = c.name, anims = new[] { clip }, wrapMode = Looping.Contains(c.name) ? WrapMode.Loop : WrapMode.Once };
        }).ToArray();
    }

    // A particle effect prefab that removes itself when its particles are gone; with a sound,
    // the sound follows the FX volume.
    static Transform Fx(string name, float duration, string sound = null)
    {
        var go = Obj(name);
        // The particle duration is set here; ParticlesAutokill handles removal once the particles
        // are gone.
        go.AddComponent<ParticleSystem>().duration = duration;
        go.AddComponent<ParticlesAutokill>();
        if (sound != null)
        {
            Audio(go, sound);
            go.AddComponent<EventVolume>();
        }
        return Prefab(go);
    }

    // The heal and mana glow: its animation sped up, removed after 2 s.
    static Transform Aura(string name)
    {
        var go = Obj(name);
        var anim = go.AddComponent<Animation>();
        anim.AddClip(new AnimationClip { name = name, length = 1f }, name);
        // The 1-second clip plays at double speed, and the object is removed after 2 seconds.
        Add<destroyThisTimed>(go, d => { d.destroyTime = 2f; d.limitAnimSpeed = true; d.anim = anim; d.animSpeed = 2f; });
        return Prefab(go);
    }

    static AudioClip Clip(string name, float length = 1f) { return new AudioClip { name = name, length = length }; }

    static AudioClip[] Clips(params string[] names) { return names.Select(n => Clip(n)).ToArray(); }

    static AudioSource Audio(GameObject go, string clip = null, float length = 1f)
    {
        // An existing AudioSource is reused rather than a second being added. The clip changes
        // only when a name is given.
        var a = go.GetComponent<AudioSource>() ?? go.AddComponent<AudioSource>();
        if (clip != null) a.clip = Clip(clip, length);
        return a;
    }

    static SpeakLine[] Lines(params (bool hero, string text)[] lines)
    {
        return lines.Select(l => new SpeakLine { isHero = l.hero, text = l.text }).ToArray();
    }

    static Sprite Spr(string name, int w = 64, int h = 64)
    {
        // The rect covers the whole texture with the pivot in the centre. The texture and the
        // sprite both get the name, so lookups by sprite name work.
        var s = Sprite.Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    static T Ui<T>(string name, Transform parent, Vector2 size = default) where T : Component
    {
        // The RectTransform is added at construction, so Ui<RectTransform> returns it instead of
        // adding another. The default size is zero.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent;
        go.GetComponent<RectTransform>().sizeDelta = size;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static Text Label(string name, Transform parent) { return Ui<Text>(name, parent); }
}
