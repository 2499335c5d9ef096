/*
 * Mirrors BindedAction.isBinded into the Animator's bind parameter and writes it only when the two
 * differ. Updates stop once DeadAction reports death, leaving the parameter at its last value.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BindedAction))]
public class BindedAnimation : MonoBehaviour {
    public BindedAction bindedAction { get; private set; }
    public Animator animator { get; private set; }
    public bool bindedState { get; private set; }
    public DeadAction deadAction { get; private set; }

    private void Awake() {
        animator = GetComponent<Animator>();
        bindedAction = GetComponent<BindedAction>();
        deadAction = GetComponent<DeadAction>();
    }

    public void Update() {

        if(deadAction != null && deadAction.isDied) {
            return;
        }

        if (animator.GetBool("bind") != bindedAction.isBinded) {
            animator.SetBool("bind", bindedAction.isBinded);
        }
    }
}
