// Stand-in for the engine's input: mouse, keys and scroll as the host sets them (seen from the next frame), and the KeyCode enum.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds only a subset of Unity's KeyCode members, but each one present keeps Unity's numeric
    /// value.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Minus = 45,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
    }

    public static class Input
    {
        static readonly List<Action> pending = new List<Action>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        /// <summary>
        /// Always 0 here, unlike Unity, which reports how many touches are on the screen.
        /// </summary>
        public static int touchCount => 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && buttons[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && buttonsDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && buttonsUp[button];

        public static void SetMousePosition(Vector3 position) => pending.Add(() => mousePosition = position);
        public static void SetScrollDelta(Vector2 delta) => pending.Add(() => mouseScrollDelta = delta);
        public static void SetKey(KeyCode key, bool isDown) => pending.Add(() => { if (isDown ? held.Add(key) : held.Remove(key)) (isDown ? down : up).Add(key); });

        public static void SetMouseButton(int button, bool isDown)
        {
            if (button < 0 || button > 2) throw new ArgumentOutOfRangeException(nameof(button));
            pending.Add(() =>
            {
                if (buttons[button] == isDown) return;
                buttons[button] = isDown;
                (isDown ? buttonsDown : buttonsUp)[button] = true;
            });
        }

        internal static void BeginFrame()
        {
            var actions = pending.ToArray();
            pending.Clear();
            foreach (var a in actions) a();
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            Array.Clear(buttonsDown, 0, 3);
            Array.Clear(buttonsUp, 0, 3);
            mouseScrollDelta = Vector2.zero;
        }
    }
}
