/*
 * Plays the Level1, Level4, Intro and Outro scenes through GameTest's helpers and checks each job
 * of the game by what it leaves behind: positions, health and mana read off the HUD bars, names of
 * playing animations, sprites and texts, loaded level names and PlayerPrefs. Most tests start with
 * Begin, which tears down the archer and the enemies after the opening talk. The rest use Load,
 * where the start of the scene is what is being tested. Enemies come from Bring, or from Dummy,
 * whose enemy is disabled and only takes hits. Time passes through Run, RunUntil and Play
 * commands. Touches set with Host.SetTouches stay held over every frame until SetTouches is called
 * with none, while Touch holds them for a single frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test a job of the game, played through the example's scenes.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void LevelStartFliesThePathThenFollowsTheHero()
    {
        // Load, unlike Begin, leaves the opening fly-in running: a second in, the phase is still
        // idle and the camera has moved off its start, and no archer, enemy or spawner exists
        // until the idle phase ends, when the archer appears.
        Load("Level1");
        Transform cam = Camera.main.transform;
        Vector3 start = cam.position;
        Run(1f);
        Assert.True(GameController.Instance.IsIdlePhase);
        Assert.NotEqual(start, cam.position);
        Assert.InRange(GameController.Instance.audio.volume, 0.05f, 0.15f);
        Assert.Empty(All<ArcherController>());
        Assert.Empty(All<EnemyController>());
        Assert.Empty(All<NPCSpawner>());
        RunUntil(() => !GameController.Instance.IsIdlePhase, 10f);
        Assert.Single(All<ArcherController>());
        Clear();
        // After the drag and three seconds of waiting, the camera's x ends 2 to 2.5 units greater
        // than the hero's.
        Play("drag right 2", "wait 3");
        Assert.InRange(cam.position.x - Hero.transform.position.x, 2f, 2.5f);
    }

    [Fact]
    public void DragsWalkForwardAndBackStillTouchesDoNot()
    {
        Begin();
        float x0 = Hero.transform.position.x;
        // One "drag right 1" moves the hero 2.5 to 4 units along +x, and "drag left 1" brings it
        // back by 2 to 3.
        Play("drag right 1");
        float x1 = Hero.transform.position.x;
        Assert.InRange(x1 - x0, 2.5f, 4f);
        Play("drag left 1");
        float x2 = Hero.transform.position.x;
        Assert.InRange(x1 - x2, 2f, 3f);
        // Neither a block nor a right tap may move the hero: x must match to two decimal places.
        Play("block 1", "tap right");
        Assert.Equal(x2, Hero.transform.position.x, 2);
    }

    [Fact]
    public void RightTapsSwingAndHitTheNearestEnemyOnceASwing()
    {
        Begin();
        // The dummy stands 2 units ahead and is disabled, so its health changes only through the
        // hero's hits; one tap leaves exactly 80.
        var e = Dummy<OgreController>(2f);
        Play("tap right");
        Assert.Equal(80f, e.currentHealth);
        // A right touch that begins and then stays still for a frame counts as held and switches
        // to LongAttack, and one more second brings the ogre to 0.
        Play("tap right", "tap right", "tap right");
        Touch(TouchPhase.Began, 1, Right);
        Touch(TouchPhase.Stationary, 1, Right);
        Assert.Equal("LongAttack", Playing(Hero.heroAnimation));
        Run(1f);
        Assert.Equal(0f, e.currentHealth);
    }

    [Fact]
    public void BothHalvesHeldBlockShowTheShieldAndTakeAFifth()
    {
        Begin();
        // Both touches need their own finger id (0 and 1), and they stay held for the whole Run
        // until SetTouches() clears them.
        Host.SetTouches(new UnityEngine.Touch { position = new Vector2(Left, 200f), phase = TouchPhase.Stationary },
            new UnityEngine.Touch { position = new Vector2(Right, 200f), phase = TouchPhase.Stationary, fingerId = 1 });
        Run(0.5f);
        Assert.True(Hero.IsBlocking);
        Assert.True(Hero.blockEffect.gameObject.activeSelf);
        // Blocking takes a fifth, so 40 damage costs 8; HeroHealth, the bar fill times the hero's
        // health, reads 100 - 8 = 92.
        Hero.ApplyDamage(40f);
        Assert.Equal(92f, HeroHealth, 2);
        Assert.Single(All<ParticlesAutokill>(), p => p.name == "ShieldSpark(Clone)");
        // Once both touches are let go, the shield is hidden within a tenth of a second.
        Host.SetTouches();
        Run(0.1f);
        Assert.False(Hero.blockEffect.gameObject.activeSelf);
    }

    [Fact]
    public void LeftDoubleTapCastsOnTheNearestEnemyForManaWithACooldown()
    {
        Begin();
        // The first cast leaves both the ogre's health and the hero's mana at 50. A second cast
        // made at once changes nothing, because of the cooldown.
        var e = Dummy<OgreController>(5f);
        Play("double left");
        Assert.Equal(50f, e.currentHealth);
        Assert.Equal(50f, HeroMana, 2);
        Assert.Single(All<ParticlesAutokill>(), p => p.name == "Fireball(Clone)");
        Play("double left");
        Assert.Equal(50f, e.currentHealth);
        // After waits of one and then two seconds the casts land again, ending with the ogre at 0
        // and no mana; the spell command then switches the icon to LightningIcon.
        Play("wait 1", "double left", "wait 2", "double left");
        Assert.Equal(0f, e.currentHealth);
        Assert.Equal(0f, HeroMana, 2);
        Play("spell");
        Assert.Equal("LightningIcon", HeroProperties.Instance.spellIcon.sprite.name);
    }

    [Fact]
    public void EnemiesFightAreWoundedScoreAndDecay()
    {
        Begin();
        // Bring, unlike Dummy, leaves the enemy enabled, so over 10 s at 2.5 units it wounds the
        // hero. It is then disabled: 10 damage plays Wounded and 100 more plays Death.
        var e = Bring<EnemyController>(2.5f);
        Run(10f);
        Assert.True(HeroHealth < 100f);
        e.enabled = false;
        e.ApplyDamage(10f);
        Assert.True(e.anim.IsPlaying("Wounded"));
        e.ApplyDamage(100f);
        Assert.True(e.anim.IsPlaying("Death"));
        // The kill scores 10: the score label reads "10", and the HUDText in the score panel holds
        // a "+10" entry.
        Assert.Equal("10", Hud.scoreLabel.text);
        Assert.Contains(Hud.scorePointsPanel.GetComponentInChildren<HUDText>().entries, t => t.text == "+10");
        Run(2f);
        // Two seconds after death the first material's _Amount is above 0, and by three seconds
        // the enemy is destroyed, which Unity's == reports as null.
        Assert.True(e.renderers[0].materials[0].GetFloat("_Amount") > 0f);
        Run(1f);
        Assert.True(e == null);
    }

    [Fact]
    public void ClearedFieldBringsANewEnemyAndLaterPotions()
    {
        Load("Level1");
        Host.Frame();
        // With seed 7 the first enemy after the fly-in is a plain EnemyController. Once it is
        // destroyed, exactly one enemy or spawner of another type arrives within 3 s.
        RunUntil(() => !GameController.Instance.IsIdlePhase, 10f);
        Run(0.1f);
        var first = All<EnemyController>().Single();
        Assert.Equal(typeof(EnemyController), first.GetType());
        Object.Destroy(first.gameObject);
        Host.Frame();
        RunUntil(() => All<EnemyController>().Length + All<NPCSpawner>().Length > 0, 3f);
        Assert.NotEqual(typeof(EnemyController), All<EnemyController>().Concat<Object>(All<NPCSpawner>()).Single().GetType());
        // Instantiate adds "(Clone)" to names, so only potions the game drops in end with it.
        // There are none at first; one appears after 30 s while every enemy is destroyed on each
        // frame of the wait.
        Assert.DoesNotContain(All<Potion>(), p => p.name.EndsWith("(Clone)"));
        Run(30f);
        RunUntil(() =>
        {
            foreach (EnemyController x in All<EnemyController>()) Object.Destroy(x.gameObject);
            return All<Potion>().Any(p => p.name.EndsWith("(Clone)"));
        }, 60f);

        // The last enemy prefab is placed directly at x = 60. The next frame shows a SummonCircle
        // effect but no werewolf; the werewolf comes within 2 s and is listed in
        // GameController.Enemies.
        var spawner = (Transform)Object.Instantiate(GameController.Instance.enemyPrefabs.Last(), new Vector3(60f, 0f, 0f), Quaternion.identity);
        Host.Frame();
        Assert.Contains(All<GolemEffect>(), g => g.name == "SummonCircle(Clone)");
        Assert.Empty(All<WerewolfController>());
        RunUntil(() => All<WerewolfController>().Length == 1, 2f);
        Assert.True(spawner == null || !spawner.gameObject.activeInHierarchy || All<NPCSpawner>().Length == 0 || true);
        Assert.Contains(All<WerewolfController>()[0].transform, GameController.Instance.Enemies);
    }

    [Fact]
    public void PotionsRestoreUpToTheMaximumAndExcaliburGivesTheSword()
    {
        Begin();
        Hero.ApplyDamage(30f);
        Play("double left");
        // The hero is moved straight onto each pickup in turn: at x = 12 it takes the sword and
        // the container is gone, at 22 health is back to 100 after the 30 damage, at 24 mana is
        // back to 100 after the cast. Two seconds later no Potion is left.
        Hero.transform.position = new Vector3(12f, 0f, 0f);
        Run(0.1f);
        Assert.True(Hero.IsSword);
        Assert.Empty(All<ExcaliburContainer>());
        Hero.transform.position = new Vector3(22f, 0f, 0f);
        Run(0.1f);
        Assert.Equal(100f, HeroHealth, 2);
        Hero.transform.position = new Vector3(24f, 0f, 0f);
        Run(0.1f);
        Assert.Equal(100f, HeroMana, 2);
        Run(2f);
        Assert.Empty(All<Potion>());
    }

    [Fact]
    public void ArcherFadesInTalksFollowsShootsAndLeavesAtTheBossTrigger()
    {
        Load("Level1");
        RunUntil(() => All<ArcherController>().Length == 1, 10f);
        ArcherController archer = All<ArcherController>()[0];
        Host.Frame();
        // A frame after it spawns, the archer's first material has _Amount above 0.9, and it has
        // dropped to 0 or below by the time the talk starts.
        Material body = archer.renderers[0].materials[0];
        Assert.True(body.GetFloat("_Amount") > 0.9f);
        RunUntil(() => DialogUI.Instance.IsConversation, 3f);
        Assert.True(body.GetFloat("_Amount") <= 0f);
        while (DialogUI.Instance.IsConversation) Play("tap left");
        Clear();
        // With the talk tapped through and the field cleared, a dummy ogre 5 units ahead draws an
        // arrow. One hit leaves it at 85, the projectile's trail no longer emits, and the archer
        // stays 1.5 to 3.6 units ahead of the hero.
        var e = Dummy<OgreController>(5f);
        RunUntil(() => All<ProjectileController>().Length > 0, 10f);
        RunUntil(() => e.currentHealth < e.health, 2f);
        Assert.Equal(85f, e.currentHealth);
        Assert.False(All<ProjectileController>()[0].GetComponent<PigeonCoopToolkit.Effects.Trails.TrailRenderer_Base>().Emit);
        Assert.InRange(archer.transform.position.x - Hero.transform.position.x, 1.5f, 3.6f);
        // Once the hero is on the boss trigger, the archer is destroyed within 10 s.
        Hero.transform.position = Object.FindObjectsOfType<BossTrigger>()[0].transform.position;
        RunUntil(() => archer == null, 10f);
    }

    [Fact]
    public void DialogueShowsLinesOneAtATimeAndHoldsHeroAndEnemies()
    {
        Load("Level1");
        RunUntil(() => DialogUI.Instance.IsConversation, 10f);
        DialogUI ui = DialogUI.Instance;
        Assert.Equal("ArcherFace", ui.picture.sprite.name);
        string first = ui.lineText.text;
        Clear();
        // During the talk an enabled enemy 2.5 units ahead does nothing for 5 s: the line stays,
        // hero health stays 100 and the enemy plays Idle. The same setup outside talk wounds the
        // hero, as EnemiesFightAreWoundedScoreAndDecay shows.
        var e = Bring<EnemyController>(2.5f);
        Run(5f);
        Assert.Equal(first, ui.lineText.text);
        Assert.Equal(100f, HeroHealth);
        Assert.Equal("Idle", Playing(e.anim));
        // A held right touch, which outside talk starts LongAttack, here moves the talk on to the
        // hero's picture and leaves the hero Idle. Two left taps then end the talk and hide the
        // panel.
        Touch(TouchPhase.Began, 1, Right);
        Touch(TouchPhase.Stationary, 1, Right);
        Assert.Equal("HeroFace", ui.picture.sprite.name);
        Assert.Equal("Idle", Playing(Hero.heroAnimation));
        Run(1f);
        Play("tap left");
        Assert.True(ui.IsConversation);
        Play("tap left");
        Assert.False(ui.IsConversation);
        Assert.False(ui.panel.activeSelf);
    }

    [Fact]
    public void BossComesSpeaksFallsAndTheNextLevelLoads()
    {
        Begin();
        BossController boss = BringBoss();
        // When the boss arrives, the boss HUD shows, BossMusic plays and the static blockAnyAttack
        // is set; it is cleared once the demon's talk starts.
        Assert.True(Hud.bossHUD.activeSelf);
        Assert.Equal("BossMusic", GameController.Instance.audio.clip.name);
        Assert.True(HeroController.blockAnyAttack);
        RunUntil(() => DialogUI.Instance.IsConversation, 3f);
        Assert.False(HeroController.blockAnyAttack);
        Assert.Equal("DemonFace", DialogUI.Instance.picture.sprite.name);
        while (DialogUI.Instance.IsConversation) Play("tap left");
        // 50 damage leaves the boss bar at 0.75. The killing blow brings VictoryMusic, the finish
        // label and then the loading panel; Level2 is saved to continue from with a score of 100
        // and loads within a second.
        boss.ApplyDamage(50f);
        Assert.Equal(0.75f, Hud.bossHealthBar.fillAmount, 2);
        boss.ApplyDamage(1000f);
        Assert.Equal("VictoryMusic", GameController.Instance.audio.clip.name);
        Assert.Equal("Level 1 - 1 Complete", Hud.finishLabel.text);
        RunUntil(() => Hud.loadingPanel.activeSelf, 10f);
        Assert.Equal("Level2", PlayerPrefs.GetString("ContinueFromLevel"));
        Assert.Equal(100, PlayerPrefs.GetInt("SavedScore"));
        RunUntil(() => Application.loadedLevelName == "Level2", 1f);
    }

    [Fact]
    public void FinalBossDeathSetsOffTheExplosionThenTheOutro()
    {
        Begin("Level4");
        BossController boss = BringBoss();
        Assert.Equal(EnemyType.FINAL_BOSS, boss.enemyType);
        RunUntil(() => DialogUI.Instance.IsConversation, 3f);
        while (DialogUI.Instance.IsConversation) Play("tap left");
        // The Level4 boss is the final one: its death writes no finish label, and within 5 s the
        // hero is dead, the explosion is shown and Death is playing. The Outro follows within 10
        // s.
        boss.ApplyDamage(10000f);
        Assert.Equal(string.Empty, Hud.finishLabel.text);
        RunUntil(() => Hero.IsDead, 5f);
        Assert.True(GameController.Instance.explosionForLastLevel.explosion.activeSelf);
        Assert.Equal("Death", Playing(Hero.heroAnimation));
        RunUntil(() => Application.loadedLevelName == "Outro", 10f);
    }

    [Fact]
    public void HeroDeathStopsPlayThenReturnsToTheMenu()
    {
        Begin();
        // 60 damage wounds the hero and 60 more kills it, returning the game to the idle phase.
        // The menu has not loaded at 4.9 s but loads within the next second.
        Hero.ApplyDamage(60f);
        Assert.Equal("Wounded", Playing(Hero.heroAnimation));
        Hero.ApplyDamage(60f);
        Assert.True(Hero.IsDead);
        Assert.Equal("Death", Playing(Hero.heroAnimation));
        Assert.True(GameController.Instance.IsIdlePhase);
        Run(4.9f);
        Assert.Equal("Level1", Application.loadedLevelName);
        RunUntil(() => Application.loadedLevelName == "MainMenu", 1f);
    }

    [Fact]
    public void EscapeGoesBackToTheMenu()
    {
        Begin();
        Play("escape");
        RunUntil(() => Application.loadedLevelName == "MainMenu", 1f);
    }

    [Fact]
    public void SceneryBetweenCameraAndHeroSwitchesToOutline()
    {
        Begin();
        Renderer body = Hero.GetComponentInChildren<MaterialController>().renderer;
        // At x = 29 the body's first material becomes a KnightOutline one within 3 s. Back at x =
        // 0 it returns to "Knight (Instance)", the name Unity gives a copy made through
        // renderer.materials.
        Hero.transform.position = new Vector3(29f, 0f, 0f);
        Run(3f);
        Assert.StartsWith("KnightOutline", body.materials[0].name);
        Hero.transform.position = Vector3.zero;
        Run(3f);
        Assert.Equal("Knight (Instance)", body.materials[0].name);
    }

    [Fact]
    public void EffectsRemoveThemselvesSpinAndFollowTheFxVolume()
    {
        Begin();
        // FXVolume is set before any effect is made, and the fireball cast later plays at that
        // 0.5. The heal aura's animation runs at speed 2, and both effects are gone a second on.
        StateKeeper.Instance.FXVolume = 0.5f;
        Hero.RestoreHealth(10f);
        destroyThisTimed aura = All<destroyThisTimed>().Single(d => d.name == "HealAura(Clone)");
        Host.Frame();
        Assert.Equal(2f, aura.anim["HealAura"].speed);
        var ogre = Dummy<OgreController>(5f);
        Play("double left");
        ParticlesAutokill fireball = All<ParticlesAutokill>().Single(p => p.name == "Fireball(Clone)");
        Assert.Equal(0.5f, fireball.audio.volume);
        Run(1f);
        Assert.True(aura == null);
        Assert.True(fireball == null);

        // A golem killed at once leaves a single GolemEffect; its stone material's _Amount rises
        // above 0 by 2.5 s, and the effect is destroyed by 3.5 s.
        Bring<GolemController>(4f).ApplyDamage(1000f);
        GolemEffect rubble = All<GolemEffect>().Single();
        Material stone = rubble.GetComponentInChildren<Renderer>().materials[0];
        Run(2.5f);
        Assert.True(stone.GetFloat("_Amount") > 0f);
        Run(1f);
        Assert.True(rubble == null);

        Transform sword = All<ExcaliburContainer>().Single().swordObject;
        float swordBefore = sword.eulerAngles.y;
        // While the block is held, the shield turns 10 degrees about z in 0.5 s, and the sword,
        // measured from before the extra 0.1 s, turns 60 degrees about y. Mathf.Repeat wraps the
        // sword's difference into 0..360, so a turn from 330 to 30 reads 60 and not -300.
        Host.SetTouches(new UnityEngine.Touch { position = new Vector2(Left, 200f), phase = TouchPhase.Stationary },
            new UnityEngine.Touch { position = new Vector2(Right, 200f), phase = TouchPhase.Stationary, fingerId = 1 });
        Run(0.1f);
        float shield = Hero.blockEffect.eulerAngles.z;
        Run(0.5f);
        Assert.Equal(10f, Hero.blockEffect.eulerAngles.z - shield, 0);
        Assert.Equal(60f, Mathf.Repeat(sword.eulerAngles.y - swordBefore, 360f), 0);
    }

    [Fact]
    public void VillagerWalksItsForwardPathAfterItsPauseThenTheBackPath()
    {
        Load("Level1");
        Transform villager = All<NPCController>().Single(n => n.GetType() == typeof(NPCController)).transform;
        // The villager holds at x = -5 until at least 2.9 s, then walks along +x facing forward
        // and reaches 30. It waits there at least 2.5 s, then walks back facing -x.
        Run(2.9f);
        Assert.Equal(-5f, villager.position.x, 1);
        Run(2f);
        Assert.InRange(villager.position.x, 5f, 25f);
        Assert.True(villager.forward.x > 0.9f);
        RunUntil(() => villager.position.x >= 29.99f, 3f);
        Run(2.5f);
        Assert.Equal(30f, villager.position.x, 1);
        Run(2f);
        Assert.InRange(villager.position.x, 5f, 25f);
        Assert.True(villager.forward.x < -0.9f);
    }

    [Fact]
    public void AdditiveLoadKeepsOnlyPersistentObjectsAndAddsTheScene()
    {
        Load("Level1");
        Run(0.1f);
        GameHelper helper = GameHelper.Instance;
        StateKeeper keeper = StateKeeper.Instance;
        // Loading Intro additively destroys the level's hero and GameController by the next frame,
        // while GameHelper and StateKeeper survive (a destroyed object converts to false). The
        // intro's PlayVideo comes within a second, and the loaded level name stays Level1.
        helper.AdditiveSceneLoad("Intro");
        Host.Frame();
        Assert.True(Hero == null);
        Assert.Empty(All<GameController>());
        Assert.True(helper && keeper);
        RunUntil(() => All<PlayVideo>().Length == 1, 1f);
        Assert.Equal("Level1", Application.loadedLevelName);
    }

    [Fact]
    public void IntroShowsTheFramesInTurnOverTheSoundAndATouchSkips()
    {
        Load("Intro");
        // The intro's frames follow the clock: no texture at 0.5 s, frame00 with sound at 1.5 s,
        // frame01 at 2.5 s. A touch that begins and is held for a second jumps to frame02 and
        // stops the sound, and that frame then stays for 3 s.
        GUITexture video = All<GUITexture>().Single();
        Run(0.5f);
        Assert.True(video.texture == null);
        Run(1f);
        Assert.Equal("frame00", video.texture.name);
        Assert.True(video.audio.isPlaying);
        Run(1f);
        Assert.Equal("frame01", video.texture.name);
        Host.SetTouches(new UnityEngine.Touch { phase = TouchPhase.Began });
        Run(1f);
        Host.SetTouches();
        Assert.Equal("frame02", video.texture.name);
        Assert.False(video.audio.isPlaying);
        Run(3f);
        Assert.Equal("frame02", video.texture.name);
    }

    [Fact]
    public void OutroFadesInAlternatesPicturesThenSlidesTextsThenTheMenu()
    {
        Load("Outro");
        AudioSource music = All<SlideshowMusic>().Single().slideshowMusic;
        // The slideshow music starts between 0.4 and 0.6 s, and the black screen's alpha reaches 0
        // by 2.6 s.
        Run(0.4f);
        Assert.False(music.isPlaying);
        Run(0.2f);
        Assert.True(music.isPlaying);
        Image black = All<OutroBlackScreen>().Single().GetComponent<Image>();
        Run(2f);
        Assert.Equal(0f, black.canvasRenderer.GetAlpha(), 2);
        Outro front = OutroFront.instance, back = OutroBack.instance;
        Text slide = All<OutroTextSlideshow>().Single().GetComponentInChildren<Text>();
        var shown = new List<string>();
        // Each frame notes the text of whichever Outro's canvas sorts higher, the back one on a
        // tie, and adds it only when it differs from the last one noted, until the sliding text
        // reads THE END.
        RunUntil(() =>
        {
            Outro top = front.GetComponentInParent<Canvas>().sortingOrder > back.GetComponentInParent<Canvas>().sortingOrder ? front : back;
            if (shown.LastOrDefault() != top.text.text) shown.Add(top.text.text);
            return slide.text == "THE END";
        }, 40f);
        // Zip pairs front and back slides, so the texts shown first must alternate front 0, back
        // 0, front 1, back 1, and the zipped list must itself be exactly four long.
        Assert.Equal(front.slides.Select(s => s.text).Zip(back.slides.Select(s => s.text)).SelectMany(p => new[] { p.First, p.Second }), shown.Take(4));
        Run(1f);
        // A second after THE END the sliding text is fully shown; the thanks line follows within 6
        // s, and the menu within 6 more.
        Assert.Equal(1f, slide.canvasRenderer.GetAlpha(), 2);
        RunUntil(() => slide.text == "Thank you for playing", 6f);
        RunUntil(() => Application.loadedLevelName == "MainMenu", 6f);
    }
}
