// Stand-in for UnityEngine (Unity engine): plain 2D physics, query and contact results.
namespace UnityEngine
{
    /// <summary>
    /// This stub lacks Unity's implicit conversion to bool, so a hit test has to compare collider
    /// with null instead of writing if (hit).
    /// </summary>
    public struct RaycastHit2D
    {
        private Collider2D m_Collider;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            m_Collider = collider; this.point = point; this.normal = normal; this.distance = distance; this.fraction = fraction;
        }

        public Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider,
            Rigidbody2D rigidbody, Rigidbody2D otherRigidbody, float separation)
        {
            this.point = point; this.normal = normal; this.collider = collider; this.otherCollider = otherCollider;
            this.rigidbody = rigidbody; this.otherRigidbody = otherRigidbody; this.separation = separation;
        }

        public Vector2 point { get; }
        // Points from the incoming collider towards otherCollider (the receiver).
        public Vector2 normal { get; }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody { get; }
        public Rigidbody2D otherRigidbody { get; }
        public float separation { get; }
    }

    // Seen from the receiver: collider is the other one, otherCollider is the receiver's own.
    public class Collision2D
    {
        private readonly ContactPoint2D[] m_Contacts;

        internal Collision2D(Collider2D collider, Rigidbody2D rigidbody, Collider2D otherCollider, Rigidbody2D otherRigidbody,
            ContactPoint2D[] contacts, Vector2 relativeVelocity)
        {
            this.collider = collider; this.rigidbody = rigidbody; this.otherCollider = otherCollider;
            this.otherRigidbody = otherRigidbody; m_Contacts = contacts; this.relativeVelocity = relativeVelocity;
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody { get; }
        public Rigidbody2D otherRigidbody { get; }
        public Vector2 relativeVelocity { get; }
        /// <summary>
        /// There is no contactCount or GetContact here, unlike Unity, so reading contacts, which
        /// copies the array each time, is the only way to get the points.
        /// </summary>
        public ContactPoint2D[] contacts { get { return (ContactPoint2D[])m_Contacts.Clone(); } }

        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null; } }
    }
}
