// Stand-in for UnityEngine (Unity engine): plain 2D physics, the rigid body.
namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    // A body moved by PhysicsWorld2D each fixed step; rotation is not simulated.
    public class Rigidbody2D : Component
    {
        private float m_Mass = 1f;
        internal Vector2 pendingForce;
        internal Vector2 pendingImpulse;
        internal bool hasMoveTarget;
        internal Vector2 moveTarget;

        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;
        public float mass { get { return m_Mass; } set { m_Mass = value < 0.0001f ? 0.0001f : value; } }

        public Vector2 position
        {
            get { return transform.position; }
            // Moves the transform at once; Unity waits for the next physics step.
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) pendingImpulse += force; else pendingForce += force;
        }
    }
}
