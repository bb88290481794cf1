// Stands in for the Unity engine's player: the scene, its frames and the static services the
// scripts call. Engine is the part that the host drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>A control, label or texture drawn by the GUI in the last frame.</summary>
    public class Drawing
    {
        public string kind;
        /// <summary>Screen pixels from the top-left.</summary>
        public Rect rect;
        public string text;

        public override string ToString()
        {
            return kind + " " + rect + " \"" + (text ?? "").Replace("\n", "\\n") + "\"";
        }
    }

    public static class Engine
    {
        public static readonly List<GameObject> Scene = new List<GameObject>();
        public static readonly List<Drawing> Drawn = new List<Drawing>();
        /// <summary>The mouse in screen pixels from the top-left, and whether its button is held.</summary>
        public static Vector2 Mouse;
        public static bool MouseHeld;
        public static Touch[] Touches = new Touch[0];
        public static bool QuitRequested;

        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int levelToLoad = -1;
        private static bool mouseWasHeld;

        public static void RegisterScene(int level, Action build)
        {
            scenes[level] = build;
        }

        /// <summary>
        /// Runs frames: Start on each new script, Update on every script, then OnGUI; a level that
        /// was asked for is loaded at the frame's end.
        /// </summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Input.mouseDown = MouseHeld && !mouseWasHeld;
                Input.mouseUp = !MouseHeld && mouseWasHeld;
                mouseWasHeld = MouseHeld;
                List<MonoBehaviour> scripts = Scene.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
                foreach (MonoBehaviour script in scripts.Where(s => !s.started))
                {
                    script.started = true;
                    Send(script, "Start");
                }
                foreach (MonoBehaviour script in scripts.Where(s => Scene.Contains(s.gameObject)))
                {
                    Send(script, "Update");
                }
                Drawn.Clear();
                foreach (MonoBehaviour script in scripts.Where(s => Scene.Contains(s.gameObject)))
                {
                    GUI.Reset();
                    Send(script, "OnGUI");
                }
                if (levelToLoad >= 0)
                {
                    int level = levelToLoad;
                    levelToLoad = -1;
                    foreach (GameObject gameObject in Scene.ToList())
                    {
                        Object.Destroy(gameObject);
                    }
                    scenes[level]();
                }
            }
        }

        /// <summary>Calls a script's message, private or not, as Unity does; an exception is printed and the frame goes on.</summary>
        internal static void Send(MonoBehaviour script, string message)
        {
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                if (method != null)
                {
                    method.Invoke(script, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        /// <summary>
        /// The last frame's GUI, then each GUIText, GUITexture and sprite object with its place on
        /// the screen in pixels from the top-left.
        /// </summary>
        public static string ScreenText()
        {
            StringBuilder text = new StringBuilder();
            foreach (Drawing drawing in Drawn)
            {
                text.AppendLine(drawing.ToString());
            }
            foreach (GameObject o in Scene)
            {
                GUIText label = o.GetComponent<GUIText>();
                GUITexture texture = o.GetComponent<GUITexture>();
                SpriteRenderer sprite = o.GetComponent<SpriteRenderer>();
                if (label != null)
                {
                    text.AppendFormat("guitext {0} {1:0},{2:0} \"{3}\"\n", o.name, o.transform.position.x * Screen.width + label.pixelOffset.x,
                        Screen.height - o.transform.position.y * Screen.height - label.pixelOffset.y, label.text);
                }
                if (texture != null)
                {
                    Rect r = texture.ScreenRect();
                    r.y = Screen.height - r.y - r.height;
                    text.AppendFormat("guitexture {0} {1} {2}\n", o.name, r, texture.texture.name);
                }
                if (sprite != null)
                {
                    Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
                    text.AppendFormat("sprite \"{0}\" {1} rotation {2} at {3:0},{4:0}\n", o.name,
                        sprite.sprite == null ? "none" : sprite.sprite.name, o.transform.angle, p.x, Screen.height - p.y);
                }
            }
            return text.ToString();
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
        }

        /// <summary>The level is loaded at the end of the frame.</summary>
        public static void LoadLevel(int level)
        {
            Engine.levelToLoad = level;
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public enum ScreenOrientation
    {
        LandscapeLeft
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static ScreenOrientation orientation;
    }

    public enum DeviceType
    {
        Desktop
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return 1f / 60; } }
    }

    /// <summary>Loads from the folder Resources beside the running program.</summary>
    public static class Resources
    {
        private static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Folder, path + (typeof(T) == typeof(TextAsset) ? ".txt" : ".png"));
            if (!File.Exists(file))
            {
                return null;
            }
            if (typeof(T) == typeof(TextAsset))
            {
                return new TextAsset { name = path, text = File.ReadAllText(file) } as T;
            }
            return LoadSprite(file) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Directory.GetFiles(Path.Combine(Folder, path), "*.png").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadSprite(f) as T).ToArray();
        }

        /// <summary>A sprite of the whole PNG, its size read from the header, at 100 pixels a unit.</summary>
        private static Sprite LoadSprite(string file)
        {
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(file))
            {
                stream.ReadExactly(header, 0, header.Length);
            }
            int width = header[16] << 24 | header[17] << 16 | header[18] << 8 | header[19];
            int height = header[20] << 24 | header[21] << 16 | header[22] << 8 | header[23];
            return new Sprite
            {
                name = Path.GetFileNameWithoutExtension(file),
                rect = new Rect(0, 0, width, height),
                bounds = new Bounds { size = new Vector3(width / 100f, height / 100f) }
            };
        }
    }
}
