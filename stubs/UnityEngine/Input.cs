// Stands in for the Unity engine's input: the host sets each frame's mouse and touches.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
        /// <summary>Screen pixels from the bottom-left.</summary>
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        internal static bool mouseDown;
        internal static bool mouseUp;

        /// <summary>Screen pixels from the bottom-left.</summary>
        public static Vector3 mousePosition
        {
            get { return new Vector3(Engine.Mouse.x, Screen.height - Engine.Mouse.y); }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static Touch[] touches { get { return Engine.Touches; } }
        public static int touchCount { get { return Engine.Touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return Engine.Touches[index];
        }
    }
}
