/*
 * Drives an enemy through wait, move, attack and dead states, each run as one coroutine that hands
 * over to the next through _SetState. SetupAll subscribes to the enemy's death, disables every
 * attack collider and enters Wait. Wait and Move then alternate, while Update polls for the player
 * inside the attack area and switches to Attack from either state. Attacks are picked by
 * percentage weights in m_DataArray. Animation events on those clips toggle the matching entry's
 * collider, which _SetState also clears on every transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;

/// <summary>
/// アニメーションをベースに移動するクック
/// </summary>
public class RootMotionCook : EnemyBase
{
    /// <summary>
    /// 状態の名前
    /// </summary>
    public enum State
    {
        Wait,
        Move,
        Attack,
        /// <summary>
        /// Terminal state: once m_State is Dead, _SetState ignores every later request.
        /// </summary>
        Dead,
    }
    /// <summary>
    /// 状態の名前と遷移割合を管理するクラス
    /// </summary>
    [System.Serializable]
    public class Data
    {
        /// <summary>
        /// Animator state name that _AttackCommon plays and that CookAttack_ON and CookAttack_OFF
        /// match against the state raising the event.
        /// </summary>
        public string m_Name;
        /// <summary>
        /// Selection weight in percent points; _AttackSelect subtracts each weight from a 0 to 100
        /// roll, so if the weights sum below 100, rolls above the sum play no attack.
        /// </summary>
        public float m_Rate;

        /// <summary>
        /// Hitbox that is on only between this clip's ON and OFF events; _ResetCollider touches
        /// every entry, so each entry needs one assigned.
        /// </summary>
        public Collider2D m_Collider;
    }

    //--- メンバ変数の宣言 ---
    /// <summary>
    /// 現在の状態の名前
    /// </summary>
    private State m_State = State.Wait;

    /// <summary>
    /// 待機状態の待機時間
    /// </summary>
    [LabelText("待機時間"), MinMaxSlider(0.0f, 5.0f)]
    public Vector2 m_WaitTime;
    /// <summary>
    /// 移動状態の移動時間
    /// </summary>
    [LabelText("移動時間"), MinMaxSlider(0.0f, 5.0f)] 
    public Vector2 m_MoveTime;
    /// <summary>
    /// 歩くスピード
    /// </summary>
    [LabelText("移動スピード")] 
    public float m_MoveSpeed;

    /// <summary>
    /// 攻撃エリア
    /// </summary>
    [LabelText("攻撃エリア")]
    public Collider2D m_AttackArea;

    /// <summary>
    /// 攻撃を二回行う割合
    /// </summary>
    [Range(0.0f, 100.0f), LabelText("二回攻撃の確率")]
    public float m_RateDouble;
    /// <summary>
    /// 攻撃を二回使用後の待機時間
    /// </summary>
    [LabelText("攻撃後の絶対待機"), MinMaxSlider(0.0f, 5.0f)]
    public Vector2 m_EndAttackTime;
    
    /// <summary>
    /// 攻撃モーションを管理する配列
    /// </summary>
    public Data[] m_DataArray;

    //--- 関数の定義 ---
    /// <summary>
    /// 更新処理
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (IsSetupComplete == false)
        {
            return;
        }

        CheckAttack();
    }

    /// <summary>
    /// 攻撃判定を走査する
    /// </summary>
    private void CheckAttack()
    {
        // Attacks only interrupt Wait or Move, so an attack already running is never restarted and
        // a dead enemy never attacks.
        if (m_State != State.Move && m_State != State.Wait)
        {
            return;
        }

        if (m_PlayerDeadAction.isDied == true)
        {
            return;
        }

        // Checked every frame, so the player entering the attack area during a wait or a walk cuts
        // that state short.
        if (m_AttackArea.IsTouching(m_PlayerBody) == false)
        {
            return;
        }

        _SetState(State.Attack);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void SetupAll()
    {
        // Only changes to true pass the filter, moving the enemy to Dead, which stops its
        // coroutines and disables all attack colliders.
        m_DeadAction.isDiedUxProp.Where((isDead) =>
        {
            return isDead;
        })
        .Subscribe((isDead) =>
        {
            _SetState(State.Dead);
        });

        _ResetCollider();
        _SetState(State.Wait);
    }

    /// <summary>
    /// 状態の変更
    /// </summary>
    /// <param name="inState">状態</param>
    private void _SetState(State inState)
    {
        if (m_State == State.Dead)
        {
            return;
        }

        // Stopping every coroutine first, including nested _AttackSelect and _AttackCommon runs,
        // leaves at most one state coroutine alive. Clearing colliders keeps a hitbox from staying
        // on when an attack is cut off before its OFF event.
        StopAllCoroutines();
        _ResetCollider();

        switch (inState)
        {
            case State.Wait:
                StartCoroutine(_Wait());
                break;
            case State.Move:
                StartCoroutine(_Move());
                break;
            case State.Attack:
                StartCoroutine(_Attack());
                break;
            case State.Dead:
                break;
        }

        // m_State is set after StartCoroutine, so the new coroutine's code up to its first yield
        // runs while m_State still holds the previous state.
        m_State = inState;
    }

    /// <summary>
    /// 移動状態
    /// </summary>
    private IEnumerator _Move()
    {
        m_Animator.Play("walk");
        // One frame lets Play take effect before the turn and before the state info below is
        // polled.
        yield return null;
        m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);

        // Ends when the walk clip reaches normalizedTime 1, so the length of a move comes from the
        // clip rather than from a timer.
        yield return new WaitWhile(()=> { return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });
        _SetState(State.Wait);
    }

    /// <summary>
    /// 待機状態
    /// </summary>
    private IEnumerator _Wait()
    {
        m_Animator.Play("wait");
        m_MoveAction.Move(0);

        // Example: m_WaitTime (0.5, 2.0) gives a random wait between 0.5 and 2 seconds.
        float time = Random.Range(m_WaitTime.x, m_WaitTime.y);

        yield return new WaitForSeconds(time);
        // If the player has died, no transition is made and the enemy stays in Wait.
        if (m_PlayerDeadAction.isDied == false)
        {
            _SetState(State.Move);
        }
    }

    /// <summary>
    /// 攻撃状態
    /// </summary>
    private IEnumerator _Attack()
    {
        m_MoveAction.Move(0);
        yield return StartCoroutine(_AttackSelect());
        
        // Example: m_RateDouble 30 adds a second, independently weighted attack on roughly 30% of
        // attacks.
        if (Random.value * 100.0f <= m_RateDouble)
        {
            yield return StartCoroutine(_AttackSelect());
        }

        //アニメーションを待機状態にすることで、次のアニメーションの時間を計る篩となる
        m_Animator.Play("wait", 0, 0.0f);

        // During this pause m_State is still Attack, so CheckAttack cannot start a new attack even
        // if the player stays in range.
        float endTime = Random.Range(m_EndAttackTime.x, m_EndAttackTime.y);
        yield return new WaitForSeconds(endTime);

        _SetState(State.Wait);
    }

    /// <summary>
    /// 割合に応じて攻撃を選び実行する
    /// </summary>
    private IEnumerator _AttackSelect()
    {
        // Weighted pick: with weights 30, 50 and 20, a roll of 65 fails the first (65 > 30,
        // leaving 35) and selects the second (35 <= 50). A roll above the sum of all weights plays
        // nothing and finishes at once.
        float rate = Random.value * 100.0f;
        for (int i = 0; i < m_DataArray.Length; i++)
        {
            if (rate <= m_DataArray[i].m_Rate)
            {
                yield return StartCoroutine(_AttackCommon(m_DataArray[i].m_Name));
                break;
            }
            else
            {
                rate -= m_DataArray[i].m_Rate;
            }
        }
    }
    
    /// <summary>
    /// 共通の攻撃処理
    /// </summary>
    /// <param name="animName">アニメーション名</param>
    private IEnumerator _AttackCommon(string animName)
    {
        m_Animator.Play(animName, 0, 0.0f);
        // One frame lets Play take effect, so the wait below measures this clip and not the one it
        // replaced.
        yield return null;

        yield return new WaitWhile(() => { return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });
    }

    /// <summary>
    /// コライダーを全てOffにする
    /// </summary>
    private void _ResetCollider()
    {
        for (int i = 0; i < m_DataArray.Length; i++)
        {
            // Runs at setup and on each state change.
            m_DataArray[i].m_Collider.enabled = false;
        }
    }

    /// <summary>
    /// アニメーションイベントにてコライダーをOnにする
    /// </summary>
    /// <param name="animEvent">アニメーションイベント</param>
    public void CookAttack_ON(AnimationEvent animEvent)
    {
        for (int i = 0; i < m_DataArray.Length; i++)
        {
            // Matches the animator state that raised the event against each entry name, so one
            // handler serves every attack clip; entries that share a name are all enabled.
            if (animEvent.animatorStateInfo.IsName(m_DataArray[i].m_Name) == true)
            {
                m_DataArray[i].m_Collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// アニメーションイベントにてコライダーをOffにする
    /// </summary>
    /// <param name="animEvent">アニメーションイベント</param>
    public void CookAttack_OFF(AnimationEvent animEvent)
    {
        for (int i = 0; i < m_DataArray.Length; i++)
        {
            // Same matching as CookAttack_ON; attacks cut off before this event are still cleared
            // by _ResetCollider.
            if (animEvent.animatorStateInfo.IsName(m_DataArray[i].m_Name) == true)
            {
                m_DataArray[i].m_Collider.enabled = false;
            }
        }
    }
}
