using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Plays Unity's part for the game: builds scenes 0 and 1, turns typed commands into frames with
    /// mouse and touch input, and prints the screen as text.
    /// </summary>
    public static class Program
    {
        /// <summary>How far the mouse or a finger moves in one frame of a drag, swipe, pinch or pan.</summary>
        private const float PixelsPerFrame = 40;

        public static void Main()
        {
            Start();
            string line;
            while ((line = Console.ReadLine()) != null && Execute(line))
            {
            }
        }

        public static void Start()
        {
            Engine.RegisterScene(0, BuildMenu);
            Engine.RegisterScene(1, BuildMaze);
            Application.LoadLevel(0);
            // The first frame ends by loading the scene, the second runs it.
            Engine.Run(2);
        }

        public static void BuildMenu()
        {
            GameObject menu = new GameObject();
            menu.name = "Menu";
            menu.AddComponent<AudioSource>();
            MenuMain main = menu.AddComponent<MenuMain>();
            main.bgTexture = new Texture2D(1920, 1080) { name = "background" };
            main.logoTexture = new Texture2D(724, 362) { name = "logo" };
            main.creditTexture = new Texture2D(562, 400) { name = "credit" };
            main.style = new GUIStyle();
            main.style2 = new GUIStyle();
            menu.AddComponent<Menu>().Texture = new Texture2D(200, 100) { name = "button" };
        }

        public static void BuildMaze()
        {
            GameObject camera = new GameObject();
            camera.name = "Main Camera";
            camera.AddComponent<Camera>().orthographic = true;
            camera.AddComponent<TouchInput>();
            GameObject maze = new GameObject();
            maze.name = "Maze";
            Test test = maze.AddComponent<Test>();
            test.Width = 10;
            test.Height = 6;
        }

        /// <summary>Runs one command of the host; false when the host ends.</summary>
        public static bool Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float[] n = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
            Vector2[] twoFingers = { new Vector2(Screen.width / 2f - 100, Screen.height / 2f), new Vector2(Screen.width / 2f + 100, Screen.height / 2f) };
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                    break;
                case "wait":
                    Engine.Run((int)n[0]);
                    break;
                case "click":
                    Mouse(new Vector2(n[0], n[1]), new Vector2(n[0], n[1]));
                    break;
                case "drag":
                    Mouse(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]));
                    break;
                case "tap":
                    Fingers(new[] { new Vector2(n[0], n[1]) }, new Vector2());
                    break;
                case "swipe":
                    Fingers(new[] { new Vector2(n[0], n[1]) }, new Vector2(n[2] - n[0], n[3] - n[1]));
                    break;
                case "pinch":
                    Fingers(twoFingers, new Vector2(-n[0] / 2, 0), new Vector2(n[0] / 2, 0));
                    break;
                case "pan":
                    Fingers(twoFingers, new Vector2(n[0], n[1]), new Vector2(n[0], n[1]));
                    break;
                case "show":
                    Console.Write(Engine.ScreenText());
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return !Engine.QuitRequested;
        }

        private static int Steps(Vector2 move)
        {
            return (int)Math.Ceiling(move.magnitude / PixelsPerFrame);
        }

        private static Vector2 Along(Vector2 from, Vector2 move, float part)
        {
            return new Vector2(from.x + move.x * part, from.y + move.y * part);
        }

        /// <summary>
        /// The mouse is pressed at one point, moved a little each frame to the other and released; one
        /// more frame then shows what that did.
        /// </summary>
        private static void Mouse(Vector2 from, Vector2 to)
        {
            Engine.Mouse = from;
            Engine.MouseHeld = true;
            Engine.Run(1);
            int steps = Steps(to - from);
            for (int i = 1; i <= steps; i++)
            {
                Engine.Mouse = Along(from, to - from, (float)i / steps);
                Engine.Run(1);
            }
            Engine.MouseHeld = false;
            Engine.Run(2);
        }

        /// <summary>
        /// Fingers touch the screen at starts (pixels from the top-left), each moves by its move a
        /// little each frame, and they lift; one more frame then shows what that did.
        /// </summary>
        private static void Fingers(Vector2[] starts, params Vector2[] moves)
        {
            int steps = moves.Max(m => Steps(m));
            Func<int, int, Vector2> at = (f, i) =>
            {
                Vector2 p = Along(starts[f], moves[f], steps == 0 ? 0 : Math.Min(i, steps) / (float)steps);
                return new Vector2(p.x, Screen.height - p.y);
            };
            for (int i = 0; i <= steps + 1; i++)
            {
                Engine.Touches = starts.Select((s, f) => new Touch
                {
                    phase = i == 0 ? TouchPhase.Began : i <= steps ? TouchPhase.Moved : TouchPhase.Ended,
                    position = at(f, i),
                    deltaPosition = at(f, i) - at(f, Math.Max(i - 1, 0))
                }).ToArray();
                Engine.Run(1);
            }
            Engine.Touches = new Touch[0];
            Engine.Run(1);
        }
    }
}
