// Stand-in for Unity's 2D physics (Unity engine): Collider2D, BoxCollider2D, Rigidbody2D, RaycastHit2D and Physics2D in the
// plainest working form. Shapes are axis-aligned boxes: a collider's offset placed by its transform and its size scaled by
// it. Each frame, before the scripts' Update, bodies move by their velocity; then every two enabled colliders on active
// objects, at least one a trigger and not both on one object or body, are tested for overlap, and OnTriggerEnter2D,
// OnTriggerStay2D and OnTriggerExit2D(Collider2D other) go to each side's object and its body's object. Casts test the same
// boxes. A body of unit mass takes forces and torques into its velocities; it holds its gravityScale, but there is no gravity,
// no collision response and no layer collision matrix.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        static Collider2D() { Physics2D.Hook(); }

        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 shapeSize { get { return Vector2.zero; } }

        // World bounds, flat in z as Unity's 2D bounds are.
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 size = shapeSize;
                return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(scale.x) * size.x, Mathf.Abs(scale.y) * size.y, 0f));
            }
        }

        // The body the collider moves with: a Rigidbody2D on its object or the nearest parent carrying one.
        internal Rigidbody2D body { get { return GetComponentInParent<Rigidbody2D>(); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 shapeSize { get { return size; } }
    }

    public class Rigidbody2D : Component
    {
        static Rigidbody2D() { Physics2D.Hook(); }

        public Vector2 velocity;
        public float angularVelocity; // degrees per second
        public float gravityScale = 1f;

        // A force acts over the frame, an impulse at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            angularVelocity += mode == ForceMode2D.Impulse ? torque : torque * Time.deltaTime;
        }
    }

    public enum ForceMode2D { Force, Impulse }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
    }

    public static class Physics2D
    {
        static bool hooked;
        static List<(Collider2D a, Collider2D b)> touching = new List<(Collider2D, Collider2D)>();

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.physicsStep += Step;
        }

        static List<Collider2D> Live(int layerMask)
        {
            return Engine.AllOfType<Collider2D>(false).Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        static bool Has(List<(Collider2D a, Collider2D b)> pairs, (Collider2D a, Collider2D b) p)
        {
            return pairs.Any(q => ReferenceEquals(q.a, p.a) && ReferenceEquals(q.b, p.b) || ReferenceEquals(q.a, p.b) && ReferenceEquals(q.b, p.a));
        }

        static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody2D rb in Engine.AllOfType<Rigidbody2D>(false).ToList())
            {
                if (rb.velocity != Vector2.zero) rb.transform.position += (Vector3)(rb.velocity * dt);
                if (rb.angularVelocity != 0f) rb.transform.Rotate(Vector3.forward, rb.angularVelocity * dt);
            }

            List<Collider2D> live = Live(~0);
            Bounds[] bounds = live.Select(c => c.bounds).ToArray();
            Rigidbody2D[] bodies = live.Select(c => c.body).ToArray();
            List<(Collider2D a, Collider2D b)> now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (!live[i].isTrigger && !live[j].isTrigger) continue;
                    if (live[i].gameObject == live[j].gameObject || (bodies[i] != null && bodies[i] == bodies[j])) continue;
                    if (Overlap(bounds[i], bounds[j])) now.Add((live[i], live[j]));
                }

            List<(Collider2D a, Collider2D b)> before = touching;
            touching = now;
            foreach (var p in now) Send(p, Has(before, p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var p in before) if (!Has(now, p)) Send(p, "OnTriggerExit2D");
        }

        static void Send((Collider2D a, Collider2D b) p, string message)
        {
            Deliver(p.a, message, p.b);
            Deliver(p.b, message, p.a);
        }

        // To the collider's object and, when that is another object, its body's; only live, active objects hear it.
        static void Deliver(Collider2D self, string message, Collider2D other)
        {
            if (self == null) return;
            GameObject own = self.gameObject;
            Rigidbody2D rb = self.body;
            foreach (GameObject target in rb == null || rb.gameObject == own ? new[] { own } : new[] { own, rb.gameObject })
            {
                if (!target.activeInHierarchy) continue;
                try { target.SendMessage(message, other, SendMessageOptions.DontRequireReceiver); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        }

        // Sweeps a box of the given size from origin along direction up to distance and returns every collider on the
        // layers of layerMask it touches, nearest first; the box stays axis-aligned (the game casts at angle 0). A hit's
        // point is the collider's point nearest the box's centre where they meet.
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction,
            float distance = float.PositiveInfinity, int layerMask = ~(1 << 2))
        {
            Vector2 dir = direction.normalized, half = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
            List<(float t, RaycastHit2D hit)> hits = new List<(float, RaycastHit2D)>();
            foreach (Collider2D c in Live(layerMask))
            {
                Bounds b = c.bounds;
                Vector2 min = (Vector2)b.min - half, max = (Vector2)b.max + half;
                if (!Sweep(origin, dir, distance, min, max, out float t)) continue;
                Vector2 at = origin + dir * t;
                Vector2 point = new Vector2(Mathf.Clamp(at.x, b.min.x, b.max.x), Mathf.Clamp(at.y, b.min.y, b.max.y));
                hits.Add((t, new RaycastHit2D { collider = c, point = point }));
            }
            return hits.OrderBy(h => h.t).Select(h => h.hit).ToArray();
        }

        // Slab test: the first t in [0, distance] at which origin + dir * t lies inside [min, max].
        static bool Sweep(Vector2 origin, Vector2 dir, float distance, Vector2 min, Vector2 max, out float enter)
        {
            enter = 0f;
            float exit = distance;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (d == 0f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                enter = Math.Max(enter, t1);
                exit = Math.Min(exit, t2);
                if (enter > exit) return false;
            }
            return true;
        }
    }
}
