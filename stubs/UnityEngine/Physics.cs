// Stand-in for Unity's 2D physics, kept plain: boxes (turned about z) and circles, no gravity, bodies
// moved by their velocity in fixed steps, trigger messages when two colliders start to overlap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime / mass;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal Vector2 Center => transform.TransformPoint(offset);
        internal bool Active => enabled_ && !destroyed && gameObject.activeInHierarchy;
        internal abstract bool Contains(Vector2 p);
        protected Vector2 Lossy { get { var s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        // The old name of offset.
        public Vector2 center { get => offset; set => offset = value; }
        internal Vector2 Half => new Vector2(size.x * Lossy.x / 2, size.y * Lossy.y / 2);
        // The box's own axes in the world: it turns with its transform about z.
        internal Vector2 U => transform.rotation * Vector3.right;
        internal Vector2 V => new Vector2(-U.y, U.x);
        internal Vector2 Local(Vector2 p) => new Vector2(Vector2.Dot(p - Center, U), Vector2.Dot(p - Center, V));
        // How far the box reaches from its center along a world axis.
        internal float Reach(Vector2 axis) => Half.x * Math.Abs(Vector2.Dot(U, axis)) + Half.y * Math.Abs(Vector2.Dot(V, axis));
        internal override bool Contains(Vector2 p) => Math.Abs(Local(p).x) <= Half.x && Math.Abs(Local(p).y) <= Half.y;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float Radius => radius * Math.Max(Lossy.x, Lossy.y);
        internal override bool Contains(Vector2 p) => Vector2.Distance(p, Center) <= Radius;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "BunnyGenerator" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        const int DefaultRaycastLayers = ~(1 << 2);

        static List<Collider2D> Colliders(int layerMask) => Host.SceneObjects()
            .Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
            .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled_).ToList();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).FirstOrDefault(c => c.Contains(point));

        // Only rays without a 2D direction are cast here (those from an orthographic camera): they
        // hit each collider that holds the origin.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).Where(c => c.Contains(origin)).Select(c => new RaycastHit2D { collider = c }).ToArray();

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2 ca = a.Center, cb = b.Center;
            if (a is CircleCollider2D ra && b is CircleCollider2D rb) return Vector2.Distance(ca, cb) <= ra.Radius + rb.Radius;
            if (a is CircleCollider2D) { var t = a; a = b; b = t; ca = a.Center; cb = b.Center; }
            var box = (BoxCollider2D)a;
            Vector2 h = box.Half;
            if (b is CircleCollider2D circle)
            {
                Vector2 l = box.Local(cb);
                return Vector2.Distance(new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y)), l) <= circle.Radius;
            }
            var other = (BoxCollider2D)b;
            return new[] { box.U, box.V, other.U, other.V }.All(axis => Math.Abs(Vector2.Dot(cb - ca, axis)) <= box.Reach(axis) + other.Reach(axis));
        }

        // Bodies move in steps of fixedDeltaTime; after each step new overlaps send OnTriggerEnter2D.
        internal static void Simulate(float deltaTime)
        {
            if (deltaTime <= 0) return;
            int steps = Math.Max(1, (int)Math.Round(deltaTime / Time.fixedDeltaTime));
            for (int s = 0; s < steps; s++)
            {
                foreach (var g in Host.SceneObjects().Where(g => g.activeInHierarchy).ToList())
                {
                    var body = g.GetComponent<Rigidbody2D>();
                    if (body != null) g.transform.position += (Vector3)(body.velocity * (deltaTime / steps));
                }
                var all = Colliders(~0).Where(c => c.Active).ToList();
                var now = new HashSet<(Collider2D, Collider2D)>();
                // Trigger pairs form here whether or not either object has a Rigidbody2D; Unity
                // sends trigger messages only when at least one of the two colliders belongs to a
                // Rigidbody2D. This stub sends only the enter message, while Unity also sends
                // OnTriggerStay2D and OnTriggerExit2D.
                foreach (var t in all.Where(c => c.isTrigger))
                    foreach (var c in all)
                        if (c != t && !(c.isTrigger && now.Contains((c, t))) && c.gameObject != t.gameObject && Overlap(t, c))
                            now.Add((t, c));
                foreach (var pair in now.Where(p => !touching.Contains(p) && !touching.Contains((p.Item2, p.Item1))).ToList())
                {
                    Send(pair.Item1, pair.Item2);
                    Send(pair.Item2, pair.Item1);
                }
                touching.Clear();
                touching.UnionWith(now);
            }
        }

        static void Send(Collider2D to, Collider2D other)
        {
            if (!to.Active || !other.Active) return;
            foreach (var b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (b.enabled_ && b.awoken) b.Send("OnTriggerEnter2D", other);
        }
    }
}
