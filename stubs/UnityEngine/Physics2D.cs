/*
 * Stand-in for Unity's 2D physics: Rigidbody2D, the box and circle colliders, LayerMask,
 * RaycastHit2D and the Physics2D queries. Queries are answered from the enabled colliders of active
 * objects in world space: a box is its size scaled by the transform's lossyScale, turned by its
 * rotation about z, at the offset from its transform; a circle's radius is scaled by the larger of
 * x and y. Each fixed step moves the bodies (MovePosition, velocity; gravity, drag and constraints
 * on dynamic bodies) and sends OnTriggerEnter2D/Stay2D/Exit2D to the scripts of both
 * objects of an overlapping pair where one collider is a trigger and one object has a body. Bodies
 * do not push each other. The project's own layer names are not written: a name that is not one of
 * the engine's built-in layers is given the next free layer from 8 on when first asked for.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }

    public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }

    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = s_Names.IndexOf(layerName);
            if (i >= 0 || s_Names.Count == 32) return i;
            // Unity's NameToLayer gives -1 for a name the project has not set up. This stub adds
            // the name instead, so a misspelt name gets a layer of its own. Only a full list of 32
            // names gives -1.
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
    }

    public sealed class Rigidbody2D : Component
    {
        Vector2? m_MoveTo;
        bool m_Asleep;

        /// <summary>
        /// Setting velocity does not clear m_Asleep, so a sleeping body stays still until AddForce,
        /// MovePosition or WakeUp. In Unity a non-zero velocity wakes the body.
        /// </summary>
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        /// <summary>
        /// This is stored only, and mass keeps its set value whether or not it is on. In Unity,
        /// when it is true, mass is worked out from the colliders' area and density.
        /// </summary>
        public bool useAutoMass { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        public bool simulated { get; set; } = true;
        public RigidbodyInterpolation2D interpolation { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public RigidbodySleepMode2D sleepMode
        {
            get { return m_SleepMode; }
            set { m_SleepMode = value; m_Asleep = value == RigidbodySleepMode2D.StartAsleep; }
        }
        RigidbodySleepMode2D m_SleepMode = RigidbodySleepMode2D.StartAwake;

        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }

        public float rotation { get { return transform.eulerAngles.z; } set { transform.rotation = Quaternion.Euler(0f, 0f, value); } }

        /// <summary>Moves the body to position at the next fixed step.</summary>
        public void MovePosition(Vector2 position) { m_MoveTo = position; m_Asleep = false; }

        /// <summary>
        /// The force goes into velocity at once as force / mass, with no time step, which is how
        /// Unity's ForceMode2D.Impulse behaves. Unity's AddForce(force) defaults to
        /// ForceMode2D.Force, which applies the force over the fixed step. For example, a force of
        /// (10, 0) on mass 2 adds (5, 0) here, but (5, 0) times fixedDeltaTime in Unity.
        /// </summary>
        public void AddForce(Vector2 force) { velocity += force / mass; m_Asleep = false; }

        public bool IsSleeping() { return m_Asleep; }

        public bool IsAwake() { return !m_Asleep; }

        public void Sleep() { m_Asleep = true; velocity = Vector2.zero; }

        public void WakeUp() { m_Asleep = false; }

        /// <summary>One fixed step: a MovePosition asked for is carried out; else the body moves by its
        /// velocity, which gravity and drag change on a dynamic body, whose constraints hold.</summary>
        internal void Move(float dt)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static) return;
            if (m_MoveTo.HasValue)
            {
                position = m_MoveTo.Value;
                m_MoveTo = null;
                return;
            }
            if (m_Asleep) return;
            bool dynamic = bodyType == RigidbodyType2D.Dynamic;
            if (dynamic) velocity = (velocity + Physics2D.gravity * gravityScale * dt) * (1f / (1f + dt * drag));
            Vector2 v = velocity;
            if (dynamic && (constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if (dynamic && (constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
            if (v != Vector2.zero) position += v * dt;
            // angularDrag is never read, so angularVelocity keeps its value from step to step.
            // Unity damps it by angularDrag on each step.
            if ((!dynamic || (constraints & RigidbodyConstraints2D.FreezeRotation) == 0) && angularVelocity != 0f) rotation += angularVelocity * dt;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        public Bounds bounds
        {
            get
            {
                Vector2 c = Center, ax = AxisX * HalfX, ay = AxisY * HalfY;
                Vector2 half = new Vector2(Math.Abs(ax.x) + Math.Abs(ay.x), Math.Abs(ax.y) + Math.Abs(ay.y));
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(half.x * 2f, half.y * 2f, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point) { return Distance(point) <= 0f; }

        /// <summary>The centre in world space.</summary>
        internal Vector2 Center { get { return transform.TransformPoint(offset); } }

        internal Vector2 AxisX { get { float a = transform.eulerAngles.z * Mathf.Deg2Rad; return new Vector2((float)Math.Cos(a), (float)Math.Sin(a)); } }

        internal Vector2 AxisY { get { Vector2 x = AxisX; return new Vector2(-x.y, x.x); } }

        internal abstract float HalfX { get; }

        internal abstract float HalfY { get; }

        /// <summary>Distance from point to the shape's edge: negative or zero inside.</summary>
        internal abstract float Distance(Vector2 point);

        /// <summary>How far along dir (a unit vector) a ray from origin outside the shape enters it; infinity if it never does.</summary>
        internal abstract float Enter(Vector2 origin, Vector2 dir);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override float HalfX { get { return Math.Abs(size.x * transform.lossyScale.x) / 2f; } }

        internal override float HalfY { get { return Math.Abs(size.y * transform.lossyScale.y) / 2f; } }

        internal override float Distance(Vector2 point)
        {
            Vector2 d = point - Center;
            float dx = Math.Abs(Vector2.Dot(d, AxisX)) - HalfX, dy = Math.Abs(Vector2.Dot(d, AxisY)) - HalfY;
            if (dx <= 0f && dy <= 0f) return Math.Max(dx, dy);
            return new Vector2(Math.Max(dx, 0f), Math.Max(dy, 0f)).magnitude;
        }

        internal override float Enter(Vector2 origin, Vector2 dir)
        {
            Vector2 d = origin - Center, ax = AxisX, ay = AxisY;
            float near = 0f, far = float.PositiveInfinity;
            return Slab(Vector2.Dot(d, ax), Vector2.Dot(dir, ax), HalfX, ref near, ref far) && Slab(Vector2.Dot(d, ay), Vector2.Dot(dir, ay), HalfY, ref near, ref far) ? near : float.PositiveInfinity;
        }

        static bool Slab(float o, float v, float half, ref float near, ref float far)
        {
            if (Math.Abs(v) < 1e-9f) return Math.Abs(o) <= half;
            float t1 = (-half - o) / v, t2 = (half - o) / v;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        internal override float HalfX { get { return WorldRadius; } }

        internal override float HalfY { get { return WorldRadius; } }

        internal override float Distance(Vector2 point) { return (point - Center).magnitude - WorldRadius; }

        internal override float Enter(Vector2 origin, Vector2 dir)
        {
            Vector2 d = origin - Center;
            float b = Vector2.Dot(d, dir), disc = b * b - (d.sqrMagnitude - WorldRadius * WorldRadius);
            return disc < 0f || -b - (float)Math.Sqrt(disc) < 0f ? float.PositiveInfinity : -b - (float)Math.Sqrt(disc);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }

        public Transform transform { get { return collider ? collider.transform : null; } }

        public Rigidbody2D rigidbody { get { return collider ? collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> s_Touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : new RaycastHit2D();
        }

        /// <summary>Every collider the ray meets within distance, nearest first. A ray that starts inside a
        /// collider meets it at its origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return hits.ToArray();
            foreach (var c in Colliders(layerMask))
            {
                float t = c.Distance(origin) <= 0f ? 0f : c.Enter(origin, dir);
                if (t > distance) continue;
                Vector2 p = origin + dir * t;
                hits.Add(new RaycastHit2D { collider = c, point = p, normal = t == 0f ? -dir : Normal(c, p), distance = t, fraction = float.IsInfinity(distance) ? 0f : t / distance });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static Vector2 Normal(Collider2D c, Vector2 p)
        {
            var box = c as BoxCollider2D;
            if ((object)box == null) return (p - c.Center).normalized;
            Vector2 d = p - c.Center;
            float lx = Vector2.Dot(d, c.AxisX) / Math.Max(c.HalfX, 1e-6f), ly = Vector2.Dot(d, c.AxisY) / Math.Max(c.HalfY, 1e-6f);
            return Math.Abs(lx) >= Math.Abs(ly) ? c.AxisX * Math.Sign(lx) : c.AxisY * Math.Sign(ly);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) { return First(OverlapPointAll(point, layerMask)); }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Where(layerMask, c => c.Distance(point) <= 0f);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) { return First(OverlapCircleAll(point, radius, layerMask)); }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Where(layerMask, c => c.Distance(point) <= radius);
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers) { return First(OverlapAreaAll(pointA, pointB, layerMask)); }

        /// <summary>The colliders meeting the axis-aligned rectangle with opposite corners pointA and pointB.</summary>
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Vector2 min = Vector2.Min(pointA, pointB), max = Vector2.Max(pointA, pointB);
            return Where(layerMask, c => BoxMeets(c, (min + max) / 2f, Vector2.right, Vector2.up, (max.x - min.x) / 2f, (max.y - min.y) / 2f));
        }

        /// <summary>Separating-axis test of collider c against a box given by centre, axes and half sizes.</summary>
        static bool BoxMeets(Collider2D c, Vector2 center, Vector2 ax, Vector2 ay, float hx, float hy)
        {
            var circle = c as CircleCollider2D;
            if ((object)circle != null)
            {
                Vector2 d = circle.Center - center;
                Vector2 near = center + ax * Mathf.Clamp(Vector2.Dot(d, ax), -hx, hx) + ay * Mathf.Clamp(Vector2.Dot(d, ay), -hy, hy);
                return (circle.Center - near).magnitude <= circle.WorldRadius;
            }
            Vector2 cc = c.Center, bx = c.AxisX, by = c.AxisY;
            foreach (var axis in new[] { ax, ay, bx, by })
            {
                float ra = hx * Math.Abs(Vector2.Dot(ax, axis)) + hy * Math.Abs(Vector2.Dot(ay, axis));
                float rb = c.HalfX * Math.Abs(Vector2.Dot(bx, axis)) + c.HalfY * Math.Abs(Vector2.Dot(by, axis));
                if (Math.Abs(Vector2.Dot(cc - center, axis)) > ra + rb) return false;
            }
            return true;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb) return (ca.Center - cb.Center).magnitude <= ca.WorldRadius + cb.WorldRadius;
            if (a is CircleCollider2D) { var t = a; a = b; b = t; }
            return BoxMeets(b, a.Center, a.AxisX, a.AxisY, a.HalfX, a.HalfY);
        }

        static Collider2D First(Collider2D[] found) { return found.Length > 0 ? found[0] : null; }

        static Collider2D[] Where(int layerMask, Predicate<Collider2D> test)
        {
            var list = new List<Collider2D>();
            foreach (var c in Colliders(layerMask))
                if (test(c)) list.Add(c);
            return list.ToArray();
        }

        static List<Collider2D> Colliders(int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (var go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.m_Components)
                    if (c is Collider2D col && !col.m_Destroyed && col.enabled) list.Add(col);
            }
            return list;
        }

        /// <summary>One fixed step: moves the bodies, then sends the trigger messages.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                var body = go.GetComponent<Rigidbody2D>();
                if ((object)body != null) body.Move(dt);
            }
            var colliders = Colliders(AllLayers);
            var now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((object)ra == null && (object)rb == null || (object)ra == rb || !Overlap(a, b)) continue;
                    var pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
                    now.Add(pair);
                    Send(pair, s_Touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                }
            }
            foreach (var pair in s_Touching)
                if (!now.Contains(pair)) Send(pair, "OnTriggerExit2D");
            s_Touching.Clear();
            s_Touching.UnionWith(now);
        }

        static void Send(KeyValuePair<Collider2D, Collider2D> pair, string message)
        {
            if (pair.Key) pair.Key.gameObject.Deliver(message, pair.Value);
            if (pair.Value) pair.Value.gameObject.Deliver(message, pair.Key);
        }

        internal static void Forget() { s_Touching.Clear(); }
    }
}
