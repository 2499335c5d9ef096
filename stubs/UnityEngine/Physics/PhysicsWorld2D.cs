// Stand-in for UnityEngine (Unity engine): plain 2D physics, the fixed-step simulation and contact messages.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Unordered pair of colliders compared by reference.
    internal readonly struct ColliderPair2D
    {
        public readonly Collider2D a, b;
        public ColliderPair2D(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
    }

    internal sealed class ColliderPairComparer2D : IEqualityComparer<ColliderPair2D>
    {
        public static readonly ColliderPairComparer2D Instance = new ColliderPairComparer2D();
        public bool Equals(ColliderPair2D x, ColliderPair2D y)
        {
            return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
        }
        public int GetHashCode(ColliderPair2D p) { return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b); }
    }

    internal static class PhysicsWorld2D
    {
        private sealed class Contact
        {
            public Collider2D a, b;
            public Rigidbody2D ra, rb;
            public bool trigger;
        }

        // Boxes closer than this count as touching.
        internal const float Epsilon = 1e-3f;

        internal static readonly HashSet<ColliderPair2D> ignoredPairs = new HashSet<ColliderPair2D>(ColliderPairComparer2D.Instance);
        internal static readonly int[] layerIgnore = new int[32];
        private static Dictionary<ColliderPair2D, Contact> s_Contacts = new Dictionary<ColliderPair2D, Contact>(ColliderPairComparer2D.Instance);

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Hook() { EngineHost.FixedStepped += Step; EngineHost.ResetDone += ResetState; }
#pragma warning restore CA2255

        // Back to Unity's defaults after EngineHost.Reset().
        internal static void ResetState()
        {
            ignoredPairs.Clear();
            System.Array.Clear(layerIgnore, 0, layerIgnore.Length);
            s_Contacts = new Dictionary<ColliderPair2D, Contact>(ColliderPairComparer2D.Instance);
            Physics2D.gravity = new Vector2(0f, -9.81f);
            Physics2D.queriesHitTriggers = true;
            Physics2D.queriesStartInColliders = true;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
        }

        internal static bool Participates(Collider2D c)
        {
            if (c == null || !c.enabled) return false;
            var go = c.gameObject;
            if (go == null || !go.activeInHierarchy) return false;
            var rb = c.attachedRigidbody;
            return rb == null || rb.simulated;
        }

        internal static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>()) if (Participates(c)) list.Add(c);
            return list;
        }

        internal static bool QueryAccepts(Collider2D c, int layerMask)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            return !c.isTrigger || Physics2D.queriesHitTriggers;
        }

        private static bool LayersCollide(Collider2D a, Collider2D b)
        {
            return (layerIgnore[a.gameObject.layer & 31] & (1 << (b.gameObject.layer & 31))) == 0;
        }

        // Whether two participating colliders can touch at all, as Unity decides it.
        private static bool Eligible(Collider2D a, Rigidbody2D ra, Collider2D b, Rigidbody2D rb, out bool trigger)
        {
            trigger = a.isTrigger || b.isTrigger;
            if (ReferenceEquals(a, b) || (ra == null && rb == null)) return false;
            if (ra != null && ReferenceEquals(ra, rb)) return false;
            if (ignoredPairs.Contains(new ColliderPair2D(a, b)) || !LayersCollide(a, b)) return false;
            // Solid contacts need a dynamic body; kinematic/static pairs only meet as triggers.
            return trigger || (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
        }

        internal static bool Touching(Collider2D a, Collider2D b)
        {
            if (!Participates(a) || !Participates(b)) return false;
            bool trigger;
            return Eligible(a, a.attachedRigidbody, b, b.attachedRigidbody, out trigger) && a.WorldBox().Touches(b.WorldBox(), Epsilon);
        }

        internal static bool TouchingLayers(Collider2D c, int layerMask)
        {
            if (!Participates(c)) return false;
            foreach (var o in Colliders())
                if ((layerMask & (1 << o.gameObject.layer)) != 0 && Touching(c, o)) return true;
            return false;
        }

        // Segment against every box (slab method), nearest first.
        internal static List<RaycastHit2D> CastSegment(Vector2 start, Vector2 end, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = end - start;
            float len = d.magnitude;
            foreach (var c in Colliders())
            {
                if (!QueryAccepts(c, layerMask)) continue;
                var box = c.WorldBox();
                if (box.Contains(start))
                {
                    if (Physics2D.queriesStartInColliders)
                        hits.Add(new RaycastHit2D(c, start, len > 0f ? -d / len : Vector2.zero, 0f, 0f));
                    continue;
                }
                if (len <= 0f) continue;
                float tmin = 0f, tmax = 1f;
                Vector2 normal = Vector2.zero;
                if (!Slab(start.x, d.x, box.x0, box.x1, ref tmin, ref tmax, ref normal, new Vector2(-Mathf.Sign(d.x), 0f))) continue;
                if (!Slab(start.y, d.y, box.y0, box.y1, ref tmin, ref tmax, ref normal, new Vector2(0f, -Mathf.Sign(d.y)))) continue;
                hits.Add(new RaycastHit2D(c, start + d * tmin, normal, tmin * len, tmin));
            }
            // Stable sort by fraction keeps equal hits in collider order.
            var order = new List<KeyValuePair<int, RaycastHit2D>>();
            for (int i = 0; i < hits.Count; i++) order.Add(new KeyValuePair<int, RaycastHit2D>(i, hits[i]));
            order.Sort((x, y) => x.Value.fraction != y.Value.fraction ? x.Value.fraction.CompareTo(y.Value.fraction) : x.Key.CompareTo(y.Key));
            for (int i = 0; i < hits.Count; i++) hits[i] = order[i].Value;
            return hits;
        }

        private static bool Slab(float s, float d, float lo, float hi, ref float tmin, ref float tmax, ref Vector2 normal, Vector2 entryNormal)
        {
            if (Mathf.Abs(d) < 1e-12f) return s >= lo && s <= hi;
            float t1 = (lo - s) / d, t2 = (hi - s) / d;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            if (t1 > tmin) { tmin = t1; normal = entryNormal; }
            if (t2 < tmax) tmax = t2;
            return tmin <= tmax;
        }

        // One fixed step: move the bodies, then send contact messages.
        internal static void Step(float dt)
        {
            var cols = Colliders();
            int n = cols.Count;
            var rbs = new Rigidbody2D[n];
            var boxes = new PhysicsBox2D[n];
            for (int i = 0; i < n; i++) { rbs[i] = cols[i].attachedRigidbody; boxes[i] = cols[i].WorldBox(); }

            // Bodies move one at a time in the order FindObjectsOfType returns them, and each one
            // sweeps against boxes already shifted by earlier bodies; Unity instead resolves all
            // contacts of a step together, so results here can depend on that order.
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body == null || !body.simulated || body.gameObject == null || !body.gameObject.activeInHierarchy) continue;
                MoveBody(body, dt, cols, rbs, boxes);
            }

            for (int i = 0; i < n; i++) boxes[i] = cols[i].WorldBox();
            UpdateContacts(cols, rbs, boxes);
        }

        /// <summary>
        /// Unlike Unity's solver, a blocked move only zeroes that axis of the velocity: there is no
        /// bounce, friction, drag or rotation, nothing pushes the other body, and sharedMaterial is
        /// never read.
        /// </summary>
        private static void MoveBody(Rigidbody2D body, float dt, List<Collider2D> cols, Rigidbody2D[] rbs, PhysicsBox2D[] boxes)
        {
            Vector2 from = body.position;
            Vector2 v = body.velocity;
            float mx, my;
            if (body.hasMoveTarget)
            {
                body.hasMoveTarget = false;
                mx = body.moveTarget.x - from.x; my = body.moveTarget.y - from.y;
                ShiftOwn(body, rbs, boxes, mx, my);
            }
            else if (body.isKinematic)
            {
                mx = v.x * dt; my = v.y * dt;
                ShiftOwn(body, rbs, boxes, mx, my);
            }
            else
            {
                v += Physics2D.gravity * (body.gravityScale * dt);
                v += body.pendingForce * (dt / body.mass) + body.pendingImpulse / body.mass;
                mx = v.x * dt; my = v.y * dt;
                // Per axis: x first, then y, each stopped by solid boxes ahead.
                if (mx != 0f && Sweep(body, cols, rbs, boxes, true, ref mx)) v.x = 0f;
                ShiftOwn(body, rbs, boxes, mx, 0f);
                if (my != 0f && Sweep(body, cols, rbs, boxes, false, ref my)) v.y = 0f;
                ShiftOwn(body, rbs, boxes, 0f, my);
            }
            body.pendingForce = Vector2.zero;
            body.pendingImpulse = Vector2.zero;
            body.velocity = v;
            if (mx != 0f || my != 0f) body.position = new Vector2(from.x + mx, from.y + my);
        }

        private static void ShiftOwn(Rigidbody2D body, Rigidbody2D[] rbs, PhysicsBox2D[] boxes, float dx, float dy)
        {
            for (int i = 0; i < rbs.Length; i++) if (ReferenceEquals(rbs[i], body)) boxes[i] = boxes[i].Shift(dx, dy);
        }

        // Shortens a move along one axis to stop at the first solid box ahead; true when blocked.
        private static bool Sweep(Rigidbody2D body, List<Collider2D> cols, Rigidbody2D[] rbs, PhysicsBox2D[] boxes, bool xAxis, ref float move)
        {
            const float e = Epsilon;
            bool blocked = false;
            for (int i = 0; i < cols.Count; i++)
            {
                if (!ReferenceEquals(rbs[i], body) || cols[i].isTrigger) continue;
                var o = boxes[i];
                for (int j = 0; j < cols.Count; j++)
                {
                    if (ReferenceEquals(rbs[j], body) || cols[j].isTrigger) continue;
                    if (ignoredPairs.Contains(new ColliderPair2D(cols[i], cols[j])) || !LayersCollide(cols[i], cols[j])) continue;
                    var b = boxes[j];
                    float gap;
                    if (xAxis)
                    {
                        if (!(o.y0 < b.y1 - e && o.y1 > b.y0 + e)) continue;
                        // Only a box lying wholly ahead can block: a box already overlapping this
                        // one by more than Epsilon is skipped, so overlaps are never pushed apart
                        // the way Unity separates penetrating bodies.
                        if (move > 0f) { if (b.x0 < o.x1 - e) continue; gap = b.x0 - o.x1; if (gap < move) { move = gap; blocked = true; } }
                        else { if (b.x1 > o.x0 + e) continue; gap = b.x1 - o.x0; if (gap > move) { move = gap; blocked = true; } }
                    }
                    else
                    {
                        if (!(o.x0 < b.x1 - e && o.x1 > b.x0 + e)) continue;
                        if (move > 0f) { if (b.y0 < o.y1 - e) continue; gap = b.y0 - o.y1; if (gap < move) { move = gap; blocked = true; } }
                        else { if (b.y1 > o.y0 + e) continue; gap = b.y1 - o.y0; if (gap > move) { move = gap; blocked = true; } }
                    }
                }
            }
            return blocked;
        }

        private static void UpdateContacts(List<Collider2D> cols, Rigidbody2D[] rbs, PhysicsBox2D[] boxes)
        {
            var now = new Dictionary<ColliderPair2D, Contact>(ColliderPairComparer2D.Instance);
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    bool trigger;
                    if (!Eligible(cols[i], rbs[i], cols[j], rbs[j], out trigger) || !boxes[i].Touches(boxes[j], Epsilon)) continue;
                    now[new ColliderPair2D(cols[i], cols[j])] = new Contact { a = cols[i], b = cols[j], ra = rbs[i], rb = rbs[j], trigger = trigger };
                }
            }
            var old = s_Contacts;
            s_Contacts = now;
            foreach (var kv in old)
            {
                Contact c;
                if (!now.TryGetValue(kv.Key, out c) || c.trigger != kv.Value.trigger) Send(kv.Value, "Exit");
            }
            foreach (var kv in now)
            {
                Contact c;
                Send(kv.Value, old.TryGetValue(kv.Key, out c) && c.trigger == kv.Value.trigger ? "Stay" : "Enter");
            }
        }

        private static void Send(Contact c, string phase)
        {
            bool exit = phase == "Exit";
            if (c.trigger)
            {
                string msg = "OnTrigger" + phase + "2D";
                SendSide(c.a, c.ra, msg, c.b);
                SendSide(c.b, c.rb, msg, c.a);
            }
            else
            {
                string msg = "OnCollision" + phase + "2D";
                SendSide(c.a, c.ra, msg, MakeCollision(c.a, c.ra, c.b, c.rb, exit));
                SendSide(c.b, c.rb, msg, MakeCollision(c.b, c.rb, c.a, c.ra, exit));
            }
        }

        // To the collider's object, and to its body's object when that is another one.
        private static void SendSide(Collider2D self, Rigidbody2D selfRb, string msg, object arg)
        {
            if (self == null) return;
            var go = self.gameObject;
            if (go != null) go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            if (selfRb != null && selfRb.gameObject != null && !ReferenceEquals(selfRb.gameObject, go))
                selfRb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        // As the receiver "self" sees it; the normal points from the other collider to self.
        private static Collision2D MakeCollision(Collider2D self, Rigidbody2D selfRb, Collider2D other, Rigidbody2D otherRb, bool exit)
        {
            Vector2 vs = selfRb != null ? selfRb.velocity : Vector2.zero;
            Vector2 vo = otherRb != null ? otherRb.velocity : Vector2.zero;
            var contacts = new ContactPoint2D[0];
            if (!exit && self != null && other != null)
            {
                var a = self.WorldBox();
                var b = other.WorldBox();
                float ox0 = Mathf.Max(a.x0, b.x0), ox1 = Mathf.Min(a.x1, b.x1);
                float oy0 = Mathf.Max(a.y0, b.y0), oy1 = Mathf.Min(a.y1, b.y1);
                float px = ox1 - ox0, py = oy1 - oy0;
                Vector2 normal, point;
                float separation;
                if (py <= px)
                {
                    float s = a.Center.y >= b.Center.y ? 1f : -1f;
                    normal = new Vector2(0f, s);
                    point = new Vector2((ox0 + ox1) / 2, s > 0f ? b.y1 : b.y0);
                    separation = -py;
                }
                else
                {
                    float s = a.Center.x >= b.Center.x ? 1f : -1f;
                    normal = new Vector2(s, 0f);
                    point = new Vector2(s > 0f ? b.x1 : b.x0, (oy0 + oy1) / 2);
                    separation = -px;
                }
                // Each pair gets a single contact point, at the middle of the overlap along the
                // shallower axis, whereas Unity's box-to-box contacts can carry two points.
                contacts = new[] { new ContactPoint2D(point, normal, other, self, otherRb, selfRb, separation) };
            }
            return new Collision2D(other, otherRb, self, selfRb, contacts, vo - vs);
        }
    }
}
