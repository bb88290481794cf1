// Stands in for the Unity engine's scene objects: GameObject, its components and the assets they
// hold.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Removes a GameObject from the scene and sends OnDestroy to its scripts; null, or an object
        /// no longer in the scene, is ignored.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            // Removal happens at once and only for GameObjects, whereas Unity delays destruction
            // to the end of the frame and also destroys components and assets passed to it.
            if (gameObject == null || !Engine.Scene.Remove(gameObject))
            {
                return;
            }
            foreach (MonoBehaviour script in gameObject.components.OfType<MonoBehaviour>())
            {
                Engine.Send(script, "OnDestroy");
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// The name stays null here, where Unity names a new GameObject "New Game Object".
        /// </summary>
        public GameObject()
        {
            AddComponent<Transform>();
            Engine.Scene.Add(this);
        }

        public Transform transform { get { return GetComponent<Transform>(); } }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
        /// <summary>The angle about z, in degrees, that Rotate turned it by.</summary>
        public float angle;

        public void Translate(Vector3 translation)
        {
            Translate(translation.x, translation.y, translation.z);
        }

        public void Translate(float x, float y, float z)
        {
            position = new Vector3(position.x + x, position.y + y, position.z + z);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            // Only the axis's z part counts and is added to angle, while Unity's Rotate turns the
            // rotation about the whole axis.
            this.angle += axis.z * angle;
        }
    }

    public class Camera : Component
    {
        public bool orthographic;
        public float orthographicSize = 5;

        public bool isOrthoGraphic { get { return orthographic; } }

        /// <summary>The scene's first camera.</summary>
        public static Camera main
        {
            // No MainCamera tag is checked, unlike Unity.
            get { return Engine.Scene.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        /// <summary>
        /// Screen pixels from the bottom-left to world units, by the orthographic projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The orthographic flag is never read, so this always projects orthographically, where
            // Unity uses a perspective projection for a perspective camera.
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            return new Vector3(transform.position.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                transform.position.y + (position.y - Screen.height / 2f) * unitsPerPixel, transform.position.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Screen.height / (2 * orthographicSize);
            return new Vector3(Screen.width / 2f + (position.x - transform.position.x) * pixelsPerUnit,
                Screen.height / 2f + (position.y - transform.position.y) * pixelsPerUnit, position.z - transform.position.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    /// <summary>Sound is a device: nothing is played.</summary>
    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class GUIText : Component
    {
        public string text;
        public Font font;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public int fontSize;
        public Vector2 pixelOffset;
    }

    public class GUITexture : Component
    {
        public Texture texture;
        public Rect pixelInset;

        /// <summary>
        /// The screen rect, from the bottom-left: the transform's place and scale are parts of the
        /// screen, the inset is added in pixels.
        /// </summary>
        internal Rect ScreenRect()
        {
            int w = Screen.width, h = Screen.height;
            return new Rect(transform.position.x * w - transform.localScale.x * w / 2 + pixelInset.x,
                transform.position.y * h - transform.localScale.y * h / 2 + pixelInset.y,
                transform.localScale.x * w + pixelInset.width, transform.localScale.y * h + pixelInset.height);
        }

        public bool HitTest(Vector3 screenPosition)
        {
            return ScreenRect().Contains(screenPosition);
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Bounds bounds;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public enum TextAnchor
    {
        MiddleCenter
    }

    public enum TextAlignment
    {
        Center
    }
}
