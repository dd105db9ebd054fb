// Stand-in for UnityEngine.Input and KeyCode: the mouse and keys the host sets through Engine each frame.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Menu = 319
    }

    public static class Input
    {
        internal static Vector3 currentMouse;
        internal static bool currentDown;
        internal static readonly System.Collections.Generic.HashSet<KeyCode> keysUp = new System.Collections.Generic.HashSet<KeyCode>();

        public static Vector3 mousePosition => currentMouse;

        public static bool GetMouseButton(int button)
        {
            return button == 0 && currentDown;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }
    }
}
