// The host's part: plays the game around the mod. It creates the game's fonts, loads the mod
// through the stand-in loader, then runs one frame for each command read from standard input.
using System;
using System.Globalization;
using System.Linq;
using MelonLoader;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Program
{
    /// <summary>
    /// Loaded once by Start and used by every Frame, so Frame needs Start to have run.
    /// </summary>
    static MelonMod mod;
    /// <summary>
    /// One run for the whole session, so successive xp commands add up.
    /// </summary>
    static readonly Il2Cpp.PlayerXp run = new Il2Cpp.PlayerXp();
    /// <summary>
    /// The last position given to click, down, drag or up; MouseEvent stamps it on every event, the
    /// repaint included.
    /// </summary>
    static Vector2 mouse;

    public static void Main()
    {
        Start();
        string line;
        // Input ends at end of stream or at a line that reads quit once trimmed.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(Run(line));
        // The loader saves the preferences when the game quits.
        MelonPreferences.Save();
    }

    public static void Start()
    {
        // The setup runs once, so Main and the tests' loader can both call Start.
        if (mod != null) return;
        // A 1080-high screen gives the mod a scale of 1080 / 1080 = 1, so drawn rects are in
        // screen units.
        Screen.width = 1920;
        Screen.height = 1080;
        Mouse.current = new Mouse();
        new Font("NotoSansSC-ExtraBold");
        new Font("Arial");
        new Font("PixelDigits", false);
        // Load creates the mod named by the assembly's MelonInfo attribute and runs
        // OnInitializeMelon, which reads the preferences and installs the hooks.
        mod = MelonHost.Load(typeof(StatEditor.StatEditorMod).Assembly);
    }

    // Runs one command and its frame, and returns what it prints.
    public static string Run(string line)
    {
        // Runs of spaces give no empty words; a blank line returns nothing and runs no frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // Every word after the command must parse as an invariant float, so "1,5" is rejected
        // before any frame runs.
        var numbers = new float[words.Length - 1];
        for (int i = 1; i < words.Length; i++)
            if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]))
                return "not a number: " + words[i] + "\n";
        switch (words[0])
        {
            case "spawn":
                var stats = Spawn();
                // This frame's OnUpdate applies the multipliers to the new stats, so with health
                // at 2 the line reads health 200.
                Frame();
                return "health " + Show(stats.MaxHealth) + ", damage " + Show(stats.Damage) + ", move speed " + Show(stats.MoveSpeed) + "\n";
            case "xp":
                if (numbers.Length != 1) return "usage: xp N\n";
                run.AddExperience(numbers[0]);
                Frame();
                return "experience " + Show(run.Experience) + "\n";
            case "gold":
                // Whole numbers only: 2.5 fails because (int)2.5 is 2.
                if (numbers.Length != 6 || numbers.Any(n => n != (int)n)) return "usage: gold A B C D E F, six whole numbers\n";
                // The returned components already hold the gold hook's scaling; the following
                // frame does not change them.
                var gold = Il2Cpp.GoldCalculator.Calculate((int)numbers[0], (int)numbers[1], (int)numbers[2], (int)numbers[3], (int)numbers[4], (int)numbers[5]);
                Frame();
                int[] parts = Components(gold);
                return "gold " + string.Join(" ", parts) + ", total " + parts.Sum() + "\n";
            case "key":
                Frame(new Event { type = EventType.KeyDown, keyCode = KeyCode.F6 });
                return "";
            case "click":
                if (!MoveMouse(numbers)) return "usage: click X Y\n";
                // A click is a press and a release delivered in one frame, before its repaint.
                Frame(MouseEvent(EventType.MouseDown), MouseEvent(EventType.MouseUp));
                return "";
            case "down":
            case "drag":
            case "up":
                if (!MoveMouse(numbers)) return "usage: " + words[0] + " X Y\n";
                // Down and drag hold the Input System button and up releases it, separately from
                // the IMGUI events.
                Mouse.current.leftButton.isPressed = words[0] != "up";
                Frame(MouseEvent(words[0] == "down" ? EventType.MouseDown : words[0] == "drag" ? EventType.MouseDrag : EventType.MouseUp));
                return "";
            case "show":
                Frame();
                // Drawn holds only the repaint's output, since Frame clears it before the repaint;
                // blank texts are skipped and each line reads x,y text.
                var shown = GUI.Drawn.Where(d => d.text != "").Select(d => Show(d.rect.x) + "," + Show(d.rect.y) + " " + d.text + "\n");
                var blocker = Blocker();
                return string.Concat(shown) + (blocker == null ? "" : "blocker from " + Show(blocker.anchorMin.x) + "," +
                    Show(blocker.anchorMin.y) + " to " + Show(blocker.anchorMax.x) + "," + Show(blocker.anchorMax.y) + "\n");
            default:
                return "unknown command: " + words[0] + "\n";
        }
    }

    // A new player: Awake, then the game's base stats.
    public static Il2Cpp.PlayerStats Spawn()
    {
        // Awake comes first and the base stats after, so the multipliers applied at the next
        // OnUpdate scale these base values.
        var stats = new Il2Cpp.PlayerStats();
        stats.Awake();
        stats.MaxHealth = 100f;
        stats.Damage = 10f;
        stats.MoveSpeed = 5f;
        return stats;
    }

    // Base, final upgrade, gold-gain stat, curses, difficulty, unused character.
    public static int[] Components(Il2Cpp.EarnedGold gold) => new[]
    {
        gold._BaseGold_k__BackingField, gold._BonusGoldFromFinalUpgrade_k__BackingField,
        gold._BonusGoldFromGoldGainStat_k__BackingField, gold._BonusGoldFromCurses_k__BackingField,
        gold._BonusGoldFromDifficulty_k__BackingField, gold._BonusGoldFromUnusedCharacter_k__BackingField
    };

    // One frame: the update, each IMGUI event in turn, then the repaint.
    public static void Frame(params Event[] events)
    {
        // OnUpdate runs before the events, so a change the events make, such as opening the menu,
        // reaches OnUpdate only in the next frame.
        mod.OnUpdate();
        foreach (var e in events)
        {
            Event.current = e;
            mod.OnGUI();
        }
        // Clearing after the input events keeps only the repaint's drawing.
        GUI.Drawn.Clear();
        Event.current = MouseEvent(EventType.Repaint);
        mod.OnGUI();
    }

    // The click blocker's area while the blocker is shown, else null.
    public static RectTransform Blocker()
    {
        var objects = Resources.FindObjectsOfTypeAll(typeof(GameObject)).Cast<GameObject>().ToList();
        var root = objects.Find(o => o.name == "StatEditorClickBlocker" && o.activeSelf);
        // The blocker root's first child; its RectTransform carries the anchors that show prints.
        return root == null ? null : objects.Find(o => o.transform.parent == root.transform)?.GetComponent<RectTransform>();
    }

    static bool MoveMouse(float[] numbers)
    {
        if (numbers.Length != 2) return false;
        mouse = new Vector2(numbers[0], numbers[1]);
        return true;
    }

    static Event MouseEvent(EventType type) => new Event { type = type, mousePosition = mouse };

    /// <summary>
    /// Up to three decimals with trailing zeros dropped: 200 gives 200 and 1.23456 gives 1.235.
    /// </summary>
    static string Show(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);
}
