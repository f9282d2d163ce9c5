/*
 * xUnit tests that load the mod once through the example host and check its three hooks: the saved
 * preference is read, experience and gold are scaled, and spawned stats are multiplied once. Every
 * test class calls Game.Start, whose static constructor does the one-time load in a fresh folder.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using StatEditor;
using Xunit;

// The mod's state is static and it may be loaded once: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    // Loads the mod once, as the example does, in a fresh folder whose preferences file has
    // a saved SpeedMultiplier of 3. No test changes that entry.
    static Game()
    {
        // The preferences path is relative, so this file and every later save stay in the temp
        // folder.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("stateditor").FullName);
        Directory.CreateDirectory("UserData");
        File.WriteAllText("UserData/MelonPreferences.cfg", "[StatEditor]\nSpeedMultiplier = 3\n");
        Program.Start();
    }

    /// <summary>
    /// Empty: calling it only ensures that the static constructor has run.
    /// </summary>
    public static void Start() { }
}

public class HookTests
{
    public HookTests() { Game.Start(); }

    [Fact]
    public void LoadTakesTheSavedPreferencesAndInstallsTheThreeHooks()
    {
        Assert.Equal(3f, StatEditorMod.SpeedMultiplier.Value);
        Assert.True(StatEditorMod.Enabled.Value);
        Assert.Equal(3, Harmony.GetAllPatchedMethods().Count());
    }

    [Fact]
    public void XpIsMultipliedWhenPositiveAndEnabled()
    {
        StatEditorMod.XpMultiplier.Value = 2f;
        var run = new Il2Cpp.PlayerXp();
        run.AddExperience(10f);
        Assert.Equal(20f, run.Experience);
        // A negative gain is not multiplied: 20 - 5 = 15; with the mod disabled, 10 adds as 10,
        // giving 25.
        run.AddExperience(-5f);
        Assert.Equal(15f, run.Experience);
        StatEditorMod.Enabled.Value = false;
        run.AddExperience(10f);
        StatEditorMod.Enabled.Value = true;
        Assert.Equal(25f, run.Experience);
    }

    [Fact]
    public void GoldScalesEachComponentWithTiesToEvenAndLeavesOneOrZero()
    {
        StatEditorMod.GoldMultiplier.Value = 1.5f;
        var gold = Il2Cpp.GoldCalculator.Calculate(7, 2, 4, 6, 8, 10);
        // At 1.5, 7 gives 10.5, which rounds to the even 10; the other components are exact.
        Assert.Equal(new[] { 10, 3, 6, 9, 12, 15 }, Program.Components(gold));
        foreach (float multiplier in new[] { 1f, 0f })
        {
            StatEditorMod.GoldMultiplier.Value = multiplier;
            Assert.Equal(new[] { 7, 2, 4, 6, 8, 10 }, Program.Components(Il2Cpp.GoldCalculator.Calculate(7, 2, 4, 6, 8, 10)));
        }
    }

    [Fact]
    public void SpawnedStatsGetTheirMultipliersOnceAndNoneWhenDisabled()
    {
        StatEditorMod.HealthMultiplier.Value = 2f;
        StatEditorMod.DamageMultiplier.Value = 1.5f;
        var stats = Program.Spawn();
        Program.Frame();
        Program.Frame();
        // Two frames still scale once; move speed is 5 times the saved 3.
        Assert.Equal((200f, 15f, 15f), (stats.MaxHealth, stats.Damage, stats.MoveSpeed));

        StatEditorMod.Enabled.Value = false;
        stats = Program.Spawn();
        Program.Frame();
        StatEditorMod.Enabled.Value = true;
        Program.Frame();
        Assert.Equal((100f, 10f, 5f), (stats.MaxHealth, stats.Damage, stats.MoveSpeed));
    }
}
