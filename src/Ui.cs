/*
 * Immediate-mode menu toolkit drawn from tinted boxes and labels. Begin must run first in each
 * IMGUI pass to record the mouse position and whether this event is a left press. The controls
 * then draw themselves and test that shared click state. End comes last and consumes a press that
 * landed on Panel. While a slider drag is active, PollMouse runs from Update and ends the drag on
 * a real button release. Game fonts are collected on the first open. A separate invisible canvas
 * tracks Panel so that presses on the menu do not reach the game.
 */
using System;
using System.Collections.Generic;
using Il2CppInterop.Runtime;
using MelonLoader;
using UnityEngine;
using UnityEngine.UI;

namespace StatEditor
{
    // Self-made menu: every control is built from filled GUI.Box rectangles and GUI.Label
    // text, and input is read from Event.current.
    internal static class Ui
    {
        internal static readonly Color Back = new Color(0.086f, 0.082f, 0.106f, 0.97f);
        internal static readonly Color FrameOuter = new Color(0.60f, 0.57f, 0.72f, 1f);
        internal static readonly Color FrameInner = new Color(0.27f, 0.25f, 0.36f, 1f);
        internal static readonly Color Line = new Color(0.25f, 0.23f, 0.33f, 1f);
        internal static readonly Color Accent = new Color(0.74f, 0.66f, 1.0f, 1f);
        internal static readonly Color Dim = new Color(0.62f, 0.60f, 0.72f, 1f);
        internal static readonly Color Hover = new Color(1f, 1f, 1f, 0.05f);
        internal static readonly Color Track = new Color(0.22f, 0.20f, 0.30f, 1f);
        internal static readonly Color ButtonBack = new Color(0.17f, 0.16f, 0.23f, 1f);
        internal static readonly Color ButtonHover = new Color(0.30f, 0.27f, 0.42f, 1f);

        /// <summary>
        /// These styles stay null until EnsureStyles first runs from Begin.
        /// </summary>
        internal static GUIStyle Title, Label, Value, Center, SmallRight;
        /// <summary>
        /// End and UpdateBlocker read this rectangle in IMGUI coordinates; with zero width,
        /// UpdateBlocker skips positioning the blocker.
        /// </summary>
        internal static Rect Panel;
        /// <summary>
        /// UpdateBlocker multiplies IMGUI coordinates by this factor to get screen pixels.
        /// </summary>
        internal static float Scale = 1f;
        internal static Vector2 MousePos;
        internal static string FontLabel = "DEFAULT";

        static Texture2D whiteTex;
        static GUIStyle solid;
        static bool click;                 // a left-button press happened in this IMGUI event
        static bool sawPressed;            // saw the button actually pressed during a drag
        /// <summary>
        /// These input counters exist only for the summary that OnClose logs.
        /// </summary>
        static int evDown, evUp, evDrag;
        static int pollPressed, pollErrors;
        /// <summary>
        /// -1 means no drag is active; otherwise it holds the id of the slider being dragged.
        /// </summary>
        static int activeSlider = -1;
        static bool fontsLoaded;
        static readonly List<Font> fonts = new List<Font>();
        /// <summary>
        /// -1 selects Unity's default font, which means a null font on every style.
        /// </summary>
        static int fontIndex = -1;

        // Click blocker. The game reads the mouse itself, so a click on the panel would
        // also reach the game behind it. An invisible input blocker is kept exactly
        // behind the panel, so clicks on the panel land on the blocker instead.
        static GameObject blockerRoot;
        static RectTransform blockerRect;
        /// <summary>
        /// After the first exception this stays true, and UpdateBlocker then does nothing.
        /// </summary>
        static bool blockerFailed;

        internal static void OnOpen()
        {
            // Counters restart here so the log in OnClose covers a single open session.
            pollErrors = pollPressed = evDrag = evUp = evDown = 0;
            activeSlider = -1;
            // Fonts are looked up once, on the first open.
            if (!fontsLoaded) LoadFonts();
        }

        internal static void OnClose()
        {
            activeSlider = -1;
            StatEditorMod.Log.Msg("Menu input: " + evDown + " down, " + evUp + " up, " + evDrag +
                                  " drag events; button seen held on " + pollPressed + " frames, " +
                                  pollErrors + " read errors.");
        }

