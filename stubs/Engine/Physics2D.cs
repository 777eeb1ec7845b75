// Stand-in for Unity's 2D physics (Rigidbody2D, colliders, joints, Physics2D): bodies move, contacts send messages; no bounce, no joint simulation.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum RigidbodyConstraints2D
    {
        /// <summary>
        /// Only these two values exist in this stub; Unity's enum also has FreezePositionX (1),
        /// FreezePositionY (2) and FreezeRotation (4), combined as flags, and here any value other
        /// than FreezeAll leaves the body free.
        /// </summary>
        None = 0, FreezeAll = 7
    }

    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public bool simulated = true;
        public RigidbodyConstraints2D constraints = RigidbodyConstraints2D.None;
        public float mass = 1;
        public float gravityScale = 1;
        public float angularDrag = 0.05f;
        [NonSerialized] public Vector2 velocity;
        [NonSerialized] public float angularVelocity; // degrees per second
        [NonSerialized] public Vector2 centerOfMass;  // local point the body turns about
        [NonSerialized] internal Vector2 force;
        [NonSerialized] internal float torque, angularImpulse;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else this.force += force;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) angularImpulse += torque;
            else this.torque += torque;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        // The shape in world space as a convex counter-clockwise outline (a box around capsules).
        internal abstract Vector2[] Outline();

        // Moment of inertia per unit mass about the outline's own centre.
        internal virtual float InertiaPerMass(Vector2[] pts)
        {
            return ((pts[1] - pts[0]).sqrMagnitude + (pts[2] - pts[1]).sqrMagnitude) / 12f;
        }

        internal Vector2[] Box(Vector2 size)
        {
            float hx = size.x / 2, hy = size.y / 2;
            return Physics2D.CounterClockwise(new Vector2[] {
                transform.TransformPoint(new Vector2(offset.x - hx, offset.y - hy)),
                transform.TransformPoint(new Vector2(offset.x + hx, offset.y - hy)),
                transform.TransformPoint(new Vector2(offset.x + hx, offset.y + hy)),
                transform.TransformPoint(new Vector2(offset.x - hx, offset.y + hy)) });
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2[] Outline() { return Box(size); }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1);
        public CapsuleDirection2D direction = CapsuleDirection2D.Vertical;
        internal override Vector2[] Outline() { return Box(size); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2[] Outline()
        {
            Vector3 s = transform.lossyScale;
            return Physics2D.Circle(transform.TransformPoint(offset), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }

        internal override float InertiaPerMass(Vector2[] pts)
        {
            return (pts[0] - Physics2D.Centre(pts)).sqrMagnitude / 2f;
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        /// <summary>
        /// Nothing here reads breakForce or breakTorque, so unlike Unity a joint never breaks and
        /// OnJointBreak2D is never sent.
        /// </summary>
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;
        public Vector2 anchor;
        public Vector2 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    public struct JointAngleLimits2D
    {
        public float min;
        public float max;
    }

    public struct JointMotor2D
    {
        public float motorSpeed;
        public float maxMotorTorque;
    }

    public class HingeJoint2D : Joint2D
    {
        public bool useMotor;
        public bool useLimits;
        public JointMotor2D motor;
        public JointAngleLimits2D limits;
    }

    public class FixedJoint2D : Joint2D
    {
        public float frequency;
        public float dampingRatio;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }

    /// <summary>
    /// Only collider, point and distance are filled in this stub; Unity's RaycastHit2D also gives
    /// normal, fraction, rigidbody and transform.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        const float MaxSubstepMove = 4f;

        class Shape
        {
            public Collider2D col;
            public Rigidbody2D body;
            public bool dynamic;
            public Vector2[] pts;
            public Vector2 min, max;
        }

        struct Pair
        {
            public Collider2D a, b;
            public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
        }

        class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair p, Pair q)
            {
                return (ReferenceEquals(p.a, q.a) && ReferenceEquals(p.b, q.b)) || (ReferenceEquals(p.a, q.b) && ReferenceEquals(p.b, q.a));
            }
            public int GetHashCode(Pair p) { return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b); }
        }

        class Contact
        {
            public Shape a, b;
            public bool trigger;
            public Vector2 point, normal; // normal points from b toward a
        }

        static readonly PairComparer comparer = new PairComparer();
        static HashSet<Pair> ignored = new HashSet<Pair>(comparer);
        static HashSet<Pair> touching = new HashSet<Pair>(comparer);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) ignored.Add(new Pair(collider1, collider2));
            else ignored.Remove(new Pair(collider1, collider2));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var circle = Circle(point, radius);
            var found = new List<Collider2D>();
            Vector2 normal;
            foreach (Shape s in Shapes(new List<Collider2D>(Engine.Live<Collider2D>())))
                if (Overlap(circle, s.pts, out normal)) found.Add(s.col);
            return found.ToArray();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Shape s in Shapes(new List<Collider2D>(Engine.Live<Collider2D>())))
            {
                // Clip the ray against each edge of the convex outline (Cyrus-Beck).
                float enter = 0, leave = distance;
                bool miss = false;
                for (int i = 0; i < s.pts.Length && !miss; i++)
                {
                    Vector2 p = s.pts[i], e = s.pts[(i + 1) % s.pts.Length] - p;
                    Vector2 n = new Vector2(e.y, -e.x).normalized;
                    float num = Vector2.Dot(n, p - origin), den = Vector2.Dot(n, d);
                    if (den == 0) miss = num < 0;
                    else if (den < 0) enter = Math.Max(enter, num / den);
                    else leave = Math.Min(leave, num / den);
                    if (enter > leave) miss = true;
                }
                if (!miss) hits.Add(new RaycastHit2D { collider = s.col, point = origin + d * enter, distance = enter });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // One physics step of `step` seconds: bodies move (in substeps so fast ones cannot pass
        // through thin targets), then pairs that begin to touch send their messages.
        internal static void Simulate(float step)
        {
            ignored.RemoveWhere(p => p.a == null || p.b == null);
            var colliders = new List<Collider2D>(Engine.Live<Collider2D>());
            List<Shape> shapes = Shapes(colliders);
            var moving = new List<Rigidbody2D>();
            float far = 0;
            foreach (Rigidbody2D b in new List<Rigidbody2D>(Engine.Live<Rigidbody2D>()))
            {
                // Only dynamic bodies move here; in Unity a kinematic body also moves by its
                // velocity, though gravity and forces leave it alone.
                if (b.simulated && b.bodyType == RigidbodyType2D.Dynamic && b.constraints != RigidbodyConstraints2D.FreezeAll)
                {
                    b.velocity += (gravity * b.gravityScale + b.force / b.mass) * step;
                    b.angularVelocity += (b.torque * step + b.angularImpulse) / Inertia(b, shapes) * (float)(180 / Math.PI);
                    b.angularVelocity *= 1f / (1f + step * b.angularDrag);
                    moving.Add(b);
                    far = Math.Max(far, b.velocity.magnitude * step);
                }
                b.force = Vector2.zero;
                b.torque = 0;
                b.angularImpulse = 0;
            }
            // Parents are written first, so each body ends at its own pose even inside another body.
            moving.Sort((x, y) => Depth(x.transform).CompareTo(Depth(y.transform)));

            int substeps = Math.Min(64, Math.Max(1, (int)Math.Ceiling(far / MaxSubstepMove)));
            float dt = step / substeps;
            var now = new HashSet<Pair>(comparer);
            var begun = new List<Contact>();
            for (int k = 0; k < substeps; k++)
            {
                var positions = new Vector3[moving.Count];
                var rotations = new Quaternion[moving.Count];
                for (int i = 0; i < moving.Count; i++)
                {
                    Transform t = moving[i].transform;
                    Vector3 com = t.TransformPoint(moving[i].centerOfMass);
                    Quaternion turn = Quaternion.Euler(0, 0, moving[i].angularVelocity * dt);
                    positions[i] = com + turn * (t.position - com) + (Vector3)(moving[i].velocity * dt);
                    rotations[i] = turn * t.rotation;
                }
                for (int i = 0; i < moving.Count; i++)
                {
                    moving[i].transform.position = positions[i];
                    moving[i].transform.rotation = rotations[i];
                }
                FindContacts(Shapes(colliders), now, begun);
            }
            touching = now;

            // Only enter messages are sent, and overlapping bodies are not pushed apart or slowed;
            // Unity's solver separates solid colliders and also sends stay and exit messages.
            foreach (Contact c in begun)
            {
                if (c.trigger)
                {
                    Send(c.a.col, c.b.col, "OnTriggerEnter2D", c.b.col);
                    Send(c.b.col, c.a.col, "OnTriggerEnter2D", c.a.col);
                }
                else
                {
                    Send(c.a.col, c.b.col, "OnCollisionEnter2D", Collision(c.a, c.b, c.point, c.normal));
                    Send(c.b.col, c.a.col, "OnCollisionEnter2D", Collision(c.b, c.a, c.point, -c.normal));
                }
            }
        }

        static void FindContacts(List<Shape> shapes, HashSet<Pair> now, List<Contact> begun)
        {
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if (!a.dynamic && !b.dynamic) continue;
                    if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y) continue;
                    if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
                    var pair = new Pair(a.col, b.col);
                    if (ignored.Contains(pair)) continue;
                    if (!Settings.LayersTouch(a.col.gameObject.layer, b.col.gameObject.layer)) continue;
                    Vector2 normal;
                    if (!Overlap(a.pts, b.pts, out normal)) continue;
                    if (!now.Add(pair) || touching.Contains(pair)) continue;
                    begun.Add(new Contact { a = a, b = b, trigger = a.col.isTrigger || b.col.isTrigger, point = Centre(Clip(a.pts, b.pts)), normal = normal });
                }
        }

        /// <summary>
        /// Each collision carries one contact point, the average of the corners of the overlap
        /// outline; Unity reports the solver's contact points, up to two between 2D shapes.
        /// </summary>
        static Collision2D Collision(Shape own, Shape other, Vector2 point, Vector2 normal)
        {
            return new Collision2D
            {
                collider = other.col,
                otherCollider = own.col,
                rigidbody = other.body,
                relativeVelocity = Velocity(own.body) - Velocity(other.body),
                contacts = new ContactPoint2D[] { new ContactPoint2D { point = point, normal = normal, collider = other.col } },
            };
        }

        static Vector2 Velocity(Rigidbody2D body)
        {
            return body == null || body.bodyType == RigidbodyType2D.Static ? Vector2.zero : body.velocity;
        }

        // Sends to the collider's object, then to its body's object; an earlier message may have
        // destroyed or switched off either collider, so each send checks again.
        static void Send(Collider2D own, Collider2D other, string message, object arg)
        {
            if (!Alive(own, other)) return;
            own.gameObject.SendMessage(message, arg);
            if (!Alive(own, other)) return;
            Rigidbody2D body = own.attachedRigidbody;
            if (body != null && body.gameObject != own.gameObject)
                body.gameObject.SendMessage(message, arg);
        }

        static bool Alive(Collider2D a, Collider2D b)
        {
            return a != null && b != null && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy;
        }

        // The colliders that take part: enabled, on live active objects, not on a body that is
        // switched out of the simulation.
        static List<Shape> Shapes(List<Collider2D> colliders)
        {
            var shapes = new List<Shape>();
            foreach (Collider2D c in colliders)
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                Rigidbody2D body = c.attachedRigidbody;
                if (body != null && !body.simulated) continue;
                var s = new Shape { col = c, body = body, dynamic = body != null && body.bodyType == RigidbodyType2D.Dynamic, pts = c.Outline() };
                s.min = s.max = s.pts[0];
                foreach (Vector2 p in s.pts)
                {
                    s.min = new Vector2(Math.Min(s.min.x, p.x), Math.Min(s.min.y, p.y));
                    s.max = new Vector2(Math.Max(s.max.x, p.x), Math.Max(s.max.y, p.y));
                }
                shapes.Add(s);
            }
            return shapes;
        }

        // Moment of inertia about the centre of mass, from the body's colliders (mass shared by area).
        static float Inertia(Rigidbody2D b, List<Shape> shapes)
        {
            Vector2 com = b.transform.TransformPoint(b.centerOfMass);
            float total = 0, sum = 0;
            foreach (Shape s in shapes) if (ReferenceEquals(s.body, b)) total += Area(s.pts);
            foreach (Shape s in shapes)
                if (ReferenceEquals(s.body, b) && total > 0)
                    sum += b.mass * Area(s.pts) / total * (s.col.InertiaPerMass(s.pts) + (Centre(s.pts) - com).sqrMagnitude);
            return sum > 0 ? sum : b.mass;
        }

        static int Depth(Transform t)
        {
            int depth = 0;
            for (Transform p = t.parent; p != null; p = p.parent) depth++;
            return depth;
        }

        // Separating-axis test of two convex outlines; normal = the axis of least overlap, pointing from b toward a.
        static bool Overlap(Vector2[] a, Vector2[] b, out Vector2 normal)
        {
            normal = Vector2.up;
            float least = float.PositiveInfinity;
            for (int side = 0; side < 2; side++)
            {
                Vector2[] pts = side == 0 ? a : b;
                for (int i = 0; i < pts.Length; i++)
                {
                    Vector2 e = pts[(i + 1) % pts.Length] - pts[i];
                    if (e.sqrMagnitude == 0) continue;
                    Vector2 n = new Vector2(e.y, -e.x).normalized;
                    float aMin, aMax, bMin, bMax;
                    Project(a, n, out aMin, out aMax);
                    Project(b, n, out bMin, out bMax);
                    float overlap = Math.Min(aMax, bMax) - Math.Max(aMin, bMin);
                    if (overlap < 0) return false;
                    if (overlap < least) { least = overlap; normal = n; }
                }
            }
            if (Vector2.Dot(Centre(a) - Centre(b), normal) < 0) normal = -normal;
            return true;
        }

        static void Project(Vector2[] pts, Vector2 axis, out float min, out float max)
        {
            min = float.PositiveInfinity;
            max = float.NegativeInfinity;
            foreach (Vector2 p in pts)
            {
                float d = Vector2.Dot(p, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        // The part of convex outline a inside convex outline b (Sutherland-Hodgman).
        static Vector2[] Clip(Vector2[] a, Vector2[] b)
        {
            var result = new List<Vector2>(a);
            for (int i = 0; i < b.Length && result.Count > 0; i++)
            {
                Vector2 p = b[i], e = b[(i + 1) % b.Length] - p;
                var input = result;
                result = new List<Vector2>();
                for (int j = 0; j < input.Count; j++)
                {
                    Vector2 from = input[j], to = input[(j + 1) % input.Count];
                    float df = Cross(e, from - p), dt = Cross(e, to - p);
                    if (df >= 0) result.Add(from);
                    if ((df >= 0) != (dt >= 0)) result.Add(from + (to - from) * (df / (df - dt)));
                }
            }
            return result.Count > 0 ? result.ToArray() : new Vector2[] { (Centre(a) + Centre(b)) / 2 };
        }

        static float Cross(Vector2 u, Vector2 v) { return u.x * v.y - u.y * v.x; }

        internal static Vector2 Centre(Vector2[] pts)
        {
            Vector2 sum = Vector2.zero;
            foreach (Vector2 p in pts) sum += p;
            return sum / pts.Length;
        }

        // Twice the signed area: positive for a counter-clockwise outline.
        static float TwiceArea(Vector2[] pts)
        {
            float twice = 0;
            for (int i = 0; i < pts.Length; i++) twice += Cross(pts[i], pts[(i + 1) % pts.Length]);
            return twice;
        }

        static float Area(Vector2[] pts) { return Math.Abs(TwiceArea(pts)) / 2; }

        internal static Vector2[] CounterClockwise(Vector2[] pts)
        {
            if (TwiceArea(pts) < 0) Array.Reverse(pts);
            return pts;
        }

        // A circle as a 12-sided outline.
        internal static Vector2[] Circle(Vector2 centre, float radius)
        {
            // Unlike Unity's true circle, the outline's edge midpoints lie at radius × cos 15°,
            // about 3.4% inside, so grazing contacts and ray hits can differ slightly.
            var pts = new Vector2[12];
            for (int i = 0; i < pts.Length; i++)
            {
                double a = i * Math.PI * 2 / pts.Length;
                pts[i] = centre + new Vector2((float)Math.Cos(a) * radius, (float)Math.Sin(a) * radius);
            }
            return pts;
        }
    }
}
