/*
 * Plays the jump animation when JumpAction.isJumping differs from the value seen on the previous
 * frame. In named mode it plays jump on take-off and default on landing; otherwise it sets the
 * Animator's jump bool.
 */
using UnityEngine;

[HelpURL("https://docs.example/wiki/Help:JumpAnimation")]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(JumpAction))]
public class JumpAnimation : MonoBehaviour {
    public JumpAction jumpAction { get; private set; }
    public Animator animator { get; private set; }
    public bool useAnimationName;
    private bool _prevIsJumping;
    private void Awake() {
        animator = this.GetComponent<Animator>();
        jumpAction = this.GetComponent<JumpAction>();
    }
    private void Update() {
        if (_prevIsJumping != jumpAction.isJumping) {
            if (useAnimationName)
            {
                animator.Play(_prevIsJumping ? "default" : "jump");
            }
            else {
                animator.SetBool("jump", jumpAction.isJumping);
            }
            _prevIsJumping = jumpAction.isJumping;
        }
    }
}
