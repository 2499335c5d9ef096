// Stand-in for UnityEngine (Unity engine): plain 2D physics, colliders (all treated as world-space axis-aligned boxes).
namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
    }

    // Axis-aligned box in world space.
    internal struct PhysicsBox2D
    {
        public float x0, y0, x1, y1;
        public PhysicsBox2D(float x0, float y0, float x1, float y1) { this.x0 = x0; this.y0 = y0; this.x1 = x1; this.y1 = y1; }
        public static PhysicsBox2D Around(Vector2 c, float w, float h) { return new PhysicsBox2D(c.x - w / 2, c.y - h / 2, c.x + w / 2, c.y + h / 2); }
        public PhysicsBox2D Shift(float dx, float dy) { return new PhysicsBox2D(x0 + dx, y0 + dy, x1 + dx, y1 + dy); }
        public bool Touches(PhysicsBox2D o, float eps) { return x0 <= o.x1 + eps && o.x0 <= x1 + eps && y0 <= o.y1 + eps && o.y0 <= y1 + eps; }
        public bool Contains(Vector2 p) { return p.x >= x0 && p.x <= x1 && p.y >= y0 && p.y <= y1; }
        public Vector2 Center { get { return new Vector2((x0 + x1) / 2, (y0 + y1) / 2); } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        // Nearest Rigidbody2D on this object or a parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                var b = WorldBox();
                return new Bounds(new Vector3((b.x0 + b.x1) / 2, (b.y0 + b.y1) / 2, transform.position.z), new Vector3(b.x1 - b.x0, b.y1 - b.y0, 0f));
            }
        }

        public bool IsTouching(Collider2D collider) { return PhysicsWorld2D.Touching(this, collider); }

        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers) { return PhysicsWorld2D.TouchingLayers(this, layerMask); }

        public bool OverlapPoint(Vector2 point) { return PhysicsWorld2D.Participates(this) && WorldBox().Contains(point); }

        // Local centre and size before scaling; each shape overrides.
        internal virtual void LocalShape(out Vector2 center, out Vector2 size) { center = offset; size = Vector2.zero; }
        internal virtual bool UniformScale { get { return false; } }

        /// <summary>
        /// The world box ignores the transform's rotation, so a rotated collider keeps an unrotated
        /// box, unlike Unity, which turns colliders with their transform.
        /// </summary>
        internal PhysicsBox2D WorldBox()
        {
            Vector2 c, s;
            LocalShape(out c, out s);
            var pos = transform.position;
            var sc = transform.lossyScale;
            float w = Mathf.Abs(sc.x), h = Mathf.Abs(sc.y);
            if (UniformScale) w = h = Mathf.Max(w, h);
            return PhysicsBox2D.Around(new Vector2(pos.x + c.x * sc.x, pos.y + c.y * sc.y), s.x * w, s.y * h);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        internal override void LocalShape(out Vector2 center, out Vector2 s) { center = offset; s = size; }
    }

    /// <summary>
    /// Circles and capsules are handled as their bounding boxes here, so their corners count for
    /// touches, casts and contacts that Unity's rounded shapes would miss.
    /// </summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override void LocalShape(out Vector2 center, out Vector2 s) { center = offset; s = new Vector2(radius * 2, radius * 2); }
        internal override bool UniformScale { get { return true; } }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        internal override void LocalShape(out Vector2 center, out Vector2 s) { center = offset; s = size; }
    }

    public class EdgeCollider2D : Collider2D
    {
        /// <summary>
        /// The points stay at this default segment and cannot be set, unlike Unity's points
        /// property, so the shape is their zero-height bounding box.
        /// </summary>
        private Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        internal override void LocalShape(out Vector2 center, out Vector2 s)
        {
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var p in m_Points)
            {
                x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y); x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
            }
            center = offset + new Vector2((x0 + x1) / 2, (y0 + y1) / 2);
            s = new Vector2(x1 - x0, y1 - y0);
        }
    }
}
