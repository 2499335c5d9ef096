/*
 * Feeds the Rigidbody2D's vertical velocity into the Animator float "up" on every physics step, so
 * rising gives positive values and falling gives negative ones.
 */
using UnityEngine;

namespace NORROVIO.AnimationSupport
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Rigidbody2D))]
    public class SpeedProperty : MonoBehaviour
    {
        private Rigidbody2D _rigidbody2D;
        public Animator animator { get; private set; }
        // Use this for initialization
        void Awake()
        {
            animator = GetComponent<Animator>();
            _rigidbody2D = GetComponent<Rigidbody2D>();
        }

        void FixedUpdate()
        {
            animator.SetFloat("up", _rigidbody2D.velocity.y);
        }
    }
}
