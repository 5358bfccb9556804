// Stand-in for UnityEngine's Input and KeyCode (Unity engine), written for this project: the host presses keys and holds a finger down.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        // True while a finger is on the screen (the host's joystick is held).
        internal static bool FingerDown;

        public static bool anyKey
        {
            get { return FingerDown || down.Count > 0; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        // The key is down during the next frame only.
        internal static void Press(KeyCode key)
        {
            pending.Add(key);
        }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void Reset()
        {
            pending.Clear();
            down.Clear();
            FingerDown = false;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32
    }
}
