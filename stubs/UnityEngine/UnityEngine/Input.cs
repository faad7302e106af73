// Stand-in for Unity's Input: mouse buttons and keys pressed in this frame, set by EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly bool[] mouseDown = new bool[3];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) => mouseDown[button];

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void Clear()
        {
            mouseDown[0] = mouseDown[1] = mouseDown[2] = false;
            keysDown.Clear();
        }
    }
}