        /// <summary>Slider tracking via direct Mouse state, called from Update().</summary>
        internal static void PollMouse()
        {
            // There is nothing to track unless a slider grab is in progress.
            if (activeSlider == -1) return;
            try
            {
                var mouse = UnityEngine.InputSystem.Mouse.current;
                if (mouse == null) return;
                // A release only ends the drag after a held frame has been seen since the grab,
                // because Slider clears sawPressed when it starts one. Without this, an early
                // frame that reads the button as up would end the drag at once.
                if (mouse.leftButton.isPressed)
                {
                    sawPressed = true;
                    pollPressed++;
                }
                else if (sawPressed)
                {
                    activeSlider = -1;   // genuine release
                    sawPressed = false;
                }
            }
            catch (Exception) { pollErrors++; }
        }

        /// <summary>Read this frame's input before drawing anything (IMGUI).</summary>
        internal static void Begin()
        {
            EnsureStyles();
            // The flag is cleared on every pass, so only the pass whose event is a left MouseDown
            // sees a click.
            click = false;
            Event e = Event.current;
            if (e == null) return;
            MousePos = e.mousePosition;
            switch (e.type)
            {
                case EventType.MouseDown:
                    if (e.button == 0)
                    {
                        evDown++;
                        activeSlider = -1;   // a prior drag must not swallow this click
                        click = true;
                    }
                    break;
                case EventType.MouseUp:
                    evUp++;
                    // A release of any button ends a drag.
                    activeSlider = -1;
                    break;
                case EventType.MouseDrag:
                    evDrag++;
                    break;
            }
        }

        /// <summary>End of IMGUI pass: consume clicks that landed inside the panel.</summary>
        internal static void End()
        {
            try
            {
                Event e = Event.current;
                // Only presses inside Panel are consumed; presses elsewhere stay available to
                // other IMGUI code.
                if (e != null && click && Panel.Contains(MousePos)) e.Use();
            }
            catch (Exception) { }
            // Tints are reset so drawing that happens after the menu is not coloured.
            GUI.color = Color.white;
            GUI.contentColor = Color.white;
        }

        static bool Clicked(Rect r)
        {
            return click && r.Contains(MousePos);
        }

        static void EnsureStyles()
        {
            // Unity's null check is also true for destroyed objects, so the texture and solid
            // style are rebuilt if the texture is lost. HideAndDontSave keeps the texture hidden
            // and out of scene unloads.
            if (solid == null || whiteTex == null)
            {
                whiteTex = new Texture2D(1, 1);
                whiteTex.hideFlags = HideFlags.HideAndDontSave;
                whiteTex.SetPixel(0, 0, Color.white);
                whiteTex.Apply();
                solid = new GUIStyle();
                solid.normal.background = whiteTex;
            }
            // If fonts were loaded before the styles existed, ApplyFont hands them the current
            // choice here.
            if (Title == null)
            {
                Title = Make(30, TextAnchor.MiddleLeft);
                Label = Make(16, TextAnchor.MiddleLeft);
                Value = Make(16, TextAnchor.MiddleRight);
                Center = Make(16, TextAnchor.MiddleCenter);
                SmallRight = Make(12, TextAnchor.MiddleRight);
                ApplyFont();
            }
        }

        static GUIStyle Make(int size, TextAnchor anchor)
        {
            // All text styles are bold and white and overflow their rectangle instead of clipping,
            // so colour comes only from Text's contentColor.
            return new GUIStyle
            {
                fontSize = size,
                fontStyle = FontStyle.Bold,
                alignment = anchor,
                clipping = TextClipping.Overflow,
                normal = { textColor = Color.white }
            };
        }

        // ---- drawing ----

        internal static void Fill(Rect r, Color c)
        {
            // The white texture is tinted through GUI.color, which is then reset so later boxes
            // are not tinted.
            GUI.color = c;
            GUI.Box(r, "", solid);
            GUI.color = Color.white;
        }

        internal static void Outline(Rect r, Color c, float t)
        {
            // Top and bottom strips span the full width. The side strips are shortened by 2t so
            // the corners are not drawn twice; with a height of 100 and t of 4, each side is 92
            // tall and starts at y+4.
            Fill(new Rect(r.x, r.y, r.width, t), c);
            Fill(new Rect(r.x, r.y + r.height - t, r.width, t), c);
            Fill(new Rect(r.x, r.y + t, t, r.height - 2 * t), c);
            Fill(new Rect(r.x + r.width - t, r.y + t, t, r.height - 2 * t), c);
        }

