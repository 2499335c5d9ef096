/*
 * An enemy driven by four states: Idle, Powder, HoldAttack and Hold. Trigger events from the
 * animation area and per-frame contact checks in Update move it between these states. The player
 * is grabbed only if they touch the hold area during Powder while PlayerManager reports a bad
 * status. Every state change goes through _SetState, which stops the running coroutine and
 * switches off the attack, hold-area and hold-attack colliders before the new state's coroutine
 * turns back on only what it needs. StartAttack, EndAttack, StartHold and EndHold are public
 * switches for two of those colliders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class FakeFlower : EnemyBase
{
    [LabelText("アニメーションエリア")]
    public Collider2D m_AnimArea;
    [LabelText("放出アニメーション名")]
    public string m_AnimName;
    [LabelText("攻撃エリア")]
    public Collider2D m_AttackArea;
    [LabelText("拘束エリア")]
    public Collider2D m_HoldArea;
    [LabelText("拘束攻撃判定")]
    public Collider2D m_HoldAttack;

    [LabelText("拘束データ")]
    public HoldData m_HoldData;
    [LabelText("拘束攻撃アニメ名")]
    public string m_HoldAnimName;

    /// <summary>
    /// Shown in the inspector only; reads 0 while CommonGachaGachaSystem is null.
    /// </summary>
    [ShowInInspector]
    float _gachaCountThreshold
    {
        get
        {
            if (CommonGachaGachaSystem == null)
                return 0f;
            return CommonGachaGachaSystem._countThreshold;
        }
    }

    State m_State;

    public enum State
    {
        Idle,
        Powder,
        HoldAttack,
        Hold
    }

    PlayerManager m_PlayerManager;

    protected override void SetupAll()
    {
        base.SetupAll();

        // These filters test only m_State, not the entering collider's layer, so any trigger
        // contact on m_AnimArea counts.
        m_AnimArea.OnTriggerEnter2DAsObservable().Where(_ => m_State == State.Idle).Subscribe(_ => _SetState(State.Powder));
        m_AnimArea.OnTriggerExit2DAsObservable().Where(_ => m_State == State.Powder).Subscribe(_ => _SetState(State.Idle));

        // Cached for the bad-status check in Update.
        m_PlayerManager = Finder.GetManager<PlayerManager>();
    }



    /// <summary>
    /// StopAllCoroutines runs first so a coroutine from the previous state cannot call _SetState
    /// later. m_State is written only after the new coroutine has started and run up to its first
    /// yield.
    /// </summary>
    void _SetState(State inState)
    {
        StopAllCoroutines();
        m_AttackArea.enabled = false;
        m_HoldArea.enabled = false;
        m_HoldAttack.enabled = false;
        switch (inState)
        {
            case State.Idle:
                StartCoroutine(_Idle());
                break;
            case State.Powder:
                StartCoroutine(_Powder());
                break;
            case State.HoldAttack:
                StartCoroutine(_HoldAttack());
                break;
            case State.Hold:
                StartCoroutine(_Hold());
                break;
        }
        m_State = inState;
    }

    IEnumerator _Idle()
    {
        m_Animator.Play("wait", 0, 0f);
        yield break;
    }

    IEnumerator _Powder()
    {
        m_Animator.Play(m_AnimName, 0, 0f);
        // This is the only place that enables the hold area, so a grab can start only from Powder.
        m_HoldArea.enabled = true;
        yield break;
    }

    IEnumerator _HoldAttack()
    {
        m_Animator.Play(m_HoldAnimName, 0, 0f);
        // Waits one frame so the animator reports the newly played state before normalizedTime is
        // read; a value of 1 means one full play of the clip.
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        _SetState(State.Powder);
    }

    IEnumerator _Hold()
    {
        // If the player died during the hold, the enemy stays in Hold; otherwise it returns to
        // Idle.
        yield return StartCoroutine(CommonHold(m_HoldData));
        if (m_PlayerDeadAction.isDied)
            yield break;
        _SetState(State.Idle);
    }

    public override void Update()
    {
        base.Update();
        if (IsSetupComplete == false)
            return;

        // Polling catches a player who is already inside the area when the state returns to Idle,
        // because the trigger-enter event does not fire again in that case.
        if (m_State == State.Idle && m_AnimArea.IsTouching(m_PlayerBody))
        {
            _SetState(State.Powder);
        }

        // These checks are not chained with else, so a state set by one check is seen by the next
        // check in the same frame.
        if (m_State == State.Powder && m_PlayerManager.HasBadStatus() && m_HoldArea.IsTouching(m_PlayerBody))
        {
            _SetState(State.HoldAttack);
        }

        // m_HoldAttack is only enabled through StartHold, so this switch to Hold cannot happen
        // until StartHold has been called during the hold-attack animation.
        if (m_State == State.HoldAttack && m_HoldAttack.IsTouching(m_PlayerBody))
        {
            _SetState(State.Hold);
        }
    }


    /// <summary>
    /// Each _SetState call switches this collider off again.
    /// </summary>
    public void StartAttack()
    {
        m_AttackArea.enabled = true;
    }

    public void EndAttack()
    {
        m_AttackArea.enabled = false;
    }

    public void StartHold()
    {
        m_HoldAttack.enabled = true;
    }

    public void EndHold()
    {
        m_HoldAttack.enabled = false;
    }

}
