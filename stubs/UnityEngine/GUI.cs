// Stands in for the Unity engine's immediate-mode GUI: each control is recorded with its screen
// rect, and a button is clicked when the mouse is released inside it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
    }

    public class GUIContent
    {
        public string text;

        public GUIContent()
        {
        }

        public GUIContent(string text, string tooltip)
        {
            this.text = text;
        }
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        private static readonly Stack<Vector2> groups = new Stack<Vector2>();
        private static Vector2 offset;

        /// <summary>Where a rect of the GUI lands on the screen, through the open groups and the matrix.</summary>
        internal static Rect Place(Rect position)
        {
            position.x += offset.x;
            position.y += offset.y;
            return matrix.Apply(position);
        }

        internal static bool Control(string kind, Rect position, string text)
        {
            Rect screen = Place(position);
            Engine.Drawn.Add(new Drawing { kind = kind, rect = screen, text = text });
            return kind == "button" && Input.GetMouseButtonUp(0) && screen.Contains(Engine.Mouse);
        }

        internal static void Reset()
        {
            matrix = Matrix4x4.identity;
            groups.Clear();
            offset = new Vector2();
        }

        public static bool Button(Rect position, string text)
        {
            return Control("button", position, text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Control("button", position, text);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            return Control("button", position, content.text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Control("label", position, text);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Control("texture", position, image.name);
        }

        public static void BeginGroup(Rect position)
        {
            groups.Push(offset);
            offset = new Vector2(offset.x + position.x, offset.y + position.y);
        }

        public static void EndGroup()
        {
            offset = groups.Pop();
        }
    }

    /// <summary>
    /// Stacks its controls down from the area's top-left, each as wide as the area, a row a line.
    /// </summary>
    public static class GUILayout
    {
        private const float RowHeight = 20;
        private static Rect area;

        public static void BeginArea(Rect screenRect, GUIContent content)
        {
            area = screenRect;
        }

        public static void EndArea()
        {
        }

        private static Rect Row(string text)
        {
            Rect row = new Rect(area.x, area.y, area.width, RowHeight * text.Split('\n').Length);
            area.y += row.height;
            return row;
        }

        public static bool Button(string text)
        {
            return GUI.Control("button", Row(text), text);
        }

        public static void Label(string text)
        {
            GUI.Control("label", Row(text), text);
        }
    }
}
