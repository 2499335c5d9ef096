/*
 * Drives the hurt animation from status. Update combines damage, knock-back, binding and death
 * into one flag and acts only when that flag changes. PlayAnim then either plays named damage and
 * resume states or sets the Animator's damaged bool. Setting IsDisableDamageFromStatus makes
 * Update do nothing, while PlayAnim can still be called directly.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(DamagedAction))]
public class DamagedAnimation : MonoBehaviour
{

    public DamagedAction damagedAction { get; private set; }
    public KnockBackAction knockBackAction { get; private set; }
    public Animator animator { get; private set; }
    public bool damagedState { get; private set; }
    public bool useDefaultOnly;
    public bool IsDisableDamageFromStatus { get; set; }

    public BindedAction bindedAction { get; private set; }
    public DeadAction deadAction { get; private set; }

    public bool useAnimationName;
    public string damageAnimationName;
    public string resumeAnimationName;

    private void Awake() {
        animator = GetComponent<Animator>();
        damagedAction = GetComponent<DamagedAction>();
        knockBackAction = GetComponent<KnockBackAction>();
        bindedAction = GetComponent<BindedAction>();
        deadAction = GetComponent<DeadAction>();
    }
    public void Update()
    {
        if (IsDisableDamageFromStatus) {
            return;
        }

        bool state = damagedAction.isDamaged;
        if ( knockBackAction != null && knockBackAction.isKnockBack ) {
            state = true;
        }
        // Binding and death override damage and knock-back, so a bound or dead character gets no
        // hurt pose from this component.
        if(bindedAction != null && bindedAction.isBinded) {
            state = false;
        }
        if(deadAction != null && deadAction.isDied) {
            state = false;
        }

        if (damagedState == state) {
            return;
        }
        damagedState = state;

        // With useDefaultOnly, a hurt animation starts only from the default state. Otherwise
        // damagedState is already recorded as true, so the animation is skipped until the flag
        // falls and rises again; the resume side still plays.
        if(damagedState && useDefaultOnly) {
            if(!animator.GetCurrentAnimatorStateInfo(0).IsName("default")) {
                return;
            }
        }

        PlayAnim(damagedState);
    }

    public void PlayAnim(bool state)
    {
        if (useAnimationName)
        {
            animator.Play(state ? damageAnimationName : resumeAnimationName);
        }
        else
        {
            animator.SetBool("damaged", state);
        }
    }
}
