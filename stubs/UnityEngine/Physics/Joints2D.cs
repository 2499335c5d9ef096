// Stand-in for UnityEngine (Unity engine): plain 2D physics, joints as value holders (no joint forces are simulated).
namespace UnityEngine
{
    public class Joint2D : Behaviour { }

    public class AnchoredJoint2D : Joint2D { }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;
        public float frequency { get; set; } = 1f;
        public float dampingRatio { get; set; }
    }
}
