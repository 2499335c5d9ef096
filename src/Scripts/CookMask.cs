/*
 * Melee enemy that loops over a weighted random pick from m_DataArray, running the chosen entry as
 * a move, a one-shot attack, a timed wait or a grab handed to EnemyBase.CommonHold. All state
 * changes go through _SetState, which stops every coroutine and disables every attack collider
 * before starting the next loop, so one action runs at a time. Animation events switch the playing
 * entry's attack collider and forward movement on and off.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class CookMask : EnemyBase
{
    /// <summary>
    /// Dead is final, since _SetState ignores requests once it is reached; EventMode and Dead start
    /// no coroutine, so the enemy stops acting.
    /// </summary>
    public enum State
    {
        Action,
        Dead,
        EventMode,
        PlayerDead,
    }

    public enum AttackType
    {
        Action,
        Move,
        Hold,  // ホールド攻撃
        Wait,
    }

    /// <summary>
    /// One selectable behaviour: m_Rate is its pick weight, m_AreaCol (when set) limits it to times
    /// that collider touches the player, m_Time is a seconds range for Move and Wait, and
    /// m_AnimName also identifies it to animation events.
    /// </summary>
    [System.Serializable]
    public class Data
    {
        public AttackType m_AttackType;
        public string m_AnimName;
        public float m_Rate;
        public bool m_TurnToPlayer;
        public Collider2D m_AreaCol;
        public Collider2D m_AttackCol;
        public Transform m_BindPlyPos;
        public float m_Speed;
        public Vector2 m_Time;
        public GachaGachaSystem.Data m_HoldData;
        public string m_StartHoldAnimName;
        public string m_LoopHoldAnimName;
        public Weapon m_HoldReleseWeapon;
        public string m_HoldRelaseAnimName;
        public string m_WaitAnimName;
    }

    State m_State;

    [Sirenix.OdinInspector.LabelText("汎用待機")]
    public string m_WaitAnimName;

    [Sirenix.OdinInspector.LabelText("待機時間")]
    [Sirenix.OdinInspector.MinMaxSlider(0f, 5f)]
    public Vector2 m_WaitTime;

    [Sirenix.OdinInspector.LabelText("移動時間")]
    [Sirenix.OdinInspector.MinMaxSlider(0f, 5f)]
    public Vector2 m_MoveTime;

    [Sirenix.OdinInspector.LabelText("移動スピード")]
    public float m_MoveSpeed;

    [Sirenix.OdinInspector.LabelText("二回攻撃の確率")]
    [Range(0f, 100f)]
    public float m_RateDouble;

    [Sirenix.OdinInspector.LabelText("攻撃後の絶対待機")]
    [Sirenix.OdinInspector.MinMaxSlider(0f, 5f)]
    public Vector2 m_EndAttackTime;

    [Sirenix.OdinInspector.LabelText("攻撃確率")]
    [Range(0f, 100f)]
    public float m_Rate;

    [Sirenix.OdinInspector.LabelText("イベントモード")]
    public bool m_EventMode;

    public Data[] m_DataArray;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Update()
    {
        base.Update();
        if (!this.IsSetupComplete)
        {
            return;
        }
    }

    /// <summary>
    /// The death subscription is made before the first state change, so a death reported later
    /// reaches _SetState.
    /// </summary>
    protected override void SetupAll()
    {
        this.m_DeadAction.isDiedUxProp
            .Where(isDead => isDead == true)
            .Subscribe(isDead =>
            {
                this._SetState(State.Dead);
            });

        this._ResetCollider();
        if (this.m_EventMode)
        {
            this._SetState(State.EventMode);
        }
        else
        {
            this._SetState(State.Action);
        }
    }

    public void SetEndEventMode()
    {
        this.m_EventMode = false;
        this._SetState(State.Action);
    }

    /// <summary>
    /// Stopping all coroutines also ends the caller when it is _AttackSelect re-entering Action to
    /// loop. If the player has died, any request, Dead included, becomes PlayerDead after the wait
    /// clip restarts.
    /// </summary>
    private void _SetState(State inState)
    {
        if (this.m_State == State.Dead)
        {
            return;
        }

        this.StopAllCoroutines();
        this._ResetCollider();

        if (this.m_PlayerDeadAction.isDied)
        {
            this.m_Animator.Play(this.m_WaitAnimName, 0, 0f);
            inState = State.PlayerDead;
        }

        switch (inState)
        {
            case State.Action:
                this.StartCoroutine(this._AttackSelect());
                break;
            case State.PlayerDead:
                this.StartCoroutine(this._PlayerDead());
                break;
        }
        // Stored last; in this class m_State is read only by the Dead guard above.
        this.m_State = inState;
    }

    private IEnumerator _PlayerDead()
    {
        yield return new WaitWhile(
            () => (this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        );

        // If this enemy's weapon killed the player it keeps its current clip; otherwise every Wait
        // entry's clip is played in turn, so the last such entry in the array is the one shown.
        if (this.m_PlayerDeadAction.killerWeapon.owner.gameObject == this.gameObject)
        {
            yield break;
        }

        for (var i = 0; i < this.m_DataArray.Length; i++)
        {
            if (this.m_DataArray[i].m_AttackType == AttackType.Wait)
            {
                this.m_Animator.Play(this.m_DataArray[i].m_AnimName);
            }
        }
    }

    /// <summary>
    /// Weighted pick over eligible entries. Example: eligible rates 30 and 70 give max 100;
    /// Random.value 0.4 makes rand 40, which fails 40 &lt;= 30, drops to 10 and selects the second
    /// entry.
    /// </summary>
    private IEnumerator _AttackSelect()
    {
        var max = 0f;
        for (int i = 0; i < this.m_DataArray.Length; i++)
        {
            var data = this.m_DataArray[i];
            if (data.m_AreaCol == null || (data.m_AreaCol != null && data.m_AreaCol.IsTouching(this.m_PlayerBody)))
            {
                max += data.m_Rate;
            }
        }
        var rand = max * Random.value;

        for (var i = 0; i < this.m_DataArray.Length; i++)
        {
            var data = this.m_DataArray[i];
            // Same eligibility test as the first loop; both run in the same frame, so they see the
            // same contacts.
            if (data.m_AreaCol == null || (data.m_AreaCol != null && data.m_AreaCol.IsTouching(this.m_PlayerBody)))
            {
                if (rand <= data.m_Rate)
                {
                    yield return this.StartCoroutine(this._AttackCommon(data));
                    break;
                }
                rand -= data.m_Rate;
            }
        }

        // With no eligible entry nothing runs; this frame's yield keeps the restart from recursing
        // immediately.
        yield return null;
        this._SetState(State.Action);
    }

    private IEnumerator _AttackCommon(Data data)
    {
        switch (data.m_AttackType)
        {
            case AttackType.Move:
                yield return this.StartCoroutine(this._Move(data));
                break;
            case AttackType.Action:
                yield return this.StartCoroutine(this._Action(data));
                break;
            case AttackType.Hold:
                yield return this.StartCoroutine(this._Hold(data));
                break;
            case AttackType.Wait:
                yield return this.StartCoroutine(this._Wait(data));
                break;
        }
    }

    private IEnumerator _Move(Data data)
    {
        this.m_Animator.Play(data.m_AnimName);
        if (data.m_TurnToPlayer)
        {
            this.m_DirectionHandler.TurnToTarget(this.m_PlayerBody.transform.position);
        }

        // Random.Range picks a move time between m_Time.x and m_Time.y; CommonMove ends early if
        // MoveUseDirection reports it cannot move.
        var moveTime = Random.Range(data.m_Time.x, data.m_Time.y);
        yield return this.StartCoroutine(this.CommonMove(moveTime, data.m_Speed));
    }

    /// <summary>
    /// Stands still and returns once the clip has played through; collider and movement changes
    /// come from the CookAttack_ animation events.
    /// </summary>
    private IEnumerator _Action(Data data)
    {
        this.m_Animator.Play(data.m_AnimName, 0, 0f);
        if (data.m_TurnToPlayer)
        {
            this.m_DirectionHandler.TurnToTarget(this.m_PlayerBody.transform.position);
        }

        this.m_MoveAction.MoveUseDirection(0f);

        // Play takes effect on the next update, so without this frame the check below would read
        // the previous state's progress.
        yield return null;
        yield return new WaitWhile(
            () => (this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        );
    }

    private IEnumerator _Wait(Data data)
    {
        this.m_Animator.Play(data.m_AnimName, 0, 0f);
        if (data.m_TurnToPlayer)
        {
            this.m_DirectionHandler.TurnToTarget(this.m_PlayerBody.transform.position);
        }

        this.m_MoveAction.MoveUseDirection(0f);

        yield return null;
        var waitTime = Random.Range(data.m_Time.x, data.m_Time.y);
        yield return new WaitForSeconds(waitTime);
    }

    /// <summary>
    /// Grab attempt: polls each frame until the clip passes its end or the entry's attack collider,
    /// which CookAttack_ON enables, touches the player.
    /// </summary>
    private IEnumerator _Hold(Data data)
    {
        this.m_Animator.Play(data.m_AnimName, 0, 0f);
        if (data.m_TurnToPlayer)
        {
            this.m_DirectionHandler.TurnToTarget(this.m_PlayerBody.transform.position);
        }

        this.m_MoveAction.MoveUseDirection(0f);
        yield return null;

        var holdOn = false;
        while (true)
        {
            if (this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
            {
                break;
            }
            if (data.m_AttackCol.IsTouching(this.m_PlayerBody))
            {
                holdOn = true;
                break;
            }

            yield return null;
        }
        // A miss just returns, and _AttackSelect picks again.
        if (holdOn)
        {
            // No target animator or first-hit weapon is set, so CommonHold plays on this enemy's
            // animator and deals no damage on grab.
            var holdData = new HoldData
            {
                m_WaitAnimName = data.m_WaitAnimName,
                m_StartHoldAnimName = data.m_StartHoldAnimName,
                m_LoopHoldAnimName = data.m_LoopHoldAnimName,
                m_BindPlyPos = data.m_BindPlyPos,
                m_HoldData = data.m_HoldData,
                m_HoldReleseWeapon = data.m_HoldReleseWeapon,
                m_HoldRelaseAnimName = data.m_HoldRelaseAnimName
            };
            yield return this.StartCoroutine(this.CommonHold(holdData));
            // Stopping all coroutines here also ends _AttackSelect, so no new action is chosen
            // after the player dies.
            if (this.m_PlayerDeadAction.isDied)
            {
                this.StopAllCoroutines();
                yield break;
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    private void _ResetCollider()
    {
        for (int i = 0; i < this.m_DataArray.Length; i++)
        {
            if (this.m_DataArray[i].m_AttackCol != null)
            {
                this.m_DataArray[i].m_AttackCol.enabled = false;
            }
        }
    }

    /// <summary>
    /// Animation event handlers look up the entry whose m_AnimName matches the state that fired the
    /// event and do nothing when none matches.
    /// </summary>
    public void CookAttack_ON(AnimationEvent animEvent)
    {
        var data = this.GetDataByAnimationName(animEvent);
        if (data != null)
        {
            data.m_AttackCol.enabled = true;
        }
    }
    public void CookAttack_OFF(AnimationEvent animEvent)
    {
        var data = this.GetDataByAnimationName(animEvent);
        if (data != null)
        {
            data.m_AttackCol.enabled = false;
        }
    }

    public void CookAttack_MoveStart(AnimationEvent animEvent)
    {
        var data = this.GetDataByAnimationName(animEvent);
        if (data != null)
        {
            this.m_MoveAction.MoveUseDirection(data.m_Speed);
        }
    }

    public void CookAttack_MoveEnd()
    {
        this.m_MoveAction.MoveUseDirection(0f);
    }

    /// <summary>
    /// Returns the first match, so entries sharing an animation name resolve to the earliest.
    /// </summary>
    private Data GetDataByAnimationName(AnimationEvent animEvent)
    {
        for (var i = 0; i < this.m_DataArray.Length; i++)
        {
            if (animEvent.animatorStateInfo.IsName(this.m_DataArray[i].m_AnimName))
            {
                return this.m_DataArray[i];
            }
        }
        return null;
    }
};
