using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's scenes and plays them with the example's own commands.</summary>
public abstract class GameTest
{
    protected static void Load(string scene, int seed = 7)
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Host.Reset();
        UnityEngine.Random.seed = seed;
        HeroController.blockAnyAttack = false;
        WeaponController.heroAttack = false;
        Scenes.Register();
        Host.LoadScene(scene);
    }

    /// <summary>The level loaded, its fly-in over, the archer's talk tapped through, archer and enemies gone.</summary>
    protected static void Begin(string level = "Level1", int seed = 7)
    {
        Load(level, seed);
        RunUntil(() => !GameController.Instance.IsIdlePhase, 10f);
        RunUntil(() => DialogUI.Instance.IsConversation, 5f);
        while (DialogUI.Instance.IsConversation) Play("tap left");
        UnityEngine.Object.Destroy(All<ArcherController>()[0].gameObject);
        Clear();
    }

    protected static void Play(params string[] commands)
    {
        foreach (string c in commands) Player.Play(c);
    }

    protected static void Run(float seconds) { Host.Run(seconds); }

    protected static void RunUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += Time.deltaTime) Host.Frame();
        Assert.True(condition(), "not reached in " + seconds + " s");
    }

    protected static HeroController Hero { get { return HeroController.Instance; } }
    protected static UIPrimeController Hud { get { return UIPrimeController.Instance; } }
    protected static float HeroHealth { get { return Hud.healthBar.fillAmount * Hero.health; } }
    protected static float HeroMana { get { return Hud.manaBar.fillAmount * Hero.mana; } }
    protected static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

    /// <summary>The enemies of the field, but for the one given.</summary>
    protected static void Clear(EnemyController keep = null)
    {
        foreach (EnemyController e in All<EnemyController>())
            if (e != keep) UnityEngine.Object.Destroy(e.gameObject);
        foreach (NPCSpawner s in All<NPCSpawner>()) UnityEngine.Object.Destroy(s.gameObject);
        Host.Frame();
        GameController.Instance.Enemies.RemoveAll(t => t == null);
    }

    /// <summary>An enemy from the level's prefabs, dx ahead of the hero, as GameController brings one.</summary>
    protected static T Bring<T>(float dx) where T : EnemyController
    {
        GameController gc = GameController.Instance;
        Transform prefab = gc.enemyPrefabs.Concat(new[] { gc.bossPrefab })
            .Select(p => p.GetComponent<NPCSpawner>() ? p.GetComponent<NPCSpawner>().npcToSpawn : p)
            .First(p => p.GetComponent<EnemyController>() != null && p.GetComponent<EnemyController>().GetType() == typeof(T));
        var t = (Transform)UnityEngine.Object.Instantiate(prefab, Hero.transform.position + new Vector3(dx, 0f, 0f), Quaternion.Euler(0f, 270f, 0f));
        gc.Enemies.Add(t);
        Host.Frame();
        return t.GetComponent<T>();
    }

    /// <summary>Touches held for one frame at x (below the hero's panel).</summary>
    protected static void Touch(TouchPhase phase, int taps, params float[] xs)
    {
        Host.SetTouches(xs.Select((x, i) => new UnityEngine.Touch { position = new Vector2(x, 200f), phase = phase, tapCount = taps, fingerId = i }).ToArray());
        Host.Frame();
        Host.SetTouches();
    }

    protected const float Left = 320f, Right = 960f;

    /// <summary>The hero at the boss trigger, the field cleared until the boss comes.</summary>
    protected static BossController BringBoss()
    {
        Hero.transform.position = UnityEngine.Object.FindObjectsOfType<BossTrigger>()[0].transform.position;
        Func<BossController> boss = () => All<BossController>().FirstOrDefault();
        RunUntil(() =>
        {
            foreach (EnemyController e in All<EnemyController>())
                if (!(e is BossController)) UnityEngine.Object.Destroy(e.gameObject);
            GameController.Instance.Enemies.RemoveAll(t => t == null);
            return boss() != null;
        }, 10f);
        Host.Frame();
        return boss();
    }

    /// <summary>An enemy brought dx ahead that takes hits but does not act.</summary>
    protected static T Dummy<T>(float dx) where T : EnemyController
    {
        T e = Bring<T>(dx);
        e.enabled = false;
        return e;
    }

    protected static string Playing(Animation anim)
    {
        foreach (AnimationState s in anim)
            if (anim.IsPlaying(s.name)) return s.name;
        return "";
    }
}
