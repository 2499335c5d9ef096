/*
 * Copies MoveAction.isMoving into the Animator's move bool every frame, while the other animation
 * components here write only on change.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(MoveAction))]
public class MoveAnimation : MonoBehaviour {
    public MoveAction moveAction { get; private set; }
    public Animator animator { get; private set; }

    private void Awake() {
        animator = GetComponent<Animator>();
        moveAction = GetComponent<MoveAction>();
    }

    private void Update() {
        animator.SetBool("move", moveAction.isMoving);
    }
}
