// The start: loads a scene (default Level1), then plays the commands of standard input, one a
// line, printing after each what the screen shows and what the world holds.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using static System.FormattableString;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.LoadScene(args.Length > 0 ? args[0] : "Level1");
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            System.Console.WriteLine("> " + line.Trim());
            Player.Play(line);
            System.Console.WriteLine(Player.Status());
            System.Console.WriteLine(Player.World());
        }
    }
}

// The player's hands: touches and keys, frame by frame.
public static class Player
{
    const float TouchY = 200f;   // below the hero's panel

    public static void Play(string command)
    {
        // Main skips blank lines, so `w` holds at least one word here. The first word picks the
        // command; the rest are a side or a number of seconds.
        string[] w = command.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // Word `i` is read as seconds with the invariant culture, so "1.5" is one and a half
        // seconds in any locale. A missing word gives 1 second, and a word that is not a number
        // throws. For example, "drag left 2.5" gives Seconds(2) = 2.5.
        float Seconds(int i) => w.Length > i ? float.Parse(w[i], CultureInfo.InvariantCulture) : 1f;
        // Only "left" as the second word puts the touch at a quarter of the screen width; any
        // other word, or none, puts it at three quarters. With a width of 800, that is x = 200 or
        // x = 600.
        float x = w.Length > 1 && w[1] == "left" ? Screen.width * 0.25f : Screen.width * 0.75f;
        switch (w[0])
        {
            case "wait":
                Hold(Seconds(1));
                break;
            case "tap":
            case "double":
                // Both taps take three single frames (Began, Stationary, Ended) with the same
                // tapCount. A second of frames with no touches follows, so the result appears in
                // the printed status.
                int taps = w[0] == "double" ? 2 : 1;
                Frame(Touch(x, TouchPhase.Began, taps));
                Frame(Touch(x, TouchPhase.Stationary, taps));
                Frame(Touch(x, TouchPhase.Ended, taps));
                Hold(1f);
                break;
            case "drag":
                Frame(Touch(x, TouchPhase.Began, 1));
                // Word 1 is the side here, so the duration is word 2. The Moved touch stays set
                // for every frame of the hold.
                Hold(Seconds(2), Touch(x, TouchPhase.Moved, 1));
                Frame(Touch(x, TouchPhase.Ended, 1));
                // This clears the touch list after the Ended frame, so no touch stays set for the
                // next command.
                Host.SetTouches();
                break;
            case "block":
                // Two fingers (ids 0 and 1) press at the left and right quarters at once for word
                // 1's seconds. The side word is not used, so the form is "block 2".
                Hold(Seconds(1), Touch(Screen.width * 0.25f, TouchPhase.Stationary, 1), Touch(Screen.width * 0.75f, TouchPhase.Stationary, 1, 1));
                Host.SetTouches();
                break;
            case "spell":
                // The panel's button handler is called directly, not through a touch, and then one
                // frame runs with no touches.
                HeroProperties.Instance.SpellButton();
                Frame();
                break;
            case "escape":
                // The key is down for exactly one frame, then released.
                Host.SetKeys(KeyCode.Escape);
                Host.Frame();
                Host.SetKeys();
                break;
            default:
                // Main still prints status and world after an unknown command.
                System.Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    /// <summary>
    /// Every touch is at height TouchY; only x and the finger id differ between touches.
    /// </summary>
    static Touch Touch(float x, TouchPhase phase, int taps, int finger = 0)
    {
        return new Touch { position = new Vector2(x, TouchY), phase = phase, tapCount = taps, fingerId = finger };
    }

    /// <summary>
    /// Passing no touches runs one frame with an empty touch list.
    /// </summary>
    static void Frame(params Touch[] touches)
    {
        Host.SetTouches(touches);
        Host.Frame();
    }

    /// <summary>
    /// The same touches are kept for every frame of the span.
    /// </summary>
    static void Hold(float seconds, params Touch[] touches)
    {
        Host.SetTouches(touches);
        Host.Run(seconds);
    }

    // One line of what the screen shows.
    public static string Status()
    {
        var s = new StringBuilder(Invariant($"t={Time.time:0.00} {Application.loadedLevelName}"));
        var ui = UIPrimeController.Instance;
        // Unity's bool conversion is false for a missing or destroyed object. It is used
        // throughout this method.
        if (ui)
        {
            // The Outro's HUD is built without bars or labels, so each is guarded. Fill amounts
            // print as fractions, for example 0.35.
            if (ui.healthBar) s.Append(Invariant($" health={ui.healthBar.fillAmount:0.00} mana={ui.manaBar.fillAmount:0.00} score={ui.scoreLabel.text}"));
            if (ui.bossHUD && ui.bossHUD.activeInHierarchy) s.Append(Invariant($" boss={ui.bossHealthBar.fillAmount:0.00}"));
            if (ui.finishLabel && ui.finishLabel.text.Length > 0) s.Append(Invariant($" finish=\"{ui.finishLabel.text}\""));
            // Every HUD built in Scenes has a loading panel, so this is not guarded.
            if (ui.loadingPanel.activeInHierarchy) s.Append(Invariant($" loading=\"{ui.loadingPanel.GetComponent<LoadingScreen>().progressLabel.text}\""));
            if (ui.scorePointsPanel)
                foreach (var hud in ui.scorePointsPanel.GetComponentsInChildren<HUDText>())
                    foreach (var e in hud.entries) s.Append(Invariant($" hud=\"{e.text}\"@{e.alpha:0.00}"));
        }
        var dialog = DialogUI.Instance;
        // A speaker picture that was not found shows as "-".
        if (dialog && dialog.IsConversation)
            s.Append(Invariant($" say=[{(dialog.picture.sprite ? dialog.picture.sprite.name : "-")}] \"{dialog.lineText.text}\""));
        foreach (var video in Object.FindObjectsOfType<GUITexture>())
            s.Append(Invariant($" video={(video.texture ? video.texture.name : "-")}"));
        // Every active Image and non-empty Text is listed only while an Outro layer exists, which
        // happens in the Outro scene.
        if (Object.FindObjectsOfType<Outro>().Length > 0)
        {
            foreach (var image in Object.FindObjectsOfType<Image>().Where(i => i.gameObject.activeInHierarchy))
                s.Append(Invariant($" {image.name}=[{(image.sprite ? image.sprite.name : "-")} {image.canvasRenderer.GetAlpha():0.00}]"));
            foreach (var text in Object.FindObjectsOfType<Text>().Where(i => i.gameObject.activeInHierarchy && i.text.Length > 0))
                s.Append(Invariant($" {text.name}=\"{text.text}\"@{text.canvasRenderer.GetAlpha():0.00}"));
        }
        return s.ToString();
    }

    // One line of the world: the hero, then every NPC (enemies with their health) and its clip.
    public static string World()
    {
        var parts = new List<string>();
        var hero = HeroController.Instance;
        if (hero)
        {
            // Shown health is the hero's full health scaled by the bar. For example, 100 × 0.35
            // prints "35". Without a HUD it prints "?".
            string health = UIPrimeController.Instance ? (hero.health * UIPrimeController.Instance.healthBar.fillAmount).ToString("0", CultureInfo.InvariantCulture) : "?";
            parts.Add(Invariant($"hero x={hero.transform.position.x:0.0} {health}/{hero.health:0} {Playing(hero.heroAnimation)}"));
        }
        // Enemies, which are NPCs, also print current and full health; other NPCs print only
        // position and clips.
        foreach (var npc in Object.FindObjectsOfType<NPCController>())
        {
            var e = npc as EnemyController;
            parts.Add(e ? Invariant($"{npc.GetType().Name} x={npc.transform.position.x:0.0} {e.currentHealth:0}/{e.health:0} {Playing(npc.anim)}")
                        : Invariant($"{npc.GetType().Name} x={npc.transform.position.x:0.0} {Playing(npc.anim)}"));
        }
        return "  world: " + (parts.Count > 0 ? string.Join(" | ", parts) : "-");
    }

    /// <summary>
    /// Lists every clip state currently playing, joined by "+", such as "Attack+Wounded", or "-"
    /// when none is playing.
    /// </summary>
    static string Playing(Animation anim)
    {
        var names = new List<string>();
        foreach (AnimationState state in anim)
            if (anim.IsPlaying(state.name)) names.Add(state.name);
        return names.Count > 0 ? string.Join("+", names) : "-";
    }
}
