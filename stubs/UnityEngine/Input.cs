// Stand-in for the engine's Input and Cursor, not the engine: they read the frame's input that the host sets through Engine.
namespace UnityEngine
{
    public enum KeyCode { E, F, R, Z }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mousePosition;
        public static bool GetKeyDown(KeyCode key) => Engine.keysPressed.Contains(key);
        public static bool GetKey(KeyCode key) => Engine.keysHeld.Contains(key);
        public static bool GetMouseButtonDown(int button) => Engine.mousePressed.Contains(button);

        /// <summary>Only "Mouse ScrollWheel" is an axis here.</summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? Engine.scroll : 0f;
    }
}
