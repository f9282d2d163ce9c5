/*
 * Edits a run's numbers through three hooks and an F6 menu, all reading the static preference
 * entries made in OnInitializeMelon. New PlayerStats wait in Pending until OnUpdate multiplies and
 * clears them; experience and gold are handled inside the patched calls. OnUpdate also keeps the
 * mouse state and the click blocker in step with the menu. OnGUI toggles the menu on F6, draws it
 * through Ui and writes each control's result back to its entry. Closing the menu saves the
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using HarmonyLib;
using MelonLoader;
using UnityEngine;

[assembly: MelonInfo(typeof(StatEditor.StatEditorMod), "Stat Editor", "1.0.0", "StatEditor")]

namespace StatEditor
{
    public class StatEditorMod : MelonMod
    {
        /// <summary>
        /// These are static so the hook class and Ui can reach them, and all are null until
        /// OnInitializeMelon runs.
        /// </summary>
        public static MelonLogger.Instance Log;
        public static MelonPreferences_Entry<bool> Enabled;
        public static MelonPreferences_Entry<float> XpMultiplier, GoldMultiplier;
        public static MelonPreferences_Entry<float> HealthMultiplier, DamageMultiplier, SpeedMultiplier;
        public static MelonPreferences_Entry<string> FontName;

        // PlayerStats created since the last update. The game sets a new player's base stats
        // after Awake, so the stat edit waits for the next OnUpdate.
        public static readonly List<Il2Cpp.PlayerStats> Pending = new List<Il2Cpp.PlayerStats>();

        /// <summary>
        /// Whether the menu is shown; only F6 in OnGUI flips it.
        /// </summary>
        static bool open;
        /// <summary>
        /// Which tab is current; false means STATS.
        /// </summary>
        static bool rewardsTab;

        public override void OnInitializeMelon()
        {
            Log = LoggerInstance;
            // The first category loads the saved file, so each entry below takes its saved value
            // over its default.
            var category = MelonPreferences.CreateCategory("StatEditor");
            Enabled = category.CreateEntry("Enabled", true);
            XpMultiplier = category.CreateEntry("XpMultiplier", 1f);
            GoldMultiplier = category.CreateEntry("GoldMultiplier", 1f);
            HealthMultiplier = category.CreateEntry("HealthMultiplier", 1f);
            DamageMultiplier = category.CreateEntry("DamageMultiplier", 1f);
            SpeedMultiplier = category.CreateEntry("SpeedMultiplier", 1f);
            // Empty means no font was saved yet.
            FontName = category.CreateEntry("FontName", "");

            HarmonyInstance.Patch(AccessTools.Method(typeof(Il2Cpp.PlayerStats), nameof(Il2Cpp.PlayerStats.Awake)),
                postfix: new HarmonyMethod(typeof(Hooks), nameof(Hooks.PlayerStatsAwakePostfix)));
            HarmonyInstance.Patch(AccessTools.Method(typeof(Il2Cpp.PlayerXp), nameof(Il2Cpp.PlayerXp.AddExperience)),
                prefix: new HarmonyMethod(typeof(Hooks), nameof(Hooks.XpPrefix)));
            HarmonyInstance.Patch(AccessTools.Method(typeof(Il2Cpp.GoldCalculator), nameof(Il2Cpp.GoldCalculator.Calculate)),
                postfix: new HarmonyMethod(typeof(Hooks), nameof(Hooks.GoldPostfix)));
            Log.Msg("Hooks installed: XP, gold and player stats. F6 opens the menu.");
        }

        public override void OnUpdate()
        {
            Ui.PollMouse();
            Ui.UpdateBlocker(open);
            if (Pending.Count == 0) return;
            // When disabled, the pending stats are dropped unscaled, so turning Enabled back on
            // later leaves them at their base values.
            if (Enabled.Value)
            {
                foreach (var stats in Pending)
                {
                    // With base health 100 and HealthMultiplier 2, MaxHealth becomes 200.
                    stats.MaxHealth *= HealthMultiplier.Value;
                    stats.Damage *= DamageMultiplier.Value;
                    stats.MoveSpeed *= SpeedMultiplier.Value;
                }
            }
            // Clearing here scales each stats object once, however many frames follow.
            Pending.Clear();
        }

        public override void OnGUI()
        {
            Event e = Event.current;
            if (e != null && e.type == EventType.KeyDown && e.keyCode == KeyCode.F6)
            {
                // Closing writes every entry to the file, so values changed in the menu outlast
                // the session.
                open = !open;
                if (open) Ui.OnOpen();
                else
                {
                    Ui.OnClose();
                    MelonPreferences.Save();
                }
            }
            if (!open) return;

            // The panel is laid out for 1920x1080 and scaled to the screen's height.
            Ui.Scale = Screen.height / 1080f;
            // On a 2160-high screen the scale is 2, so the 520-wide panel is drawn 1040 wide.
            GUI.matrix = Matrix4x4.Scale(new Vector3(Ui.Scale, Ui.Scale, 1f));
            Ui.Begin();
            // Row reads Ui.Panel, so it is set before any row is drawn.
            Rect p = Ui.Panel = new Rect(60f, 60f, 520f, 340f);
            Ui.Frame(p);
            Ui.Text(new Rect(p.x + 24f, p.y + 18f, 300f, 40f), "STAT EDITOR", Ui.Title, Ui.Accent);
            Ui.Text(new Rect(p.x + p.width - 144f, p.y + 24f, 120f, 20f), "F6 CLOSE", Ui.SmallRight, Ui.Dim);
            if (Ui.Tab(new Rect(p.x + 24f, p.y + 70f, 140f, 30f), "STATS", !rewardsTab)) rewardsTab = false;
            if (Ui.Tab(new Rect(p.x + 172f, p.y + 70f, 140f, 30f), "REWARDS", rewardsTab)) rewardsTab = true;
            // The checkbox's result is written back on every OnGUI call.
            Enabled.Value = Ui.Check(new Rect(p.x + 24f, p.y + 114f, p.width - 48f, 30f), "ENABLED", Enabled.Value);
            if (rewardsTab)
            {
                // Each row has its own stepper id; reward multipliers may go down to 0, stat
                // multipliers no lower than 0.1.
                Row(0, p.y + 160f, "XP", XpMultiplier, 0f);
                Row(1, p.y + 200f, "GOLD", GoldMultiplier, 0f);
            }
            else
            {
                Row(2, p.y + 160f, "HEALTH", HealthMultiplier, 0.1f);
                Row(3, p.y + 200f, "DAMAGE", DamageMultiplier, 0.1f);
                Row(4, p.y + 240f, "MOVE SPEED", SpeedMultiplier, 0.1f);
            }
            if (Ui.Button(new Rect(p.x + 24f, p.y + p.height - 54f, p.width - 48f, 30f), "FONT: " + Ui.FontLabel))
                Ui.NextFont();
            Ui.End();
        }

        // One value's row: its name, a stepper from min to 10 in steps of 0.1, and the value.
        static void Row(int id, float y, string name, MelonPreferences_Entry<float> entry, float min)
        {
            float x = Ui.Panel.x;
            Ui.Text(new Rect(x + 24f, y, 150f, 24f), name, Ui.Label, Color.white);
            entry.Value = Ui.Stepper(id, x + 180f, y, entry.Value, min, 10f, 0.1f);
            // The value is shown with one decimal, as x1.5.
            Ui.Text(new Rect(x + 430f, y, 66f, 24f), "x" + entry.Value.ToString("0.0", CultureInfo.InvariantCulture), Ui.Value, Ui.Accent);
        }

        // The value rounded to the nearest multiple of step.
        public static float Snap(float value, float step)
        {
            // Math.Round rounds ties to even: Snap(1.26, 0.1) gives 13 steps, about 1.3, while
            // Snap(0.25, 0.5) gives a tie of 0.5 steps, rounded to 0.
            return (float)Math.Round(value / step) * step;
        }
    }
}