        internal static void Text(Rect r, string text, GUIStyle style, Color c)
        {
            GUI.contentColor = c;
            GUI.Label(r, text, style);
            GUI.contentColor = Color.white;
        }

        internal static void Frame(Rect r)
        {
            Fill(r, Back);
            Outline(r, FrameOuter, 4f);
            // A 1-pixel inner line is inset 8 pixels on every side.
            Outline(new Rect(r.x + 8f, r.y + 8f, r.width - 16f, r.height - 16f), FrameInner, 1f);
            // 16-pixel squares are pushed 4 pixels outward past each corner of the outer border.
            Corner(r.x - 4f, r.y - 4f, 16f);
            Corner(r.x + r.width - 16f + 4f, r.y - 4f, 16f);
            Corner(r.x - 4f, r.y + r.height - 16f + 4f, 16f);
            Corner(r.x + r.width - 16f + 4f, r.y + r.height - 16f + 4f, 16f);
        }

        static void Corner(float x, float y, float s)
        {
            // Nested squares of 16, 10 and 4 pixels give border, gap and accent dot.
            Fill(new Rect(x, y, s, s), FrameOuter);
            Fill(new Rect(x + 3f, y + 3f, s - 6f, s - 6f), Back);
            Fill(new Rect(x + 6f, y + 6f, s - 12f, s - 12f), Accent);
        }

        internal static bool Button(Rect r, string text)
        {
            bool hover = r.Contains(MousePos);
            Fill(r, hover ? ButtonHover : ButtonBack);
            Outline(r, hover ? Accent : FrameInner, 2f);
            Text(r, text, Center, Color.white);
            // The button draws on every pass but reports true only in the pass holding a press
            // inside it.
            return Clicked(r);
        }

        internal static bool Tab(Rect r, string text, bool selected)
        {
            bool hover = r.Contains(MousePos);
            Fill(r, selected ? Accent : (hover ? ButtonHover : ButtonBack));
            // Selected tabs show Back-coloured text on the Accent fill.
            Text(r, text, Center, selected ? Back : Color.white);
            return Clicked(r);
        }

        internal static bool Check(Rect r, string text, bool value)
        {
            // The 20-pixel box is centred vertically in the row.
            var box = new Rect(r.x, r.y + (r.height - 20f) / 2f, 20f, 20f);
            Fill(box, ButtonBack);
            Outline(box, r.Contains(MousePos) ? Accent : FrameOuter, 2f);
            if (value) Fill(new Rect(box.x + 5f, box.y + 5f, 10f, 10f), Accent);
            Text(new Rect(r.x + 30f, r.y, r.width - 30f, r.height), text, Label, Color.white);
            // The clickable width is capped at 420 from the left edge. The toggled value is only
            // returned, so the caller must store it.
            return Clicked(new Rect(r.x, r.y, Mathf.Min(r.width, 420f), r.height)) ? !value : value;
        }

        /// <summary>A slider whose drag survives leaving the handle. Hold the button on it,
        /// move away, the value follows; release anywhere ends the drag. A release that IMGUI
        /// misses is caught by PollMouse(), which checks the real mouse button.</summary>
        static float Slider(int id, Rect r, float value, float min, float max)
        {
            // The grab area is 8 pixels wider on each side and 4 pixels taller above and below the
            // track.
            var grab = new Rect(r.x - 8f, r.y - 4f, r.width + 16f, r.height + 8f);
            if (Clicked(grab))
            {
                activeSlider = id;
                sawPressed = false;
            }
            if (activeSlider == id)
            {
                // While dragging, the mouse x maps linearly onto the range even outside the track.
                // With r.x 100, width 160, mouse x 180, min 0 and max 2, t is 0.5 and the value is
                // 1.
                float t = Mathf.Clamp01((MousePos.x - r.x) / r.width);
                value = min + t * (max - min);
            }
            // If max is not above min, the fill collapses to 0 instead of dividing by zero.
            float frac = max > min ? Mathf.Clamp01((value - min) / (max - min)) : 0f;
            float cy = r.y + r.height / 2f;
            bool highlighted = activeSlider == id || grab.Contains(MousePos);
            Fill(new Rect(r.x, cy - 3f, r.width, 6f), Track);
            Fill(new Rect(r.x, cy - 3f, r.width * frac, 6f), Accent);
            float hx = r.x + r.width * frac;
            // The handle turns white while dragged or hovered, and a Back-coloured notch is drawn
            // on top.
            Fill(new Rect(hx - 6f, cy - 10f, 12f, 20f), highlighted ? Color.white : FrameOuter);
            Fill(new Rect(hx - 2f, cy - 6f, 4f, 12f), Back);
            return value;
        }

