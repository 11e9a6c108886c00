// Stand-in for the Unity engine, plain: objects and components, a pinhole Camera.main, a raycast
// against collider bounds, and a GUI that prints each Label and DrawTexture call as a line, so a
// run shows what would be drawn. The host sets Time.time and the Screen size.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine types cut down to what the plug-in touches, with no frames: Destroy takes effect at
    /// once, where Unity waits for the end of the frame, and a destroyed GameObject takes its
    /// components but not its child objects with it, where Unity destroys the children too.
    /// </summary>
    public class Object
    {
        private static int nextId;
        private readonly int id = ++nextId;
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return id;
        }

        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Component c in go.components) c.destroyed = true;
            }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            component.Call("Awake");
            return component;
        }

        // Calls the named method on each component, the way the engine calls Awake, LateUpdate and OnGUI.
        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray()) c.Call(methodName);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default;
        }

        /// <summary>
        /// Inactive objects are searched too, while Unity's parameterless GetComponentInParent and
        /// GetComponentInChildren skip them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.children.Count; i++)
            {
                found = transform.children[i].gameObject.GetComponentInChildren<T>();
            }
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal void Call(string methodName)
        {
            // Private methods of base classes are only found on the type that declares them.
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(this, null);
                    return;
                }
            }
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// A plain field that moving the parent leaves alone, unlike Unity, where position is in
        /// world space and children follow their parent.
        /// </summary>
        public Vector3 position;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        // World space; the host places it.
        public Bounds bounds;

        private void Awake()
        {
            all.Add(this);
        }
    }

    public class Camera : MonoBehaviour
    {
        /// <summary>
        /// The last camera to wake, while Unity's Camera.main is the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get; private set; }
        public float fieldOfView = 60f;

        private void Awake()
        {
            main = this;
        }

        // Pixels per unit of sideways offset at depth 1, for a camera that looks along +Z.
        private float Focal => Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        /// <summary>
        /// Camera rotation is ignored and the view is always along +Z, unlike Unity, which uses the
        /// transform's rotation.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(transform.position, new Vector3((pos.x - Screen.width / 2f) / Focal, (pos.y - Screen.height / 2f) / Focal, 1f));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(Screen.width / 2f + d.x * Focal / d.z, Screen.height / 2f + d.y * Focal / d.z, d.z);
        }
    }

    public enum QueryTriggerInteraction
    {
        Collide
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The trigger setting is ignored and each collider counts as its axis-aligned bounds;
        /// Unity tests the collider's own shape and skips disabled colliders and objects inactive
        /// in their hierarchy.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Collider.all)
            {
                if (c == null || !c.gameObject.activeSelf || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // Slab test against the box; a ray that starts inside a collider does not hit it.
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i], lo = c.bounds.min[i], hi = c.bounds.max[i];
                    if (d == 0f)
                    {
                        if (o < lo || o > hi) far = float.NegativeInfinity;
                        continue;
                    }
                    near = Math.Max(near, Math.Min((lo - o) / d, (hi - o) / d));
                    far = Math.Min(far, Math.Max((lo - o) / d, (hi - o) / d));
                }
                if (near < 0f || near > far || near > maxDistance) continue;
                hits.Add(new RaycastHit { collider = c, point = ray.origin + ray.direction * near, distance = near });
            }
            return hits.ToArray();
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 min => center - size * 0.5f;
        public Vector3 max => center + size * 0.5f;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);

        /// <summary>
        /// Any index but 0 or 1 gives z here; Unity throws for an index outside 0 to 2.
        /// </summary>
        public float this[int index] => index == 0 ? x : index == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        /// <summary>
        /// A zero vector gives NaN components here, where Unity returns the zero vector.
        /// </summary>
        public Vector3 normalized => this * (1f / Distance(this, zero));

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Round(float f) => (float)Math.Round(f);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Time
    {
        public static float time { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", x, y, width, height);
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        private readonly int width;
        internal readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        public void Apply()
        {
        }
    }

    public enum FontStyle
    {
        Bold
    }

    public enum TextAnchor
    {
        MiddleCenter
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            normal.textColor = other.normal.textColor;
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Console.WriteLine("Label " + position + " " + text);
        }

        /// <summary>
        /// Any texture but a Texture2D makes the cast throw, and only the first pixel is printed;
        /// Unity draws any texture.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image)
        {
            Console.WriteLine("DrawTexture " + position + " " + ((Texture2D)image).pixels[0]);
        }
    }
}
