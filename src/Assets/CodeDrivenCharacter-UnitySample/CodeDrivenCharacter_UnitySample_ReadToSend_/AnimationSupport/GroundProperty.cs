/*
 * Copies GroundChecker.isFoothold into the Animator bool "isFoothold" every frame, so animation
 * transitions can react to standing on ground. Both components must be on this object.
 */
using UnityEngine;

namespace NORROVIO.AnimationSupport
{
    [RequireComponent(typeof(GroundChecker))]
    [RequireComponent(typeof(Animator))]
    public class GroundProperty : MonoBehaviour
    {
        public Animator animator { get; private set; }
        public GroundChecker groundChecker { get; private set; }
        // Use this for initialization
        void Awake()
        {
            animator = GetComponent<Animator>();
            groundChecker = GetComponent<GroundChecker>();
        }

        // Update is called once per frame
        void Update()
        {
            animator.SetBool("isFoothold", groundChecker.isFoothold);
        }
    }
}