        internal static float Stepper(int id, float x, float y, float value, float min, float max, float step)
        {
            // The minus button sits at x, the 160-wide slider at x+40, and the plus button at
            // x+214, spanning 240 pixels.
            if (Button(new Rect(x, y, 26f, 24f), "-")) value -= step;
            value = Slider(id, new Rect(x + 40f, y + 2f, 160f, 20f), value, min, max);
            if (Button(new Rect(x + 214f, y, 26f, 24f), "+")) value += step;
            // Every path ends through StatEditorMod.Snap with the step and then a clamp, so
            // pressing minus at min returns min.
            return Mathf.Clamp(StatEditorMod.Snap(value, step), min, max);
        }

        // ---- game fonts ----

        static void LoadFonts()
        {
            // The flag is set before the lookup, so a failure is not retried on later opens.
            fontsLoaded = true;
            try
            {
                var all = Resources.FindObjectsOfTypeAll(Il2CppType.Of<Font>());
                var found = new List<string>();
                for (int i = 0; i < all.Length; i++)
                {
                    // TryCast yields null for objects that are not fonts, and those are skipped.
                    Font f = all[i] == null ? null : all[i].TryCast<Font>();
                    if (f == null) continue;
                    bool dyn = false;
                    // If reading dynamic throws, the font counts as fixed size and is skipped.
                    try { dyn = f.dynamic; } catch (Exception) { }
                    found.Add(f.name + (dyn ? "" : " (fixed size, skipped)"));
                    if (!dyn) continue;
                    bool dup = false;
                    // Fonts are deduplicated by name, keeping the first one found.
                    for (int k = 0; k < fonts.Count; k++) if (fonts[k].name == f.name) dup = true;
                    if (!dup) fonts.Add(f);
                }
                StatEditorMod.Log.Msg("Fonts found: " + (found.Count == 0 ? "none" : string.Join(", ", found)));

                // Use the saved font. With none saved, prefer a Noto Sans SC ExtraBold font,
                // then the first font that is not Arial, Legacy or Liberation.
                string saved = StatEditorMod.FontName.Value ?? "";
                fontIndex = -1;
                // A saved "default" keeps fontIndex at -1.
                if (saved != "default")
                {
                    // An exact name match is tried first.
                    for (int i = 0; i < fonts.Count && fontIndex == -1; i++)
                        if (fonts[i].name == saved) fontIndex = i;
                    // The fallbacks run only when nothing is saved; a saved name that matches no
                    // loaded font leaves the default in place.
                    for (int i = 0; i < fonts.Count && fontIndex == -1 && saved == ""; i++)
                    {
                        // Separators are removed and case is ignored, so "NotoSansSC-ExtraBold"
                        // becomes "notosansscextrabold".
                        string n = fonts[i].name.Replace("-", "").Replace(" ", "").Replace("_", "").ToLowerInvariant();
                        if (n.Contains("notosanssc") && n.Contains("extrabold")) fontIndex = i;
                    }
                    for (int i = 0; i < fonts.Count && fontIndex == -1 && saved == ""; i++)
                        if (fonts[i].name.IndexOf("Arial", StringComparison.OrdinalIgnoreCase) < 0 &&
                            fonts[i].name.IndexOf("Legacy", StringComparison.OrdinalIgnoreCase) < 0 &&
                            fonts[i].name.IndexOf("Liberation", StringComparison.OrdinalIgnoreCase) < 0)
                            fontIndex = i;        // whatever non-Arial font is there
                }
                // ApplyFont also updates FontLabel even if the styles do not exist yet.
                ApplyFont();
            }
            catch (Exception e) { StatEditorMod.Log.Warning("Could not look up game fonts: " + e.Message); }
        }

