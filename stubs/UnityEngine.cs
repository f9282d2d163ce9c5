// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.InputSystem), which is
// not served here: the types and members that the mod calls, each doing its plain work. Nothing
// is rendered: GUI.Box and GUI.Label record what they draw, for the host to show. The host sets
// Event.current, Screen and Mouse.current.
using System;
using System.Collections.Generic;
using Il2CppInterop.Runtime.InteropTypes;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x; this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }
    }

    // Holds only the diagonal: the mod builds nothing but scale matrices.
    public struct Matrix4x4
    {
        public float m00, m11, m22;

        public static Matrix4x4 Scale(Vector3 scale) => new Matrix4x4 { m00 = scale.x, m11 = scale.y, m22 = scale.z };
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }

        public bool Contains(Vector2 point) =>
            point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    }

    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, Repaint, Used }
    public enum KeyCode { None, F6 }
    public enum TextAnchor { MiddleLeft, MiddleCenter, MiddleRight }
    public enum FontStyle { Normal, Bold }
    public enum TextClipping { Overflow, Clip }
    public enum HideFlags { None, HideAndDontSave }
    public enum RenderMode { ScreenSpaceOverlay }

    public class Event
    {
        public static Event current;
        public EventType type;
        public Vector2 mousePosition;
        public int button;
        public KeyCode keyCode;

        public void Use() { type = EventType.Used; }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable fields so the host picks the size; in Unity these are read-only.
        /// </summary>
        public static int width, height;
    }

    public static class GUI
    {
        // What was drawn since the host last cleared it: each box's and label's rect and text.
        public static readonly List<(Rect rect, string text)> Drawn = new List<(Rect, string)>();
        public static Color color = Color.white, contentColor = Color.white;
        public static Matrix4x4 matrix;

        public static void Box(Rect position, string text, GUIStyle style) => Drawn.Add((position, text));
        public static void Label(Rect position, string text, GUIStyle style) => Drawn.Add((position, text));
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public TextClipping clipping;
    }

    public class Object : Il2CppObjectBase
    {
        /// <summary>
        /// Objects stay here for the life of the process, as the stub has no Destroy.
        /// </summary>
        internal static readonly List<Object> Live = new List<Object>();
        public string name;
        public HideFlags hideFlags;

        public Object() { Live.Add(this); }

        public static void DontDestroyOnLoad(Object target) { }   // there are no scenes to unload
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.Live.FindAll(type.IsInstanceOfType).ToArray();
    }

    public class Texture2D : Object
    {
        readonly int width;
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void Apply() { }   // there is no GPU to upload to
    }

    public class Font : Object
    {
        /// <summary>
        /// Set by the constructor here; in Unity, dynamic is read-only and comes from the font
        /// asset.
        /// </summary>
        public readonly bool dynamic;

        public Font(string name, bool dynamic = true)
        {
            this.name = name;
            this.dynamic = dynamic;
        }
    }

    public class Component : Object { }

    public class Transform : Component
    {
        public Transform parent;

        /// <summary>
        /// worldPositionStays is ignored, unlike Unity, which keeps the world position when it is
        /// true.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays) { this.parent = parent; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, offsetMin, offsetMax;
    }

    public class Canvas : Component
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        /// <summary>
        /// Every GameObject gets a RectTransform here, whereas Unity gives a plain Transform unless
        /// the object is made for the UI.
        /// </summary>
        public readonly Transform transform = new RectTransform();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(transform);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.Find(c => c is T) as T;
        public void SetActive(bool value) { activeSelf = value; }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : Component { }

    public class Image : Component
    {
        public Color color;
        public bool raycastTarget;
    }
}

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        /// <summary>
        /// A settable field so the host can press and release it; the Input System's isPressed is
        /// read-only.
        /// </summary>
        public bool isPressed;
    }

    public class Mouse
    {
        public static Mouse current;
        public readonly ButtonControl leftButton = new ButtonControl();
    }
}
