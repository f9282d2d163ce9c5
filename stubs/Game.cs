// Stand-in for the game's IL2CPP assembly (namespace Il2Cpp), which is not served here: the
// classes and methods that the mod hooks, each doing the game's plain work. Hooked methods are
// never inlined, so the JIT can't call past a hook.
using System.Runtime.CompilerServices;

namespace Il2Cpp
{
    public class PlayerStats
    {
        public float MaxHealth, Damage, MoveSpeed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Awake() { }
    }

    // The run's experience.
    public class PlayerXp
    {
        public float Experience;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddExperience(float experience)
        {
            Experience += experience;
        }
    }

    public class EarnedGold
    {
        public int _BaseGold_k__BackingField;
        public int _BonusGoldFromFinalUpgrade_k__BackingField;
        public int _BonusGoldFromGoldGainStat_k__BackingField;
        public int _BonusGoldFromCurses_k__BackingField;
        public int _BonusGoldFromDifficulty_k__BackingField;
        public int _BonusGoldFromUnusedCharacter_k__BackingField;
    }

    // The gold that a run earns at its end.
    public static class GoldCalculator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EarnedGold Calculate(int baseGold, int finalUpgrade, int goldGainStat, int curses, int difficulty, int unusedCharacter)
        {
            return new EarnedGold
            {
                _BaseGold_k__BackingField = baseGold,
                _BonusGoldFromFinalUpgrade_k__BackingField = finalUpgrade,
                _BonusGoldFromGoldGainStat_k__BackingField = goldGainStat,
                _BonusGoldFromCurses_k__BackingField = curses,
                _BonusGoldFromDifficulty_k__BackingField = difficulty,
                _BonusGoldFromUnusedCharacter_k__BackingField = unusedCharacter
            };
        }
    }
}