        internal static void NextFont()
        {
            if (!fontsLoaded) LoadFonts();
            // The index cycles through the loaded fonts and then back to default; with three fonts
            // it goes -1, 0, 1, 2, -1.
            fontIndex++;
            if (fontIndex >= fonts.Count) fontIndex = -1;
            ApplyFont();
            // The choice is saved as the font's name, or as "default", and read back by LoadFonts
            // on the next session.
            StatEditorMod.FontName.Value = fontIndex == -1 ? "default" : fonts[fontIndex].name;
            MelonPreferences.Save();
        }

        static void ApplyFont()
        {
            try
            {
                Font f = fontIndex >= 0 && fontIndex < fonts.Count ? fonts[fontIndex] : null;
                if (f != null && f.WasCollected) f = null;   // never hold a stale handle
                FontLabel = f == null ? "DEFAULT" : f.name.ToUpperInvariant();
                // Before EnsureStyles has run only the label changes; EnsureStyles calls this
                // again once the styles exist.
                if (Title == null) return;
                Title.font = f;
                Label.font = f;
                Value.font = f;
                Center.font = f;
                SmallRight.font = f;
            }
            catch (Exception) { }
        }

        // ---- click blocker ----

        /// <summary>Keep an invisible Screen Overlay canvas exactly behind the panel while
        /// the menu is open, so mouse clicks land on the blocker instead of the game.
        /// IMGUI alone cannot stop this: the game polls the hardware mouse directly, so
        /// Event.Use() does not swallow the click.</summary>
        internal static void UpdateBlocker(bool show)
        {
            if (blockerFailed) return;
            try
            {
                // The canvas is only built when one is needed for showing, and a collected one is
                // rebuilt.
                if (blockerRoot == null || blockerRoot.WasCollected)
                {
                    if (!show) return;
                    blockerRoot = new GameObject("StatEditorClickBlocker");
                    UnityEngine.Object.DontDestroyOnLoad(blockerRoot);
                    var canvas = blockerRoot.AddComponent<Canvas>();
                    canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                    // A high sorting order puts the overlay above lower-ordered overlay canvases.
                    canvas.sortingOrder = 32000;
                    // The GraphicRaycaster lets the UI event system hit the Image.
                    blockerRoot.AddComponent<GraphicRaycaster>();
                    var area = new GameObject("Area");
                    area.transform.SetParent(blockerRoot.transform, false);
                    var img = area.AddComponent<Image>();
                    img.color = Color.clear;   // invisible, still raycasts
                    img.raycastTarget = true;
                    blockerRect = area.GetComponent<RectTransform>();
                }
                // The blocker is deactivated rather than destroyed when the menu hides.
                if (blockerRoot.activeSelf != show) blockerRoot.SetActive(show);
                // Positioning is skipped while hidden or before the panel has a width.
                if (!show || blockerRect == null || Panel.width <= 0f) return;

                // IMGUI coordinates are top-left and scaled by Ui.Scale; the overlay
                // canvas is anchored in normalized bottom-left coordinates.
                float sw = Screen.width, sh = Screen.height;
                // The panel is padded by 8 units per side. With Panel.x 200, Scale 1.5 and a
                // 1920-wide screen, x0 is 288 pixels, giving an anchor of 0.15.
                float x0 = (Panel.x - 8f) * Scale;
                float x1 = (Panel.x + Panel.width + 8f) * Scale;
                // The y axis is flipped. With Panel.y 100, Scale 1.5 and a 1080-high screen, yTop
                // is 1 - 138/1080, about 0.872.
                float yTop = 1f - (Panel.y - 8f) * Scale / sh;
                float yBot = 1f - (Panel.y + Panel.height + 8f) * Scale / sh;
                blockerRect.anchorMin = new Vector2(Mathf.Clamp01(x0 / sw), Mathf.Clamp01(yBot));
                blockerRect.anchorMax = new Vector2(Mathf.Clamp01(x1 / sw), Mathf.Clamp01(yTop));
                // Zero offsets make the rectangle fill exactly the anchor box.
                blockerRect.offsetMin = Vector2.zero;
                blockerRect.offsetMax = Vector2.zero;
            }
            catch (Exception e)
            {
                // A single failure disables the blocker from then on, and the menu keeps working
                // without it.
                blockerFailed = true;
                StatEditorMod.Log.Warning("Click blocker unavailable, clicks may reach the game behind the menu: " + e.Message);
            }
        }
    }
}
