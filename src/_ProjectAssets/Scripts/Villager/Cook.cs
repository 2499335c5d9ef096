//=================================================================
//
//          Cook
//
//          ・コックの処理
//
//=================================================================

using System;
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;


/// <summary>
/// Enemy that cycles Wait → Move → Wait and switches to Attack when its attack area touches the
/// player body. Each state runs as one coroutine, started by prc_SetState.
/// </summary>
public class Cook : EnemyBase
{
    public override void Awake()
    {
        base.Awake();
    }

    public override void Update()
    {
        base.Update();
        // Returns until the base class reports setup as complete, so the attack check never runs
        // before SetupAll has put the enemy into its first state.
        if (!IsSetupComplete) return;
        prc_CheckAttack();
    }

    void prc_CheckAttack()
    {
        // Only Wait and Move can be interrupted by an attack. This also keeps a running Attack
        // from being restarted every frame while the area keeps touching the player.
        if (m_State != State.Move && m_State != State.Wait) return;
        if (m_PlayerDeadAction.isDied) return;
        if (m_AttackArea.IsTouching(m_PlayerBody)) prc_SetState(State.Attack);
    }

    protected override void SetupAll()
    {
        // Death is handled as a state change. prc_SetState stops the running state coroutine,
        // starts nothing for Dead, and then refuses every later change.
        m_DeadAction.isDiedUxProp
            .Where(isDead => isDead)
            .Subscribe(isDead => prc_SetState(State.Dead));
        prc_ResetCollider();
        prc_SetState(State.Wait);
    }

    public enum State
    {
        Wait,
        Move,
        Attack,
        Dead
    }

    /// <summary>
    /// In each MinMaxSlider vector, x is the minimum and y the maximum in seconds. Random.Range
    /// picks a value between them each time the state starts.
    /// </summary>
    [LabelText("待機時間")]
    [MinMaxSlider(0,5)]
    public Vector2 m_WaitTime;
    [LabelText("移動時間")]
    [MinMaxSlider(0,5)]
    public Vector2 m_MoveTime;
    [LabelText("移動スピード")]
    public float m_MoveSpeed;
    [LabelText("攻撃エリア")]
    public Collider2D m_AttackArea;
    /// <summary>
    /// Percentage in the range 0–100. For example, 30 gives a second attack when Random.value * 100
    /// ≤ 30.
    /// </summary>
    [LabelText("二回攻撃の確率")]
    [Range(0,100)]
    public float m_RateDouble;
    [LabelText("攻撃後の絶対待機")]
    [MinMaxSlider(0,5)]
    public Vector2 m_EndAttackTime;
    State m_State = State.Wait;
    /// <summary>
    /// Each entry pairs an animator state name with a selection weight and the hitbox that its
    /// animation events switch on and off.
    /// </summary>
    public Data[] m_DataArray;
    void prc_SetState(State inState)
    {
        // Dead is terminal: once it is reached, no further state change or coroutine starts.
        if (m_State == State.Dead) return;
        // Stops the previous state coroutine and any nested ones, so only the new state drives the
        // enemy.
        StopAllCoroutines();
        // Disables every hitbox on each state change, so a hitbox that an animation event enabled
        // does not stay active when its attack is interrupted.
        prc_ResetCollider();
        switch (inState)
        {
            case State.Wait:
                StartCoroutine(prc_Wait());
                break;
            case State.Move:
                StartCoroutine(prc_Move());
                break;
            case State.Attack:
                StartCoroutine(prc_Attack());
                break;
            case State.Dead:
                break;
        }
        m_State = inState;
    }

    IEnumerator prc_Move()
    {
        m_Animator.Play("walk");
        m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
        float time = UnityEngine.Random.Range(m_MoveTime.x, m_MoveTime.y);
        yield return StartCoroutine(CommonMove(time, m_MoveSpeed));
        prc_SetState(State.Wait);
    }

    IEnumerator prc_Wait()
    {
        m_Animator.Play("wait");
        m_MoveAction.Move(0);
        yield return new WaitForSeconds(UnityEngine.Random.Range(m_WaitTime.x, m_WaitTime.y));
        // If the player died during the wait, the enemy stays in Wait with no coroutine running,
        // so it stays still.
        if (m_PlayerDeadAction.isDied) yield break;
        prc_SetState(State.Move);
    }

    IEnumerator prc_Attack()
    {
        m_MoveAction.Move(0);
        yield return StartCoroutine(prc_AttackSelect());
        // A second, independent weighted pick follows when the percentage roll succeeds.
        if(UnityEngine.Random.value * 100 <= m_RateDouble) yield return StartCoroutine(prc_AttackSelect());
        // Restarts "wait" from time 0 for the fixed cool-down after attacking.
        m_Animator.Play("wait", 0, 0);
        yield return new WaitForSeconds(UnityEngine.Random.Range(m_EndAttackTime.x, m_EndAttackTime.y));
        prc_SetState(State.Wait);
    }

    IEnumerator prc_AttackSelect()
    {
        // Weighted pick. With rates 60 and 40 and a rand of 75: 75 > 60, so rand becomes 15, which
        // is ≤ 40, and the second entry plays. If rand exceeds the sum of all rates, no attack
        // plays and the coroutine ends at once.
        float rand = UnityEngine.Random.value * 100;
        foreach (var data in m_DataArray)
        {
            if (rand <= data.m_Rate)
            {
                yield return StartCoroutine(prc_AttackCommon(data.m_Name));
                yield break;
            }
            rand -= data.m_Rate;
        }
    }

    IEnumerator prc_AttackCommon(string animName)
    {
        m_Animator.Play(animName, 0, 0);
        // Waits one frame so the Animator reports the newly played state before normalizedTime is
        // read.
        yield return null;
        // A normalizedTime of 1 means the clip has played through once.
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
    }

    void prc_ResetCollider()
    {
        for (int i = 0; i < m_DataArray.Length; i++)
            m_DataArray[i].m_Collider.enabled = false;
    }

    [System.Serializable]
    public class Data
    {
        public string m_Name;
        public float m_Rate;
        public Collider2D m_Collider;
    }

    /// <summary>
    /// Animation event handlers. They toggle the hitbox of each entry whose name matches the
    /// animator state that fired the event.
    /// </summary>
    public void CookAttack_ON(AnimationEvent animEvent)
    {
        for (int i = 0; i < m_DataArray.Length; i++)
            if(animEvent.animatorStateInfo.IsName(m_DataArray[i].m_Name))
                m_DataArray[i].m_Collider.enabled = true;
    }
    public void CookAttack_OFF(AnimationEvent animEvent)
    {
        for (int i = 0; i < m_DataArray.Length; i++)
            if(animEvent.animatorStateInfo.IsName(m_DataArray[i].m_Name))
                m_DataArray[i].m_Collider.enabled = false;
    }
}
