// Stand-in of the Unity 4.6 engine: Input (state set by the host through UnityRuntime.SetKey/SetMouse), Touch, TouchPhase, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly object s_Lock = new object();
        static Vector3 s_MousePosition;

        internal static void SetKey(KeyCode key, bool down)
        {
            lock (s_Lock)
            {
                if (down) { s_PendingDown.Add(key); s_PendingUp.Remove(key); }
                else s_PendingUp.Add(key);
            }
        }

        internal static void SetMouse(Vector3 position, bool down)
        {
            s_MousePosition = position;
            lock (s_Lock)
            {
                bool held = s_Held.Contains(KeyCode.Mouse0) || s_PendingDown.Contains(KeyCode.Mouse0);
                if (down && !held) SetKey(KeyCode.Mouse0, true);
                else if (!down && held) SetKey(KeyCode.Mouse0, false);
            }
        }

        internal static void BeginFrame()
        {
            lock (s_Lock)
            {
                s_Down.Clear();
                s_Up.Clear();
                foreach (KeyCode k in s_PendingDown) { s_Down.Add(k); s_Held.Add(k); }
                s_PendingDown.Clear();
                List<KeyCode> keep = new List<KeyCode>();
                foreach (KeyCode k in s_PendingUp)
                {
                    if (s_Down.Contains(k)) { keep.Add(k); continue; }   // down this frame: up on the next
                    s_Up.Add(k);
                    s_Held.Remove(k);
                }
                s_PendingUp.Clear();
                foreach (KeyCode k in keep) s_PendingUp.Add(k);
            }
        }

        internal static void EndFrame() { }

        public static bool GetKey(KeyCode key) { lock (s_Lock) return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { lock (s_Lock) return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { lock (s_Lock) return s_Up.Contains(key); }

        /// <summary>
        /// Names go through Enum.TryParse, with a single letter or digit mapped to its KeyCode (for
        /// example "5" becomes Alpha5). Unity's own key names, such as "up" or "left shift", do not
        /// match any member here and read as not pressed.
        /// </summary>
        public static bool GetKey(string name) { KeyCode k; return TryKey(name, out k) && GetKey(k); }
        public static bool GetKeyDown(string name) { KeyCode k; return TryKey(name, out k) && GetKeyDown(k); }
        public static bool GetKeyUp(string name) { KeyCode k; return TryKey(name, out k) && GetKeyUp(k); }

        static bool TryKey(string name, out KeyCode k)
        {
            if (name != null && name.Length == 1 && char.IsLetterOrDigit(name[0]))
                name = char.IsDigit(name[0]) ? "Alpha" + name : name.ToUpperInvariant();
            return System.Enum.TryParse(name, true, out k);
        }

        static KeyCode MouseKey(int button) { return button == 1 ? KeyCode.Mouse1 : button == 2 ? KeyCode.Mouse2 : KeyCode.Mouse0; }

        public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

        /// <summary>
        /// Every virtual button here reads as false and every axis as 0, whatever keys are held.
        /// Unity reads both from the axes set up in the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }

        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool anyKey { get { lock (s_Lock) return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { lock (s_Lock) return s_Down.Count > 0; } }

        /// <summary>
        /// No touches are ever reported, and GetTouch throws for any index. inputString is always
        /// empty, unlike Unity, which returns the characters typed during the frame.
        /// </summary>
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
        public static bool multiTouchEnabled { get; set; }
        public static bool touchSupported { get { return false; } }
        public static bool mousePresent { get { return true; } }
        public static string inputString { get { return ""; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static bool imeIsSelected { get { return false; } }
        public static string compositionString { get { return ""; } }
        public static Vector2 compositionCursorPos { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Delete = 127,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260,
        Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291,
        F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47, Colon = 58, Semicolon = 59, Less = 60,
        Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94,
        Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightCommand = 309, RightApple = 309,
        RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }
}
