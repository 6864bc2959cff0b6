// Part of the engine stand-in for Unity (UnityEngine): plain 2D physics. Axis-aligned boxes and circles
// (scaled by lossyScale), bodies moved by velocity and gravity each fixed step, a dynamic body pushed out
// of a solid collider it sinks into (two dynamic bodies share the push by mass), and the trigger /
// collision messages (sent, as Unity does, to every MonoBehaviour of both objects, enabled or not; at
// least one of a pair needs a Rigidbody2D).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each Step moves every simulated, non-static body, then tests each collider pair once: it
    /// pushes dynamic bodies apart and queues trigger and collision messages, comparing against the
    /// pair sets kept from the last step. The new sets replace the old before any message is sent,
    /// so callbacks that move or destroy objects do not change the pairs found this step.
    /// </summary>
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public sealed class Rigidbody2D : Component
    {
        internal Vector2 m_Velocity;
        internal float m_AngularVelocity;
        internal float m_GravityScale = 1f, m_Mass = 1f, m_LinearDrag, m_AngularDrag = 0.05f;
        internal RigidbodyType2D m_BodyType;
        internal bool m_Simulated = true;
        internal RigidbodyConstraints2D m_Constraints;
        [NonSerialized] internal Vector2 m_force;

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(0.0001f, value); } }
        public float drag { get { return m_LinearDrag; } set { m_LinearDrag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }
        public bool isKinematic
        {
            get { return m_BodyType == RigidbodyType2D.Kinematic; }
            set { m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }
        public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }
        public RigidbodyConstraints2D constraints { get { return m_Constraints; } set { m_Constraints = value; } }
        public bool freezeRotation
        {
            get { return (m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { m_Constraints = value ? m_Constraints | RigidbodyConstraints2D.FreezeRotation : m_Constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public float rotation { get { return transform.eulerAngles.z; } set { transform.eulerAngles = new Vector3(0, 0, value); } }
        /// <summary>
        /// Here MovePosition and MoveRotation set the transform at once, whereas Unity moves the
        /// body during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 p) { position = p; }
        public void MoveRotation(float angle) { rotation = angle; }
        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) m_Velocity += force / m_Mass; else m_force += force;
        }
        internal bool Dynamic { get { return m_BodyType == RigidbodyType2D.Dynamic; } }
    }

    public abstract class Collider2D : Behaviour
    {
        internal bool m_IsTrigger;
        internal Vector2 m_Offset;
        internal bool m_UsedByEffector;
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public bool usedByEffector { get { return m_UsedByEffector; } set { m_UsedByEffector = value; } }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal Vector2 Center { get { return transform.TransformPoint(m_Offset); } }
        internal abstract Vector2 Half { get; }
        internal virtual float Radius { get { return -1; } }
        public bool OverlapPoint(Vector2 p)
        {
            Vector2 c = Center;
            if (Radius >= 0) return (p - c).sqrMagnitude <= Radius * Radius;
            Vector2 h = Half;
            return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
        }
        /// <summary>
        /// Here the overlap is worked out from the shapes at the time of the call, grown by 0.01;
        /// Unity answers from the contacts found in the last physics update.
        /// </summary>
        public bool IsTouching(Collider2D other) { return Physics2D.Penetration(this, other, 0.01f, out _, out _); }
    }

    public class BoxCollider2D : Collider2D
    {
        internal Vector2 m_Size = Vector2.one;
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        internal override Vector2 Half
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(m_Size.x * s.x) / 2, Math.Abs(m_Size.y * s.y) / 2); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        internal float m_Radius = 0.5f;
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        internal override float Radius { get { Vector3 s = transform.lossyScale; return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2 Half { get { float r = Radius; return new Vector2(r, r); } }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        internal Collider2D m_collider, m_other;
        internal Vector2 m_relVel;
        internal ContactPoint2D[] m_contacts = new ContactPoint2D[0];
        public Collider2D collider { get { return m_collider; } }
        public Collider2D otherCollider { get { return m_other; } }
        public Rigidbody2D rigidbody { get { return m_collider.attachedRigidbody; } }
        public Rigidbody2D otherRigidbody { get { return m_other.attachedRigidbody; } }
        // As in Unity: the incoming body's object when it has one (a boat's plank gives the boat).
        public GameObject gameObject { get { Rigidbody2D rb = rigidbody; return rb != null ? rb.gameObject : m_collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
        public Vector2 relativeVelocity { get { return m_relVel; } }
        public ContactPoint2D[] contacts { get { return m_contacts; } }
        /// <summary>
        /// This is always true here, whereas Unity reports whether the contact is actually enabled.
        /// </summary>
        public bool enabled { get { return true; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        static HashSet<(Collider2D, Collider2D)> s_triggers = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> s_ignored = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { s_triggers.Clear(); s_contacts.Clear(); s_ignored.Clear(); }
        public static void IgnoreCollision(Collider2D a, Collider2D b) { IgnoreCollision(a, b, true); }
        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore)
        {
            if (ignore) { s_ignored.Add((a, b)); s_ignored.Add((b, a)); } else { s_ignored.Remove((a, b)); s_ignored.Remove((b, a)); }
        }
        public static bool GetIgnoreCollision(Collider2D a, Collider2D b) { return s_ignored.Contains((a, b)); }

        static List<Collider2D> Colliders()
        {
            List<Collider2D> l = new List<Collider2D>();
            foreach (Object o in EngineRuntime.AllSceneObjects(typeof(Collider2D), false))
            {
                Collider2D c = (Collider2D)o;
                if (c.m_Enabled && c.gameObject.activeInHierarchy)
                {
                    Rigidbody2D rb = c.attachedRigidbody;
                    if (rb == null || rb.m_Simulated) l.Add(c);
                }
            }
            return l;
        }

        // Overlap of a and b (grown by margin); normal points from b towards a.
        internal static bool Penetration(Collider2D a, Collider2D b, float margin, out Vector2 normal, out float depth)
        {
            Vector2 ca = a.Center, cb = b.Center;
            float ra = a.Radius, rb = b.Radius;
            normal = Vector2.up; depth = 0;
            if (ra >= 0 && rb >= 0)
            {
                Vector2 d = ca - cb; float dist = d.magnitude;
                depth = ra + rb + margin - dist;
                if (dist > 1e-6f) normal = d / dist;
                return depth > 0;
            }
            if (ra >= 0 || rb >= 0)
            {
                bool aCircle = ra >= 0;
                Vector2 cc = aCircle ? ca : cb, bc = aCircle ? cb : ca, h = aCircle ? b.Half : a.Half;
                float r = aCircle ? ra : rb;
                Vector2 p = new Vector2(Mathf.Clamp(cc.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(cc.y, bc.y - h.y, bc.y + h.y));
                Vector2 d = cc - p; float dist = d.magnitude;
                bool hit;
                Vector2 n;
                if (dist > 1e-6f) { n = d / dist; depth = r + margin - dist; hit = depth > 0; }
                else
                {
                    hit = Box(cc, new Vector2(r, r), bc, h, margin, out n, out depth);
                }
                normal = aCircle ? n : -n;
                return hit;
            }
            return Box(ca, a.Half, cb, b.Half, margin, out normal, out depth);
        }

        static bool Box(Vector2 ca, Vector2 ha, Vector2 cb, Vector2 hb, float margin, out Vector2 normal, out float depth)
        {
            float ox = ha.x + hb.x + margin - Math.Abs(ca.x - cb.x);
            float oy = ha.y + hb.y + margin - Math.Abs(ca.y - cb.y);
            normal = Vector2.up; depth = 0;
            if (ox <= 0 || oy <= 0) return false;
            if (ox < oy) { depth = ox; normal = new Vector2(ca.x >= cb.x ? 1 : -1, 0); }
            else { depth = oy; normal = new Vector2(0, ca.y >= cb.y ? 1 : -1); }
            return true;
        }

        internal static void Step(float dt)
        {
            foreach (Object o in EngineRuntime.AllSceneObjects(typeof(Rigidbody2D), false))
            {
                Rigidbody2D rb = (Rigidbody2D)o;
                if (!rb.m_Simulated || rb.m_BodyType == RigidbodyType2D.Static) continue;
                if (rb.Dynamic)
                {
                    rb.m_Velocity += (gravity * rb.m_GravityScale + rb.m_force / rb.m_Mass) * dt;
                    if (rb.m_LinearDrag > 0) rb.m_Velocity *= 1f / (1f + rb.m_LinearDrag * dt);
                }
                rb.m_force = Vector2.zero;
                if ((rb.m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0) rb.m_Velocity.x = 0;
                if ((rb.m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0) rb.m_Velocity.y = 0;
                if (rb.m_Velocity != Vector2.zero) rb.transform.position += (Vector3)(rb.m_Velocity * dt);
                if (rb.m_AngularVelocity != 0 && !rb.freezeRotation) rb.transform.localRotation *= Quaternion.Euler(0, 0, rb.m_AngularVelocity * dt);
            }

            List<Collider2D> cols = Colliders();
            HashSet<(Collider2D, Collider2D)> trig = new HashSet<(Collider2D, Collider2D)>();
            HashSet<(Collider2D, Collider2D)> cont = new HashSet<(Collider2D, Collider2D)>();
            List<Action> messages = new List<Action>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    if (s_ignored.Contains((a, b))) continue;
                    if (a.m_IsTrigger || b.m_IsTrigger)
                    {
                        if (!Penetration(a, b, 0, out _, out _)) continue;
                        var key = Key(a, b);
                        trig.Add(key);
                        string msg = s_triggers.Contains(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        messages.Add(() => { Send(a, msg, b); Send(b, msg, a); });
                        continue;
                    }
                    bool da = ra != null && ra.Dynamic && ra.m_Simulated, db = rb != null && rb.Dynamic && rb.m_Simulated;
                    if (!da && !db) continue;
                    if (!Penetration(a, b, 0.01f, out Vector2 n, out float depth)) continue;
                    depth -= 0.01f;
                    if (depth > 0)
                    {
                        if (da && db) { float wa = rb.m_Mass / (ra.m_Mass + rb.m_Mass); Push(ra, n, depth * wa); Push(rb, -n, depth * (1 - wa)); }
                        else if (da) Push(ra, n, depth);
                        else Push(rb, -n, depth);
                    }
                    var ck = Key(a, b);
                    cont.Add(ck);
                    if (!s_contacts.Contains(ck))
                    {
                        Vector2 va = ra != null ? ra.m_Velocity : Vector2.zero, vb = rb != null ? rb.m_Velocity : Vector2.zero;
                        Vector2 point = (a.Center + b.Center) / 2;
                        messages.Add(() =>
                        {
                            Send(a, "OnCollisionEnter2D", Collision(b, a, vb - va, point, n));
                            Send(b, "OnCollisionEnter2D", Collision(a, b, va - vb, point, -n));
                        });
                    }
                }
            foreach (var k in s_triggers)
                if (!trig.Contains(k)) { var p = k; messages.Add(() => { Send(p.Item1, "OnTriggerExit2D", p.Item2); Send(p.Item2, "OnTriggerExit2D", p.Item1); }); }
            foreach (var k in s_contacts)
                if (!cont.Contains(k))
                {
                    var p = k;
                    messages.Add(() =>
                    {
                        Send(p.Item1, "OnCollisionExit2D", Collision(p.Item2, p.Item1, Vector2.zero, p.Item1.Center, Vector2.up));
                        Send(p.Item2, "OnCollisionExit2D", Collision(p.Item1, p.Item2, Vector2.zero, p.Item2.Center, Vector2.up));
                    });
                }
            s_triggers = trig; s_contacts = cont;
            foreach (Action m in messages) m();
        }

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) { return a.m_id < b.m_id ? (a, b) : (b, a); }

        static void Push(Rigidbody2D rb, Vector2 n, float depth)
        {
            rb.transform.position += (Vector3)(n * depth);
            float into = Vector2.Dot(rb.m_Velocity, n);
            if (into < 0) rb.m_Velocity -= n * into;
        }

        static Collision2D Collision(Collider2D other, Collider2D self, Vector2 relVel, Vector2 point, Vector2 normal)
        {
            return new Collision2D
            {
                m_collider = other, m_other = self, m_relVel = relVel,
                m_contacts = new[] { new ContactPoint2D { point = point, normal = normal, collider = other, otherCollider = self } }
            };
        }

        // Sends to the collider's object and, if elsewhere, to its rigidbody's object; skipped once destroyed.
        static void Send(Collider2D self, string message, object arg)
        {
            if (self == null || self.gameObject == null || (arg is Collider2D c && c == null)) return;
            if (arg is Collision2D col && col.m_collider == null) return;
            SendTo(self.gameObject, message, arg);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, self.gameObject)) SendTo(rb.gameObject, message, arg);
        }
        static void SendTo(GameObject go, string message, object arg)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed) EngineRuntime.CallMessage(mb, message, arg, true);
        }

        // ---------------- queries ----------------
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, -1); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, -1); }
        /// <summary>
        /// The layerMask here is passed along but never checked, so colliders on every layer can be
        /// hit; Unity skips colliders whose layer is not in the mask.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : new RaycastHit2D();
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, float.PositiveInfinity, -1); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = -1)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Colliders())
            {
                if (c.m_IsTrigger && !queriesHitTriggers) continue;
                float t;
                if (dir == Vector2.zero) { if (!c.OverlapPoint(origin)) continue; t = 0; }
                else if (!RayHit(c, origin, dir, out t) || t > distance) continue;
                // The normal here is always the reversed ray direction; Unity gives the surface
                // normal of the collider at the hit point.
                hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, distance = t, fraction = float.IsInfinity(distance) ? 0 : t / distance, normal = -dir });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }
        static bool RayHit(Collider2D c, Vector2 o, Vector2 d, out float t)
        {
            t = 0;
            if (c.OverlapPoint(o)) return true;
            Vector2 cc = c.Center;
            if (c.Radius >= 0)
            {
                Vector2 m = o - cc; float b = Vector2.Dot(m, d), cq = m.sqrMagnitude - c.Radius * c.Radius;
                float disc = b * b - cq;
                if (disc < 0) return false;
                t = -b - (float)Math.Sqrt(disc);
                return t >= 0;
            }
            Vector2 h = c.Half;
            float tmin = 0, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = (i == 0 ? cc.x - h.x : cc.y - h.y), hi = (i == 0 ? cc.x + h.x : cc.y + h.y);
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }
    }
}
