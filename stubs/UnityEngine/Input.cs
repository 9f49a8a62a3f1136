// Stand-in for the Unity engine's input: keys are fed from outside with Input.Press (the player turns typed
// commands into presses). A pressed key is down and held during the next frame, then up.
// KeyCode keeps Unity's numeric values, since the scripts cast ints to KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        JoystickButton0 = 330,
        JoystickButton1 = 331
    }

    public static class Input
    {
        static HashSet<KeyCode> queued = new HashSet<KeyCode>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> released = new HashSet<KeyCode>();

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        // The key goes down during the next frame (GetKeyDown and GetKey true), and up in the frame after.
        public static void Press(KeyCode key)
        {
            queued.Add(key);
        }

        internal static void BeginFrame()
        {
            released = held;
            released.ExceptWith(queued);
            held = queued;
            queued = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            queued.Clear();
            held.Clear();
            released.Clear();
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool anyKey
        {
            get { return held.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return held.Count > 0; }
        }

        public static bool GetMouseButton(int button)
        {
            return held.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return held.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return released.Contains(KeyCode.Mouse0 + button);
        }

        // Unity's default axes: Horizontal and Vertical from the arrow keys, Submit from Return or joystick
        // button 0, Cancel from Escape or joystick button 1.
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return (held.Contains(KeyCode.RightArrow) ? 1f : 0f) - (held.Contains(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical":
                    return (held.Contains(KeyCode.UpArrow) ? 1f : 0f) - (held.Contains(KeyCode.DownArrow) ? 1f : 0f);
                case "Submit":
                    return held.Contains(KeyCode.Return) || held.Contains(KeyCode.JoystickButton0) ? 1f : 0f;
                case "Cancel":
                    return held.Contains(KeyCode.Escape) || held.Contains(KeyCode.JoystickButton1) ? 1f : 0f;
            }
            throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
        }
    }
}
