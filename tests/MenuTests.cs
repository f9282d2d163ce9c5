/*
 * xUnit tests that drive the menu through the example's commands and read what the repaint drew
 * from GUI.Drawn. Each test opens the menu with key and closes it before it ends, since the open
 * flag, the tab and the entries are static and shared by every test. Click aims at the centre of
 * the rect recorded for a label.
 */
using System;
using System.IO;
using System.Linq;
using StatEditor;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class MenuTests
{
    public MenuTests() { Game.Start(); }

    [Fact]
    public void F6OpensTheMenuAndClosingSavesTheValues()
    {
        Program.Run("key");
        Assert.Contains("STAT EDITOR", Labels());
        Assert.Contains("STATS", Labels());
        Assert.Contains("REWARDS", Labels());
        StatEditorMod.GoldMultiplier.Value = 2.5f;
        Program.Run("key");
        Assert.DoesNotContain("STAT EDITOR", Labels());
        // This is the temp folder's file, written when the menu closed.
        Assert.Contains("GoldMultiplier = 2.5", File.ReadAllText("UserData/MelonPreferences.cfg"));
    }

    [Fact]
    public void ClicksSelectTheTabFlipTheCheckboxAndStepTheValue()
    {
        Program.Run("key");
        Click("REWARDS");
        Assert.Contains("XP", Labels());
        Click("ENABLED");
        Assert.False(StatEditorMod.Enabled.Value);
        Click("ENABLED");
        Assert.True(StatEditorMod.Enabled.Value);
        // Reset first, as other tests also change this entry; one + step adds 0.1.
        StatEditorMod.XpMultiplier.Value = 1f;
        Click("+");
        Assert.Equal(1.1f, StatEditorMod.XpMultiplier.Value, 4);
        Program.Run("key");
    }

    [Fact]
    public void SliderFollowsTheDragUntilTheButtonIsSeenReleased()
    {
        Program.Run("key");
        Click("REWARDS");
        Rect minus = Find("-");
        // These offsets are this test's assumption of where the stepper's track starts and where
        // its row's middle lies.
        float track = minus.x + 40f, y = minus.y + 12f;
        Program.Run(Invariant($"down {track + 16f} {y}"));
        Assert.Equal(1f, StatEditorMod.XpMultiplier.Value, 4);
        Program.Run(Invariant($"drag {track + 80f} {y + 100f}"));
        // The drag keeps moving the value even though the pointer left the row by 100 units.
        Assert.Equal(5f, StatEditorMod.XpMultiplier.Value, 4);
        // The release is seen only on the real mouse button, with no IMGUI MouseUp.
        Mouse.current.leftButton.isPressed = false;
        Program.Frame();
        // Once the release has been seen, a later drag leaves the value at 5.
        Program.Run(Invariant($"drag {track + 160f} {y}"));
        Assert.Equal(5f, StatEditorMod.XpMultiplier.Value, 4);
        Program.Run(Invariant($"up {track + 160f} {y}"));
        Program.Run("key");
    }

    [Fact]
    public void FontButtonCyclesTheDynamicFontsBackToDefaultAndSavesIt()
    {
        Program.Run("key");
        Assert.Contains("FONT: NOTOSANSSC-EXTRABOLD", Labels());
        Click("FONT: NOTOSANSSC-EXTRABOLD");
        Click("FONT: ARIAL");
        Assert.Contains("FONT: DEFAULT", Labels());
        // The choice is saved at once, before the menu is closed.
        Assert.Contains("FontName = \"default\"", File.ReadAllText("UserData/MelonPreferences.cfg"));
        Click("FONT: DEFAULT");
        Assert.Contains("FONT: NOTOSANSSC-EXTRABOLD", Labels());
        Program.Run("key");
    }

    [Fact]
    public void BlockerCoversThePanelWhileOpenAndIsHiddenOnClose()
    {
        Program.Run("key");
        Rect panel = GUI.Drawn[0].rect;
        // The key's frame ran OnUpdate before the key event, so the blocker appears only on this
        // next frame.
        Program.Frame();
        RectTransform blocker = Program.Blocker();
        // The anchors are the panel plus an 8-unit margin over the 1920x1080 screen, with y
        // flipped: for a panel at x 60 and 520 wide, x runs from 52/1920 to 588/1920.
        Assert.Equal((panel.x - 8f) / 1920f, blocker.anchorMin.x, 4);
        Assert.Equal(1f - (panel.y + panel.height + 8f) / 1080f, blocker.anchorMin.y, 4);
        Assert.Equal((panel.x + panel.width + 8f) / 1920f, blocker.anchorMax.x, 4);
        Assert.Equal(1f - (panel.y - 8f) / 1080f, blocker.anchorMax.y, 4);
        Program.Run("key");
        Program.Frame();
        Assert.Null(Program.Blocker());
    }

    static string[] Labels() => GUI.Drawn.Select(d => d.text).ToArray();

    static Rect Find(string text) => GUI.Drawn.First(d => d.text == text).rect;

    static void Click(string text)
    {
        Rect r = Find(text);
        Program.Run(Invariant($"click {r.x + r.width / 2f} {r.y + r.height / 2f}"));
    }

    static string Invariant(FormattableString text) => FormattableString.Invariant(text);
}
