// Stand-in for the Unity engine, a whole host program that no registry serves: only the members the
// mod calls, plus what a host needs to drive it (Engine, new GameObject, SetParent, SendMessage,
// GetTexture, IsKeywordEnabled, GetPosition). It keeps the object tree, runs the frame loop and does
// the real pixel, colour and noise work; it renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class SerializeField : Attribute { }

    public class ExecuteInEditMode : Attribute { }

    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    /// <summary>
    /// The host's side: the scene's objects in creation order and the frame loop.
    /// </summary>
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// Calls Update on each enabled behaviour of each active object; outside play mode only on
        /// classes marked [ExecuteInEditMode]. The keys are down during this frame only.
        /// </summary>
        public static void Frame(bool playing, params KeyCode[] keysDown) {
            Input.keysDown = keysDown;
            foreach (GameObject o in objects.ToArray())
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
                    if (o.activeSelf && b.enabled && (playing || b.GetType().IsDefined(typeof(ExecuteInEditMode), true)))
                        b.Call("Update");
            Input.keysDown = new KeyCode[0];
        }

        /// <summary>
        /// Unloads the scene: active objects are deactivated, so their OnDisable runs, and forgotten.
        /// </summary>
        public static void Clear() {
            foreach (GameObject o in objects.ToArray())
                o.SetActive(false);
            objects.Clear();
        }
    }

    public class GameObject {
        public string name;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public static GameObject Find(string name) {
            return Engine.objects.Find(o => o.activeSelf && o.name == name);
        }

        public void SetActive(bool value) {
            if (value == activeSelf)
                return;
            activeSelf = value;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
                if (b.enabled)
                    b.Call(value ? "OnEnable" : "OnDisable");
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's own components first, then its active children, depth first.
        /// </summary>
        public T GetComponentInChildren<T>() {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null && child.gameObject.activeSelf)
                    found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            if (activeSelf && component is MonoBehaviour b)
                b.Call("OnEnable");
            return component;
        }

        public void SendMessage(string methodName, object value) {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
                b.Call(methodName, value);
        }
    }

    /// <summary>
    /// A destroyed object compares equal to null, as in the engine.
    /// </summary>
    public class Object {
        bool destroyed;

        public static void Destroy(Object obj) {
            obj.destroyed = true;
        }

        public static bool operator ==(Object x, Object y) {
            return ReferenceEquals(x?.destroyed == true ? null : x, y?.destroyed == true ? null : y);
        }

        public static bool operator !=(Object x, Object y) {
            return !(x == y);
        }

        public override bool Equals(object other) {
            return base.Equals(other);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        /// <summary>
        /// Calls the behaviour's message method by name, as the engine does, if the class has one.
        /// </summary>
        internal void Call(string method, params object[] args) {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        }
    }

    public class Transform : Component {
        public Vector3 position;
        internal readonly List<Transform> children = new List<Transform>();
        Transform parent;

        public int childCount => children.Count;

        public Transform Find(string name) {
            return children.Find(c => c.gameObject.name == name);
        }

        public void SetParent(Transform parent) {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    public class Light : Behaviour {
        public float intensity = 1f;
    }

    public class PhysicMaterial {
        public float dynamicFriction = 0.6f;
    }

    public class Collider : Component {
        public PhysicMaterial material = new PhysicMaterial();
    }

    public class Rigidbody : Component {
        public bool freezeRotation;
        public float drag;
        public float angularDrag = 0.05f;
    }

    public class MeshRenderer : Component {
        public Material sharedMaterial;
    }

    public enum LineTextureMode { Stretch, Tile }

    public enum LineAlignment { View, TransformZ }

    public class LineRenderer : Component {
        public Material material;
        public float widthMultiplier = 1f;
        public LineTextureMode textureMode;
        public LineAlignment alignment;
        Vector3[] positions = new Vector3[0];

        public int positionCount {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPositions(Vector3[] points) {
            Array.Copy(points, positions, Math.Min(points.Length, positions.Length));
        }

        public Vector3 GetPosition(int index) {
            return positions[index];
        }
    }

    public class Material {
        public Texture2D mainTexture;
        readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public void SetTexture(string name, Texture2D texture) {
            textures[name] = texture;
        }

        public Texture2D GetTexture(string name) {
            return textures.TryGetValue(name, out Texture2D texture) ? texture : null;
        }

        public void EnableKeyword(string keyword) {
            keywords.Add(keyword);
        }

        public bool IsKeywordEnabled(string keyword) {
            return keywords.Contains(keyword);
        }
    }

    public class Texture2D : Object {
        public readonly int width;
        public readonly int height;
        readonly Color[] pixels;

        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) {
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color) {
            pixels[y * width + x] = color;
        }

        public void SetPixels(Color[] colors) {
            colors.CopyTo(pixels, 0);
        }

        // Uploads the pixels to the graphics card in the engine; nothing renders here.
        public void Apply() { }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color operator *(Color c, float f) {
            return new Color(c.r * f, c.g * f, c.b * f, c.a * f);
        }

        public static Color operator *(Color x, Color y) {
            return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
        }

        public static Color Lerp(Color x, Color y, float t) {
            t = Mathf.Clamp(t, 0, 1);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public static class Mathf {
        public static float Clamp(float value, float min, float max) {
            return Math.Max(min, Math.Min(max, value));
        }

        /// <summary>
        /// Two-dimensional gradient noise: each lattice point gets a gradient picked by hashing its
        /// coordinates, and the corners' contributions are blended with a smooth fade.
        /// </summary>
        public static float PerlinNoise(float x, float y) {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0, u = Fade(fx);
            float bottom = Lerp(Gradient(x0, y0, fx, fy), Gradient(x0 + 1, y0, fx - 1, fy), u);
            float top = Lerp(Gradient(x0, y0 + 1, fx, fy - 1), Gradient(x0 + 1, y0 + 1, fx - 1, fy - 1), u);
            return Clamp((Lerp(bottom, top, Fade(fy)) + 1) / 2, 0, 1);
        }

        static float Fade(float t) {
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        static float Lerp(float a, float b, float t) {
            return a + (b - a) * t;
        }

        // One of the four diagonal gradients, dotted with the offset from its lattice point.
        static float Gradient(int x, int y, float dx, float dy) {
            int h = x * 374761393 + y * 668265263;
            h = (h ^ (h >> 13)) * 1274126177;
            h ^= h >> 16;
            return ((h & 1) == 0 ? dx : -dx) + ((h & 2) == 0 ? dy : -dy);
        }
    }

    public enum LogType { Log }

    public static class Application {
        public static Action<string, string, LogType> logMessageReceivedThreaded;
    }

    public static class Debug {
        /// <summary>
        /// Writes the line to the player log (standard output) and hands it to the log listeners.
        /// </summary>
        public static void Log(object message) {
            Console.WriteLine(message);
            Application.logMessageReceivedThreaded?.Invoke(message.ToString(), Environment.StackTrace, LogType.Log);
        }
    }

    public enum KeyCode { O, CapsLock }

    public static class Input {
        internal static KeyCode[] keysDown = new KeyCode[0];

        public static bool GetKeyDown(KeyCode key) {
            return Array.IndexOf(keysDown, key) >= 0;
        }
    }
}

namespace UnityEngine.UI {
    public class Text : MonoBehaviour {
        public string text = "";
        public Color color = new Color(0, 0, 0, 1);
    }
}
