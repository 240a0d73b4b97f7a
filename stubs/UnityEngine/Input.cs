// Stand-in for UnityEngine's Input (Unity cannot be had here): keys, named buttons and axes, mouse and touches
// as the host sets them between frames; a press or release set between frames reads as "down"/"up" for the
// whole next frame (PlayerLoop.Frame latches the edges at its start).
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Only part of Unity's key codes appear here. F13 to F15, the lock keys and the per-joystick
/// buttons, for instance, have no member.
/// </summary>
public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
    Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40,
    RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
    LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Delete = 127,
    Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
    KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
    F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
    JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
    JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
}

public enum TouchPhase
{
    Began,
    Moved,
    Stationary,
    Ended,
    Canceled
}

public struct Touch
{
    public int fingerId { get; set; }
    public Vector2 position { get; set; }
    public Vector2 deltaPosition { get; set; }
    public TouchPhase phase { get; set; }
    public float radius { get; set; }
    public int tapCount { get; set; }
}

public class Input
{
    // Held now; pressed/released since the last frame began; the edges the current frame reads.
    class Edges<T>
    {
        public HashSet<T> held = new HashSet<T>(), pressed = new HashSet<T>(), released = new HashSet<T>(),
            down = new HashSet<T>(), up = new HashSet<T>();

        public void Set(T k, bool isDown)
        {
            if (isDown && held.Add(k)) pressed.Add(k);
            if (!isDown && held.Remove(k)) released.Add(k);
        }

        public void Latch()
        {
            (down, pressed) = (pressed, down);
            (up, released) = (released, up);
            pressed.Clear();
            released.Clear();
        }

        public void Clear()
        {
            held.Clear();
            pressed.Clear();
            released.Clear();
            down.Clear();
            up.Clear();
        }
    }

    static Edges<KeyCode> keys = new Edges<KeyCode>();
    static Edges<string> buttons = new Edges<string>();
    static Dictionary<string, float> axes = new Dictionary<string, float>();
    static Touch[] touchList = new Touch[0];
    static Vector2 scroll, nextScroll;

    public static Vector3 mousePosition { get; private set; }
    public static Vector2 mouseScrollDelta { get { return scroll; } }
    public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
    public static int touchCount { get { return touchList.Length; } }
    public static bool anyKey { get { return keys.held.Count > 0 || buttons.held.Count > 0; } }
    public static bool anyKeyDown { get { return keys.down.Count > 0 || buttons.down.Count > 0; } }

    public static bool GetKey(KeyCode key) { return keys.held.Contains(key); }
    public static bool GetKeyDown(KeyCode key) { return keys.down.Contains(key); }
    public static bool GetKeyUp(KeyCode key) { return keys.up.Contains(key); }
    /// <summary>
    /// An unknown button name reads as not held here, and the same goes for GetButtonDown and
    /// GetButtonUp. Unity instead throws an ArgumentException for a button not set up in the Input
    /// Manager.
    /// </summary>
    public static bool GetButton(string name) { return buttons.held.Contains(name); }
    public static bool GetButtonDown(string name) { return buttons.down.Contains(name); }
    public static bool GetButtonUp(string name) { return buttons.up.Contains(name); }

    public static float GetAxisRaw(string name)
    {
        float v;
        // An axis that was never set reads 0 in this stub. Unity throws an ArgumentException for
        // an axis not set up in the Input Manager.
        return axes.TryGetValue(name, out v) ? v : 0f;
    }

    /// <summary>
    /// The raw value comes back unsmoothed. Unity's GetAxis instead eases keyboard and joystick
    /// axes by the Input Manager's sensitivity and gravity.
    /// </summary>
    public static float GetAxis(string name) { return GetAxisRaw(name); }

    // Host side.
    public static void SetKey(KeyCode key, bool down) { keys.Set(key, down); }
    public static void SetButton(string name, bool down) { buttons.Set(name, down); }
    public static void SetAxis(string name, float value) { axes[name] = value; }
    public static void SetMousePosition(Vector3 position) { mousePosition = position; }
    public static void SetScrollDelta(Vector2 delta) { nextScroll = delta; }
    public static void SetTouches(Touch[] touches) { touchList = touches ?? new Touch[0]; }

    public static void ResetAll()
    {
        keys.Clear();
        buttons.Clear();
        axes.Clear();
        touchList = new Touch[0];
        mousePosition = Vector3.zero;
        scroll = nextScroll = Vector2.zero;
    }

    internal static void BeginFrame()
    {
        keys.Latch();
        buttons.Latch();
        scroll = nextScroll;
        nextScroll = Vector2.zero;
    }
}
