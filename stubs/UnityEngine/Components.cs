// Stand-in for Unity's rendering, sound, camera, input and GUI members that the game calls: they
// keep their values plainly (nothing is drawn or heard); sounds and labels go to the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Bounds bounds { get; }
        public Sprite() { }
        /// <summary>
        /// Unity gives Sprite no public constructor (sprites come from assets or Sprite.Create);
        /// here a sprite is only a name and a size, and its bounds are centred on zero.
        /// </summary>
        public Sprite(string name, Vector2 size) { this.name = name; bounds = new Bounds(Vector3.zero, size); }
    }

    public class Renderer : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public override Bounds bounds
        {
            get
            {
                // The box sits on the transform position and scales the sprite size by the
                // absolute scale alone, ignoring rotation and pivot, whereas Unity's renderer
                // bounds enclose the rotated sprite in world space.
                Vector3 size = sprite == null ? Vector3.zero : sprite.bounds.size, s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y), size.z * Math.Abs(s.z)));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];
        internal Color startColor = Color.white, endColor = Color.white;
        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// Any name is accepted and stored here; Unity sets only parameters that the controller
        /// defines and logs a warning for any other name.
        /// </summary>
        public void SetInteger(string name, int value) => ints[name] = value;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        /// <summary>
        /// No clip is needed here: a positive volume prints the object's name and a zero volume
        /// prints nothing.
        /// </summary>
        public void Play()
        {
            if (volume > 0) Host.Print("sound " + name);
        }
    }

    // Orthographic, looking along +z from its position.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;
        public float aspect => (float)Screen.width / Screen.height;
        public static Camera main => Host.SceneObjects()
            .Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled_);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width,
                ((p.y - c.y) / orthographicSize + 1) / 2 * Screen.height, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0.3f)), Vector3.forward);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
    }

    public enum KeyCode { None, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    // The host sets the state for the next frame; edges come from the previous frame's state.
    public static class Input
    {
        static bool held, wasHeld, down, up;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), pressedKeys = new HashSet<KeyCode>();
        static Touch[] touches = new Touch[0], nextTouches = new Touch[0];
        public static Vector3 mousePosition { get; private set; }

        public static void SetMouse(Vector3 screenPosition, bool held) { mousePosition = screenPosition; Input.held = held; }
        public static void PressKey(KeyCode key) => pressedKeys.Add(key);
        public static void SetTouches(params Touch[] t) => nextTouches = t;

        internal static void Clear()
        {
            held = wasHeld = down = up = false;
            keys.Clear(); pressedKeys.Clear();
            touches = nextTouches = new Touch[0];
            mousePosition = Vector3.zero;
        }
        internal static void BeginFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
            keys.UnionWith(pressedKeys); pressedKeys.Clear();
            touches = nextTouches; nextTouches = new Touch[0];
        }
        internal static void EndFrame()
        {
            down = up = false;
            keys.Clear();
            touches = new Touch[0];
        }

        /// <summary>
        /// Only button 0 is modelled, so buttons 1 and 2 always give false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public static class GUI
    {
        // Kept for the frame, so that the host can show what OnGUI drew.
        public static void Label(Rect position, string text, GUIStyle style) => Host.Labels.Add(new KeyValuePair<Rect, string>(position, text));
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The arguments are dropped; Unity's attribute keeps them as public min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}
