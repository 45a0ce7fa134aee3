/*
 * Tests drive the game through Host and the GameTest helpers. Each test starts a scene, places
 * enemies with Dummy or Bring, and feeds touches, named gestures or direct calls. It advances time
 * with Run or RunUntil, then checks health, mana, playing clips, positions, HUD labels or the
 * loaded level. The three fixtures cover the hero's input and reach, enemy action choices and
 * per-type specials, and progress across waves, level ends, saved state and the Outro.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules that the jobs rest on: the hero's touches, reach and interruptions.</summary>
public class HeroRuleTests : GameTest
{
    [Fact]
    public void TouchesOverTheHeroPanelAreNotTheHeros()
    {
        Begin();
        float x = Hero.transform.position.x;
        // Both drags start at the Left edge, at two heights. The assertion below allows only 2 to
        // 3 units of net leftward travel for the pair of one-second drags.
        foreach (float y in new[] { 700f, 500f })
        {
            // Each drag is a Began frame, a Moved touch held for one second, then an empty touch
            // set that ends it.
            Host.SetTouches(new UnityEngine.Touch { position = new Vector2(Left, y), phase = TouchPhase.Began });
            Host.Frame();
            Host.SetTouches(new UnityEngine.Touch { position = new Vector2(Left, y), phase = TouchPhase.Moved });
            Run(1f);
            Host.SetTouches();
            Host.Frame();
        }
        Assert.InRange(x - Hero.transform.position.x, 2f, 3f);
    }

    [Fact]
    public void SpellNeedsATargetWithinItsReach()
    {
        Begin();
        // At 8 units the spell leaves the ogre's health and the hero's mana at 100. At 7 units it
        // takes 50, so the spell's reach lies between 7 and 8.
        var e = Dummy<OgreController>(8f);
        Play("double left");
        Assert.Equal(100f, e.currentHealth);
        Assert.Equal(100f, HeroMana, 2);
        e.transform.position = Hero.transform.position + new Vector3(7f, 0f, 0f);
        Play("double left");
        Assert.Equal(50f, e.currentHealth);
    }

    [Fact]
    public void SwingMissesAnEnemyOutOfReach()
    {
        Begin();
        // At 3.2 units a right-side tap leaves the ogre untouched.
        var e = Dummy<OgreController>(3.2f);
        Play("tap right");
        Assert.Equal(100f, e.currentHealth);
    }

    [Fact]
    public void HeroStopsAtALiveEnemyAndWalksPastADeadOne()
    {
        Begin();
        // The first drag must stop the hero 0.9 to 1.2 units short of the live enemy. Once 1000
        // damage kills it, the same drag must carry the hero more than a unit past it.
        var e = Dummy<EnemyController>(3f);
        float x = e.transform.position.x;
        Play("drag right 1");
        Assert.InRange(x - Hero.transform.position.x, 0.9f, 1.2f);
        e.ApplyDamage(1000f);
        Play("drag right 1");
        Assert.True(Hero.transform.position.x > x + 1f);
    }

    [Fact]
    public void HitsInterruptNeitherASwingNorABlock()
    {
        Begin();
        // The held touch on Right keeps Attack playing through the first hit. The second hit, a
        // second later, plays Wounded. Both hits still count: 100 - 10 - 10 = 80.
        Touch(TouchPhase.Began, 1, Right);
        Touch(TouchPhase.Stationary, 1, Right);
        Hero.ApplyDamage(10f);
        Assert.Equal("Attack", Playing(Hero.heroAnimation));
        Run(1f);
        Hero.ApplyDamage(10f);
        Assert.Equal("Wounded", Playing(Hero.heroAnimation));
        Assert.Equal(80f, HeroHealth, 2);
    }
}

/// <summary>The enemies' choices and each subclass's own rule.</summary>
public class EnemyRuleTests : GameTest
{
    /// <summary>
    /// Tries seeds from 0 upward until the first System.Random value times 100 lies in [atLeast,
    /// below). It then hands that seed to UnityEngine.Random and calls the private GenerateAction,
    /// so the test expects that roll to match. An empty range, such as atLeast &gt;= below, never
    /// ends the loop. Note that below comes before atLeast.
    /// </summary>
    static void Roll(EnemyController e, float below, float atLeast)
    {
        int seed = 0;
        while (true)
        {
            double roll = new System.Random(seed).NextDouble() * 100.0;
            if (roll >= atLeast && roll < below) break;
            seed++;
        }
        UnityEngine.Random.seed = seed;
        typeof(EnemyController).GetMethod("GenerateAction", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(e, null);
    }

    /// <summary>
    /// Each row's range, for example [20, 30), must make the ogre play the named clip on the next
    /// frame.
    /// </summary>
    [Theory]
    [InlineData(0f, 10f, "MoveBack")]
    [InlineData(10f, 20f, "MoveForward")]
    [InlineData(20f, 30f, "Block")]
    [InlineData(30f, 40f, "Special")]
    [InlineData(40f, 100f, "Attack")]
    public void TheRollChoosesTheAction(float atLeast, float below, string clip)
    {
        Begin();
        var ogre = Dummy<OgreController>(3.5f);
        Run(2f);
        Roll(ogre, below, atLeast);
        Host.Frame();
        Assert.True(ogre.anim.IsPlaying(clip));
    }

    [Fact]
    public void BlockingEnemiesTakeAFifthAndSomeNeverBlock()
    {
        Begin();
        var skeleton = Bring<EnemyController>(2f);
        var knight = Bring<DarkKnightController>(2f);
        var troll = Bring<TrollController>(2f);
        var demon = Bring<DemonController>(2f);
        foreach (var e in new EnemyController[] { skeleton, knight, troll, demon })
        {
            // Disabling the controller stops its Update from picking actions, while the coroutine
            // started by name still runs.
            e.enabled = false;
            e.StartCoroutine("Block");
        }
        Host.Frame();
        Assert.True(skeleton.anim.IsPlaying("Block"));
        // A blocking skeleton takes a fifth of 20, that is 4, and ends at 46. The other three play
        // Attack rather than Block, and the knight takes the hit to end at 50.
        skeleton.ApplyDamage(20f);
        Assert.Equal(46f, skeleton.currentHealth);
        foreach (var e in new EnemyController[] { knight, troll, demon })
            Assert.True(e.anim.IsPlaying("Attack") && !e.anim.IsPlaying("Block"));
        knight.ApplyDamage(20f);
        Assert.Equal(50f, knight.currentHealth);
    }

    [Fact]
    public void SpecialsBlockJumpAndSpin()
    {
        Begin();
        var ogre = Bring<OgreController>(2f);
        var dragonide = Bring<DragonideController>(2f);
        foreach (var e in new EnemyController[] { ogre, dragonide })
        {
            e.enabled = false;
            e.StartCoroutine("Special");
        }
        Host.Frame();
        // The ogre's Special cuts 20 damage to 4, leaving 96. The dragonide's Special turns on
        // every weapon trigger.
        ogre.ApplyDamage(20f);
        Assert.Equal(96f, ogre.currentHealth);
        Assert.True(dragonide.anim.IsPlaying("Special"));
        Assert.True(dragonide.weaponTriggers.All(c => c.enabled));
        var demon = Dummy<DemonController>(3.5f);
        // The demon's MoveBack coroutine plays the MoveForward clip.
        demon.StartCoroutine("MoveBack");
        Host.Frame();
        Assert.True(demon.anim.IsPlaying("MoveForward"));
    }

    [Fact]
    public void GolemCrumblesAtOnceAndScores()
    {
        Begin();
        var golem = Bring<GolemController>(4f);
        // A lethal hit must add the golem's reward to a zero score at once, hide every renderer
        // and skip Death. The destroyed object compares equal to null only between 1.9 s and 2.1
        // s.
        golem.ApplyDamage(1000f);
        Assert.Equal(golem.enemyRewardScore.ToString(), Hud.scoreLabel.text);
        Assert.True(golem.renderers.All(r => !r.enabled));
        Assert.False(golem.anim.IsPlaying("Death"));
        Run(1.9f);
        Assert.True(golem != null);
        Run(0.2f);
        Assert.True(golem == null);
    }

    [Fact]
    public void WerewolfFadesInOverTwoSeconds()
    {
        Begin();
        var wolf = Bring<WerewolfController>(6f);
        // Halfway through the two-second fade, _Amount should sit near 0.5.
        Material skin = wolf.renderers[0].materials[0];
        Run(1f);
        Assert.InRange(skin.GetFloat("_Amount"), 0.4f, 0.6f);
    }

    [Fact]
    public void GhostQuakesHurtByTheHerosDistance()
    {
        Begin("Level4");
        var ghost = Dummy<GhostController>(6f);
        foreach (float dx in new[] { 6f, 3f, 0.5f })
        {
            // Quakes fire at 6, 3 and 0.5 units from the hero. Together they must take exactly 45
            // health.
            ghost.transform.position = Hero.transform.position + new Vector3(dx, 0f, 0f);
            ghost.StartCoroutine("Special");
            Run(1.5f);
        }
        Assert.Equal(100f - 15f - 30f, HeroHealth, 2);
        // The direct attack must spawn one GhostDirectAttack clone within 0.95 s and a second by
        // 1.85 s.
        ghost.StartCoroutine("Attack");
        Run(0.95f);
        Assert.Equal(1, All<EarthQuakeHit>().Count(q => q.name == "GhostDirectAttack(Clone)"));
        Run(0.9f);
        Assert.Equal(2, All<EarthQuakeHit>().Count(q => q.name == "GhostDirectAttack(Clone)"));
    }
}

/// <summary>The game's progress: waves, level ends, saved state, the Outro's way out.</summary>
public class ProgressRuleTests : GameTest
{
    [Fact]
    public void EachWaveBringsAnotherEnemyButALonePrefabRepeats()
    {
        Begin();
        string last = null;
        for (int wave = 0; wave < 5; wave++)
        {
            // Each of five waves must bring an enemy type different from the wave before. Clear
            // removes it so the next wave can start.
            RunUntil(() => All<EnemyController>().Length > 0, 5f);
            string now = All<EnemyController>()[0].GetType().Name;
            Assert.NotEqual(last, now);
            last = now;
            Clear();
        }
        Load("Level1");
        // With a single prefab left, two waves in a row must both bring the base EnemyController.
        GameController.Instance.enemyPrefabs = GameController.Instance.enemyPrefabs.Take(1).ToArray();
        RunUntil(() => All<EnemyController>().Length > 0, 5f);
        Clear();
        RunUntil(() => All<EnemyController>().Length > 0, 5f);
        Assert.Equal(typeof(EnemyController), All<EnemyController>()[0].GetType());
    }

    [Theory]
    [InlineData("Level2", "Level 1 - 2 Complete", "Level3")]
    [InlineData("Level3", "Level 1 - 3 Complete", "Level4")]
    public void EachLevelNamesItsEndAndItsNext(string level, string label, string next)
    {
        Begin(level);
        // After a 10000-damage kill of the boss, the finish label names the level, and the next
        // level must load within 15 s.
        BossController boss = BringBoss();
        Run(2f);
        boss.ApplyDamage(10000f);
        Assert.Equal(label, Hud.finishLabel.text);
        RunUntil(() => Application.loadedLevelName == next, 15f);
    }

    [Fact]
    public void SavedStateIsReadBackAndTheScoreStartsFromIt()
    {
        Load("Level1");
        Host.Frame();
        StateKeeper keeper = StateKeeper.Instance;
        // A first load reads back full volumes, Level1 and a zero score.
        Assert.Equal(1f, keeper.FXVolume);
        Assert.Equal(1f, keeper.MusicVolume);
        Assert.Equal("Level1", keeper.ContinueFromLevel);
        Assert.Equal(0, keeper.Score);
        keeper.MusicVolume = 0.4f;
        keeper.SavedScore = 120;
        keeper.Score = 200;
        keeper.ContinueFromLevel = "Level3";
        keeper.Save();
        // Resetting the host and registering the scenes again makes Level3 read only what Save
        // stored. The HUD starts from SavedScore, 120, not from Score, 200.
        Host.Reset();
        Scenes.Register();
        Host.LoadScene("Level3");
        Host.Frame();
        Assert.Equal("120", Hud.scoreLabel.text);
        Assert.Equal(0.4f, StateKeeper.Instance.MusicVolume);
        Assert.Equal("Level3", StateKeeper.Instance.ContinueFromLevel);
    }

    [Fact]
    public void EscapeLeavesTheOutro()
    {
        Load("Outro");
        Run(1f);
        // The escape gesture must reach MainMenu within a second.
        Play("escape");
        RunUntil(() => Application.loadedLevelName == "MainMenu", 1f);
    }

    [Fact]
    public void APanSlideAfterAScaleSlideIsFittedAsAPanAgain()
    {
        Load("Outro");
        Outro front = OutroFront.instance, back = OutroBack.instance;
        // The same pan slide, reusing back's first sprite, is appended to both slide lists. Once
        // back shows its text, the picture must be back at unit scale, left anchor 0 and width
        // 2160.
        var pan = new SlideController { sprite = back.slides[0].sprite, text = "Home", spriteTweenTime = 4f };
        front.slides = front.slides.Append(pan).ToArray();
        back.slides = back.slides.Append(pan).ToArray();
        RunUntil(() => back.text.text == "Home", 40f);
        RectTransform picture = back.GetComponent<RectTransform>();
        Assert.Equal(Vector3.one, picture.localScale);
        Assert.Equal(0f, picture.anchorMin.x);
        Assert.Equal(2160f, picture.sizeDelta.x, 1);
    }
}
