/*
 * Stationary boss that stays invincible in EventWait until BattleStart, then alternates a random
 * wait with a hold attack that pulls the player along an animation curve. Each state runs in one
 * tracked coroutine that _SetState stops before starting the next, and every change first resets
 * the pull force, the player's InputDirection and the death area. Animation events enable the
 * death area collider during the attack.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class Ironmaiden : EnemyBase
{
    public enum State
    {
        EventWait,
        Wait,
        HoldAttack,
        Dead,
        Damage,
        PlayerDead
    }

    [Sirenix.OdinInspector.LabelText("攻撃間隔")]
    [Sirenix.OdinInspector.MinMaxSlider(0f, 5f)]
    public Vector2 m_Interval;
    [Sirenix.OdinInspector.LabelText("吸い寄せ最大速度")]
    public float m_MaxVacuumSpeed;
    [Sirenix.OdinInspector.LabelText("吸い寄せ速度変化")]
    public AnimationCurve m_VacuumAnimationCurve;
    [Sirenix.OdinInspector.LabelText("死亡判定")]
    public Collider2D m_DeadArea;

    private Coroutine m_CurrentCoroutine;
    private MoveAction m_PlayerMoveAction;

    /// <summary>
    /// When true, the wait loop repeats instead of attacking.
    /// </summary>
    public bool StopNewAction
    {
        get; set;
    }

    protected override void SetupAll()
    {
        base.SetupAll();
        this.m_PlayerMoveAction = this.m_PlayerControler.GetComponent<MoveAction>();

        this._ResetParameter();

        // Player death and own death each force a state change that interrupts any running attack.
        this.m_PlayerDeadAction.isDiedUxProp
            .Where(isDead => isDead == true)
            .Subscribe(_ =>
            {
                this._SetState(State.PlayerDead);
            });

        this.m_DeadAction.isDiedUxProp
            .Where(isDead => isDead == true)
            .Subscribe(_ =>
            {
                this._SetState(State.Dead);
            });

        this._SetState(State.EventWait);
    }

    /// <summary>
    /// Ignored before setup; lifts the invincibility set by EventWait.
    /// </summary>
    public void BattleStart()
    {
        if (!this.IsSetupComplete)
        {
            return;
        }
        this.m_DamagedAction.programableInvincibble = false;
        this._SetState(State.Wait);
    }

    /// <summary>
    /// The calling coroutine may be the one stopped here, so its call to _SetState is the last
    /// thing it does. An inactive object keeps the reset but starts nothing.
    /// </summary>
    private void _SetState(State inState)
    {
        if (this.m_CurrentCoroutine is not null)
        {
            this.StopCoroutine(this.m_CurrentCoroutine);
            this.m_CurrentCoroutine = null;
        }
        this._ResetParameter();

        if (!this.isActiveAndEnabled)
        {
            return;
        }

        switch (inState)
        {
            case State.EventWait:
                this.m_DamagedAction.programableInvincibble = true;
                break;
            case State.Wait:
                this.m_CurrentCoroutine = this.StartCoroutine(this._Wait());
                break;
            case State.HoldAttack:
                this.m_CurrentCoroutine = this.StartCoroutine(this._HoldAttack());
                break;
            case State.Damage:
                this.m_CurrentCoroutine = this.StartCoroutine(this._Damaged());
                break;
            case State.Dead:
                this.m_CurrentCoroutine = this.StartCoroutine(this._Dead());
                break;
            case State.PlayerDead:
                this.m_CurrentCoroutine = this.StartCoroutine(this._PlayerDead());
                break;
        }
    }

    private IEnumerator _Wait()
    {
        this.m_Animator.Play("wait");
        yield return new WaitForSeconds(Random.Range(this.m_Interval.x, this.m_Interval.y));
        if (this.StopNewAction)
        {
            this._SetState(State.Wait);
        }
        else
        {
            this._SetState(State.HoldAttack);
        }
    }

    private IEnumerator _HoldAttack()
    {
        this.m_Animator.Play("hold_attack");
        yield return null;

        this.m_PlayerControler.InputDirection = true;
        while (this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            // True when the player is to the right of the enemy, and then the speed is negated.
            // With the curve at 0.5 and m_MaxVacuumSpeed 10 the speed is 5, or -5 with the player
            // to the right.
            var isLeft = (this.m_PlayerControler.transform.position.x - this.transform.position.x) > 0;

            // Progress is capped at 1 so the curve is sampled within its first unit.
            var time = Mathf.Min(1f, this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            this.m_PlayerMoveAction.otherForceSpeed = this.m_VacuumAnimationCurve.Evaluate(time) * this.m_MaxVacuumSpeed;
            if (isLeft)
            {
                this.m_PlayerMoveAction.otherForceSpeed *= -1f;
            }

            yield return null;
        }
        yield return new WaitWhile(
            () => (this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        );
        // Clearing the force here ends the pull; _ResetParameter does the same when a state change
        // cuts the attack short.
        this.m_PlayerMoveAction.otherForceSpeed = 0f;
        this.m_PlayerControler.InputDirection = false;

        this._SetState(State.Wait);
    }

    private IEnumerator _Damaged()
    {
        this.m_Animator.Play("damage");
        yield break;
    }

    private IEnumerator _Dead()
    {
        this.m_Animator.Play("dead");
        yield break;
    }

    private IEnumerator _PlayerDead()
    {
        yield break;
    }

    /// <summary>
    /// Animation events bracketing the part of the attack clip during which the death area is
    /// active.
    /// </summary>
    public void IronmaidenWeapon_Start()
    {
        this.m_DeadArea.enabled = true;
    }

    public void IronmaidenWeapon_End()
    {
        this.m_DeadArea.enabled = false;
    }

    /// <summary>
    /// Uses the player's MoveAction, so it can only run after SetupAll has cached it.
    /// </summary>
    private void _ResetParameter()
    {
        this.m_PlayerMoveAction.otherForceSpeed = 0f;
        this.m_PlayerControler.InputDirection = false;
        this.m_DeadArea.enabled = false;
    }
};
