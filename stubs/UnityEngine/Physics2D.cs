// Stand-in for the engine's (UnityEngine) 2D physics: axis-aligned box colliders, ray, line, box
// and overlap queries by layer mask, a plain body step (velocity, gravity, landing on solid boxes,
// out of which a slightly sunk body is pushed on top, and moving with a falling body it rests on)
// and the trigger and collision messages between the layers that the layer collision matrix lets
// meet. No rotation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D
    {
        FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual (Vector2 min, Vector2 max) Box => (transform.position, transform.position);
        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override (Vector2 min, Vector2 max) Box
        {
            get
            {
                Vector2 center = (Vector2)transform.position + offset;
                return (center - size / 2f, center + size / 2f);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector2 point { get; internal set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    public class Collision2D
    {
        private readonly ContactPoint2D contact;
        internal Collision2D(Collider2D other, Vector2 point)
        {
            collider = other;
            contact = new ContactPoint2D { point = point };
        }
        public Collider2D collider { get; }
        public Transform transform => collider.transform;
        /// <summary>
        /// This stub ignores the index and keeps a single contact point, unlike Unity, where each
        /// index gives its own contact.
        /// </summary>
        public ContactPoint2D GetContact(int index) => contact;
    }

    public static class Physics2D
    {
        private const float Gravity = -9.81f;
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private const float Touch = 1e-3f;
        private static readonly bool[,] ignored = new bool[32, 32];

        /// <summary>The layer collision matrix: colliders on these two layers no longer meet.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        private static bool Meet(Collider2D a, Collider2D b) => !ignored[a.gameObject.layer, b.gameObject.layer];

        private static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Engine.components.OfType<Collider2D>().Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy
                && Engine.IsLive(c.gameObject) && (layerMask & (1 << c.gameObject.layer)) != 0);

        // Distance along a unit direction at which a ray enters the box, or null; 0 when it starts inside.
        private static float? Enter(Vector2 origin, Vector2 dir, (Vector2 min, Vector2 max) box)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y }, d = { dir.x, dir.y }, min = { box.min.x, box.min.y }, max = { box.max.x, box.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return null;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (far < Math.Max(near, 0)) return null;
            return Math.Max(near, 0);
        }

        private static RaycastHit2D Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hit = new RaycastHit2D();
            float best = float.PositiveInfinity;
            foreach (var c in Colliders(layerMask))
            {
                var box = c.Box;
                float? t = Enter(origin, dir, (box.min - size / 2f, box.max + size / 2f));
                if (t.HasValue && t.Value <= distance && t.Value < best)
                {
                    best = t.Value;
                    hit = new RaycastHit2D { collider = c, point = origin + dir * t.Value };
                }
            }
            return hit;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) =>
            Cast(origin, Vector2.zero, direction, distance, layerMask);

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = -1) =>
            Cast(start, Vector2.zero, end - start, (end - start).magnitude, layerMask);

        /// <summary>
        /// This stub ignores the angle and always sweeps an axis-aligned box, unlike Unity, which
        /// rotates the box by that angle.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) =>
            Cast(origin, size, direction, distance, layerMask);

        private static bool Overlaps((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b, float slack) =>
            a.min.x < b.max.x + slack && b.min.x < a.max.x + slack && a.min.y < b.max.y + slack && b.min.y < a.max.y + slack;

        /// <summary>
        /// This stub ignores the angle here too, unlike Unity, which rotates the query box.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = -1) =>
            Colliders(layerMask).Where(c => Overlaps(c.Box, (point - size / 2f, point + size / 2f), 0)).ToArray();

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = -1) =>
            OverlapBoxAll(point, size, angle, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Colliders(layerMask).Where(c =>
            {
                var box = c.Box;
                var nearest = new Vector2(Mathf.Clamp(point.x, box.min.x, box.max.x), Mathf.Clamp(point.y, box.min.y, box.max.y));
                return (nearest - point).magnitude <= radius;
            }).ToArray();

        /// <summary>
        /// This stub resolves only landing while falling: sideways and upward motion pass through
        /// solid boxes, unlike Unity's solver, which also stops bodies against walls and ceilings.
        /// </summary>
        internal static void Step(float dt)
        {
            var all = Colliders(-1).ToList();
            foreach (var body in Engine.components.OfType<Rigidbody2D>().ToArray())
            {
                if (body.destroyed || body.isKinematic || !body.gameObject.activeInHierarchy || !Engine.IsLive(body.gameObject) || dt <= 0) continue;
                bool freezeX = (body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0;
                bool freezeY = (body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0;
                if (!freezeY) body.velocity.y += Gravity * body.gravityScale * dt;
                float dx = freezeX ? 0 : body.velocity.x * dt, dy = freezeY ? 0 : body.velocity.y * dt;
                var own = all.FirstOrDefault(c => c.gameObject == body.gameObject && !c.isTrigger);
                if (own != null && dy < 0)
                {
                    var box = own.Box;
                    float? landing = null;
                    Rigidbody2D support = null;
                    foreach (var other in all)
                    {
                        if (other.isTrigger || other.Body == body || !Meet(own, other)) continue;
                        var ob = other.Box;
                        bool across = box.min.x + dx < ob.max.x - Touch && ob.min.x < box.max.x + dx - Touch;
                        // A body sunk into a box less deep than it overlaps it across is pushed out on top.
                        float overlap = Math.Min(box.max.x + dx, ob.max.x) - Math.Max(box.min.x + dx, ob.min.x);
                        bool onTop = box.min.y >= ob.max.y - Touch || ob.max.y - box.min.y < overlap;
                        if (across && onTop && box.min.y + dy < ob.max.y && (landing == null || ob.max.y > landing))
                        {
                            landing = ob.max.y;
                            support = other.Body;
                        }
                    }
                    if (landing.HasValue)
                    {
                        dy = landing.Value - box.min.y;
                        body.velocity.y = support != null ? support.velocity.y : 0;
                    }
                }
                body.transform.position += new Vector3(dx, dy, 0);
            }
            Contacts(Colliders(-1).ToList());
        }

        private static void Contacts(List<Collider2D> all)
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            var bodies = all.Select(c => c.Body).ToArray();
            var boxes = all.Select(c => c.Box).ToArray();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if ((bodies[i] is null && bodies[j] is null) || ReferenceEquals(bodies[i], bodies[j]) || !Meet(a, b)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (Overlaps(boxes[i], boxes[j], trigger ? -Touch : Touch)) now.Add((a, b));
                }
            }
            foreach (var pair in now)
            {
                var (a, b) = pair;
                bool trigger = a.isTrigger || b.isTrigger;
                if (contacts.Contains(pair))
                {
                    // Lasting collisions get no OnCollisionStay2D in this stub, unlike Unity,
                    // which sends it every physics step while the colliders touch; only triggers
                    // get a Stay message here.
                    if (trigger) { Tell(a, "OnTriggerStay2D", b); Tell(b, "OnTriggerStay2D", a); }
                    continue;
                }
                if (trigger)
                {
                    Tell(a, "OnTriggerEnter2D", b);
                    Tell(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    var (amin, amax) = a.Box;
                    var (bmin, bmax) = b.Box;
                    var point = new Vector2((Math.Max(amin.x, bmin.x) + Math.Min(amax.x, bmax.x)) / 2, (Math.Max(amin.y, bmin.y) + Math.Min(amax.y, bmax.y)) / 2);
                    TellCollision(a, b, point);
                    TellCollision(b, a, point);
                }
            }
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToArray())
            {
                var (a, b) = pair;
                string message = a.isTrigger || b.isTrigger ? "OnTriggerExit2D" : "OnCollisionExit2D";
                Tell(a, message, b);
                Tell(b, message, a);
            }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        private static void Tell(Collider2D to, string message, Collider2D other)
        {
            if (to.destroyed || other.destroyed) return;
            foreach (var mb in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(mb, message, other);
        }

        private static void TellCollision(Collider2D to, Collider2D other, Vector2 point)
        {
            if (to.destroyed || other.destroyed) return;
            foreach (var mb in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(mb, "OnCollisionEnter2D", new Collision2D(other, point));
        }
    }
}
