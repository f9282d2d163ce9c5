/*
 * Patch methods that record newly awakened player stats objects in StatEditorMod.Pending, scale
 * positive experience gains before the patched method runs, and scale every gold component after
 * it returns. Both multipliers apply only while StatEditorMod.Enabled is on.
 */
using System;
using HarmonyLib;
using MelonLoader;
using UnityEngine;

namespace StatEditor
{
    internal static class Hooks
    {
        public static void PlayerStatsAwakePostfix(Il2Cpp.PlayerStats __instance)
        {
            // The object is only queued here and is handled elsewhere through Pending.
            StatEditorMod.Pending.Add(__instance);
        }

        public static void XpPrefix(ref float experience)
        {
            // Zero and negative experience pass through unchanged. For example, 10 with a
            // multiplier of 1.5 becomes 15.
            if (StatEditorMod.Enabled.Value && experience > 0f)
                experience = experience * StatEditorMod.XpMultiplier.Value;
        }

        // Scales each of the six earned gold components by the gold multiplier.
        public static void GoldPostfix(Il2Cpp.EarnedGold __result)
        {
            try
            {
                if (__result == null || !StatEditorMod.Enabled.Value) return;
                float m = StatEditorMod.GoldMultiplier.Value;
                // A non-positive multiplier, or one within 0.0001 of 1, leaves every field
                // untouched.
                if (m <= 0f || Math.Abs(m - 1f) < 0.0001f) return;
                __result._BaseGold_k__BackingField = Scale(__result._BaseGold_k__BackingField, m);
                __result._BonusGoldFromFinalUpgrade_k__BackingField = Scale(__result._BonusGoldFromFinalUpgrade_k__BackingField, m);
                __result._BonusGoldFromGoldGainStat_k__BackingField = Scale(__result._BonusGoldFromGoldGainStat_k__BackingField, m);
                __result._BonusGoldFromCurses_k__BackingField = Scale(__result._BonusGoldFromCurses_k__BackingField, m);
                __result._BonusGoldFromDifficulty_k__BackingField = Scale(__result._BonusGoldFromDifficulty_k__BackingField, m);
                __result._BonusGoldFromUnusedCharacter_k__BackingField = Scale(__result._BonusGoldFromUnusedCharacter_k__BackingField, m);
            }
            catch (Exception e) { StatEditorMod.Log.Warning("Gold multiplier failed: " + e.Message); }
        }

        static int Scale(int gold, float m)
        {
            // The product is computed in double and rounded with Math.Round's default to-even
            // rule, so 5 gold at 0.5 gives 2.5, which becomes 2.
            return (int)Math.Round(gold * (double)m);
        }
    }
}
