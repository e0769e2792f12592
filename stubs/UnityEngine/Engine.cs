// Stand-in for the game engine: time, input, screen, application, camera, IMGUI, assets, audio and
// colliders, as far as the scripts use them.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at a sixtieth of a second here, whereas Unity's deltaTime is a property measured
        /// each frame.
        /// </summary>
        public const float deltaTime = 1f / 60f;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum KeyCode { Escape = 27, F1 = 282 }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        /// <summary>True during the frame for which the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) { return Host.keys.Contains(key); }
        public static Touch[] touches { get { return Host.touches.ToArray(); } }
    }

    public enum ScreenOrientation { Portrait = 1 }

    public static class Screen
    {
        public static int width { get; internal set; } = 900;
        public static int height { get; internal set; } = 1600;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Defaults to the working directory and is set by the host, whereas Unity gives a
        /// per-platform data folder.
        /// </summary>
        public static string persistentDataPath { get; internal set; } = ".";
        /// <summary>Tells the host to end.</summary>
        public static void Quit() { Host.quitRequested = true; }
    }

    /// <summary>Orthographic, looking straight down: screen x follows world x, screen y world z.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get { return Host.Objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // Ignores the camera's rotation and uses only its position and orthographicSize,
            // unlike Unity, which projects through the camera's actual transform.
            return new Vector3(Screen.width / 2f + (p.x - c.x) * PixelsPerUnit, Screen.height / 2f + (p.z - c.z) * PixelsPerUnit, c.y - p.y);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (s.x - Screen.width / 2f) / PixelsPerUnit, c.y - s.z, c.z + (s.y - Screen.height / 2f) / PixelsPerUnit);
        }
    }

    /// <summary>Records what is drawn; a click goes to the first button drawn under it.</summary>
    public static class GUI
    {
        static void Record(string kind, Rect rect, string text)
        {
            Host.drawn.Add(new Drawn { kind = kind, rect = rect, text = text });
        }

        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text); }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record("Button", position, text);
            if (Host.click == null || !position.Contains(Host.click.Value)) return false;
            Host.click = null;
            return true;
        }

        public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, image == null ? "" : image.name); }
    }

    public class GUIStyle
    {
        public string name;
        public int fontSize;
        public GUIStyle(string name) { this.name = name; }
    }

    public class GUISkin : Object
    {
        public GUIStyle[] customStyles = new GUIStyle[0];
        public GUIStyle GetStyle(string styleName) { return customStyles.FirstOrDefault(s => s.name == styleName); }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public static class Resources
    {
        /// <summary>
        /// The file under the Resources folder beside the program whose path without its extension
        /// is the one asked for; null where there is none.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Reads loose files beside the program rather than Unity's built Resources assets. It
            // gives null for any type other than TextAsset or Texture2D.
            string folder = Path.GetDirectoryName(Path.Combine(AppContext.BaseDirectory, "Resources", path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            if (systemTypeInstance == typeof(TextAsset)) return new TextAsset { name = path, bytes = File.ReadAllBytes(file) };
            if (systemTypeInstance == typeof(Texture2D)) return new Texture2D { name = path };
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
    }

    public class AudioClip : Object { }

    /// <summary>No audio device: a clip played is recorded by name for the host.</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Plays nothing and ignores volumeScale, unlike Unity.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { Host.sounds.Add(clip.name); }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Collision
    {
        public Collision(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; }
        public Transform transform { get { return gameObject.transform; } }
    }
}
