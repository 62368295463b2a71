// A stand-in for the game engine, not the engine: only what the scripts in src/, example/ and the tests call.
// Engine.Frame plays one 0.02 s frame: Awake and Start of new behaviours, FixedUpdate and a plain physics step
// (physicsSteps times: a frame may hold none, or several), Update, the Invoke calls now due, then a LoadLevel
// asked for in the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static Action<int> sceneBuilder;
        public static int scene;
        public static int physicsSteps = 1;
        internal static int? next;
        internal static List<(float time, MonoBehaviour behaviour, string method)> invokes = new List<(float, MonoBehaviour, string)>();

        public static void LoadLevel(int index)
        {
            GameObject.all.Clear();
            invokes.Clear();
            scene = index;
            sceneBuilder(index);
        }

        public static void Frame(params KeyCode[] keys)
        {
            Input.before = Input.held;
            Input.held = new HashSet<KeyCode>(keys);
            var fresh = Behaviours().Where(b => !b.started).ToList();
            fresh.ForEach(b => b.started = true);
            fresh.ForEach(b => b.Send("Awake"));
            fresh.ForEach(b => b.Send("Start"));
            for (int step = 0; step < physicsSteps; step++)
            {
                Behaviours().ForEach(b => b.Send("FixedUpdate"));
                Physics2D.Step();
            }
            Behaviours().ForEach(b => b.Send("Update"));
            Time.time += Time.deltaTime;
            foreach (var call in invokes.Where(call => call.time <= Time.time).ToList())
            {
                invokes.Remove(call);
                call.behaviour.Send(call.method);
            }
            if (next is int index)
            {
                next = null;
                LoadLevel(index);
            }
        }

        static List<MonoBehaviour> Behaviours() => GameObject.Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Removes a GameObject from the scene at once and does nothing for a component. Unity
        /// defers destruction to the end of the frame and also destroys components.
        /// </summary>
        public static void Destroy(Object obj) => GameObject.all.Remove(obj as GameObject);
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            AddComponent<Transform>();
        }

        public GameObject gameObject => this;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that no object uses gives an empty array here, while Unity throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Active().Where(g => g.tag == tag).ToArray();

        internal static List<GameObject> Active() => all.Where(g => g.activeSelf).ToList();

        internal void Send(string message, object argument) => components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Send(message, argument));
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector2 position;
        /// <summary>
        /// Same as position here, since there are no parents; in Unity, localPosition is relative
        /// to the parent transform.
        /// </summary>
        public Vector2 localPosition { get => position; set => position = value; }
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public static void print(object message) => Console.WriteLine(message);

        public void Invoke(string methodName, float time) => Engine.invokes.Add((Time.time + time, this, methodName));

        internal void Send(string message, params object[] arguments) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, arguments);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 v) => new Vector2(-v.x, -v.y);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Bounds
    {
        public Vector2 center, extents;

        internal bool Overlaps(Bounds other) =>
            Math.Abs(center.x - other.center.x) < extents.x + other.extents.x && Math.Abs(center.y - other.center.y) < extents.y + other.extents.y;
    }

    public enum KeyCode { Space, Alpha6, Alpha7 }

    public enum ForceMode2D { Impulse }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 s here; in Unity, deltaTime varies from frame to frame.
        /// </summary>
        public const float deltaTime = 0.02f;
        public static float time { get; internal set; }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = held;

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
    }

    public static class Application
    {
        public static void LoadLevel(int index) => Engine.next = index;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        // The scripts only push impulses, on a body of mass 1.
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force;
    }

    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;
        public Bounds bounds => new Bounds { center = transform.position, extents = size * 0.5f };
    }

    public class CapsuleCollider2D : Collider2D { }

    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static bool queriesStartInColliders = true;

        static List<Collider2D> Colliders() => GameObject.Active().Select(g => g.GetComponent<Collider2D>()).Where(c => c != null).ToList();

        // Bodies fall, move and rest on top of the solid colliders they sink into; triggers get Enter, Stay, then Exit.
        internal static void Step()
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in GameObject.Active().Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b != null))
            {
                Transform t = body.transform;
                body.velocity += new Vector2(0, -9.81f) * Time.deltaTime;
                t.position += body.velocity * Time.deltaTime;
                var own = body.GetComponent<Collider2D>();
                foreach (var other in Colliders().Where(c => c != own && c.bounds.Overlaps(own.bounds)))
                {
                    if (!other.isTrigger)
                    {
                        t.position = new Vector2(t.position.x, other.bounds.center.y + other.bounds.extents.y + own.bounds.extents.y);
                        body.velocity = new Vector2(body.velocity.x, Math.Max(body.velocity.y, 0));
                        continue;
                    }
                    string message = touching.Contains((own, other)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    now.Add((own, other));
                    other.gameObject.Send(message, own);
                    own.gameObject.Send(message, other);
                }
            }
            foreach (var (own, other) in touching.Except(now))
            {
                other.gameObject.Send("OnTriggerExit2D", own);
                own.gameObject.Send("OnTriggerExit2D", other);
            }
            touching = now;
        }

        // Hits the first solid collider the segment crosses; one that the ray starts inside only while queriesStartInColliders.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            var start = new Bounds { center = origin };
            // Trigger colliders are never hit here, whereas Unity's raycasts hit them by default.
            // The first match in scene order is returned, not the nearest as in Unity.
            foreach (var c in Colliders().Where(c => !c.isTrigger && (queriesStartInColliders || !c.bounds.Overlaps(start))))
            {
                float near = 0, far = distance;
                if (Slab(origin.x, direction.x, c.bounds.center.x, c.bounds.extents.x, ref near, ref far)
                    && Slab(origin.y, direction.y, c.bounds.center.y, c.bounds.extents.y, ref near, ref far))
                    return new RaycastHit2D { collider = c };
            }
            return default;
        }

        static bool Slab(float origin, float direction, float center, float extent, ref float near, ref float far)
        {
            if (direction == 0)
                return Math.Abs(origin - center) <= extent;
            float a = (center - extent - origin) / direction, b = (center + extent - origin) / direction;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return near <= far;
        }
    }

    public class Animator : Component
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    /// <summary>
    /// Has no text member, unlike Unity's Text.
    /// </summary>
    public class Text : Component { }
}
