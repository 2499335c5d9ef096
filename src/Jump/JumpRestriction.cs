/*
 * Decides whether a jump may start. Awake registers blocking checks for bound, attacking, dead,
 * knocked-back and sinking states, and Permit adds a latch on top of them.
 */
using UnityEngine;

[RequireComponent(typeof(JumpAction))]
public class JumpRestriction : RestrictionBase
{
    void Awake()
    {
        SetInhibitor<BindedAction>(obj => {
            return (obj as BindedAction).isBinded;
        });

        SetInhibitor<HammerAction>(obj => {
            return (obj as HammerAction).isAttacking;
        });

        SetInhibitor<DeadAction>(obj => {
            return (obj as DeadAction).isDied;
        });

        SetInhibitor<KnockBackAction>(obj => {
            return (obj as KnockBackAction).isKnockBack;
        });

        SetInhibitor<SinkAction>(obj => {
            return (obj as SinkAction).isSinking;
        });
    }

    public HammerAction hammerAction { get; private set; }

    public bool _restrict;
    public bool _called;

    /// <summary>
    /// The latch clears only after a frame in which Permit was not called, that is, once the caller
    /// stopped asking.
    /// </summary>
    void LateUpdate()
    {
        if (_restrict && !_called)
        {
            _restrict = false;
        }
        _called = false;
    }

    /// <summary>
    /// Once denied, every later call is denied while calls continue each frame. A jump held through
    /// an attack therefore does not fire the moment the attack ends; the button must be released
    /// first.
    /// </summary>
    public override bool Permit()
    {
        bool canMove = true;

        if (!base.Permit()) {
            canMove = false;
        }

        if (_restrict) {
            canMove = false;
        }

        if (!canMove) {
            _restrict = true;
        }

        _called = true;

        return canMove;
    }

    bool _CheckHammer()
    {
        if (hammerAction == null)
        {
            return true;
        }

        if (hammerAction.isAttacking)
        {
            return false;
        }

        return true;
    }
}
