using System;
using System.Collections.Generic;
using HarmonyLib;
using MelonLoader;

[assembly: MelonInfo(typeof(StatEditor.StatEditorMod), "Stat Editor", "1.0.0", "StatEditor")]

namespace StatEditor
{
    public class StatEditorMod : MelonMod
    {
        public static MelonLogger.Instance Log;
        public static MelonPreferences_Entry<bool> Enabled;
        public static MelonPreferences_Entry<float> XpMultiplier, GoldMultiplier;
        public static MelonPreferences_Entry<float> HealthMultiplier, DamageMultiplier, SpeedMultiplier;
        public static MelonPreferences_Entry<string> FontName;

        // PlayerStats created since the last update. The game sets a new player's base stats
        // after Awake, so the stat edit waits for the next OnUpdate.
        public static readonly List<Il2Cpp.PlayerStats> Pending = new List<Il2Cpp.PlayerStats>();

        public override void OnInitializeMelon()
        {
            Log = LoggerInstance;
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
            Log.Msg("Hooks installed: XP, gold and player stats.");
        }

        public override void OnUpdate()
        {
            if (Pending.Count == 0) return;
            if (Enabled.Value)
            {
                foreach (var stats in Pending)
                {
                    stats.MaxHealth *= HealthMultiplier.Value;
                    stats.Damage *= DamageMultiplier.Value;
                    stats.MoveSpeed *= SpeedMultiplier.Value;
                }
            }
            Pending.Clear();
        }

        // The value rounded to the nearest multiple of step.
        public static float Snap(float value, float step)
        {
            return (float)Math.Round(value / step) * step;
        }
    }
}
