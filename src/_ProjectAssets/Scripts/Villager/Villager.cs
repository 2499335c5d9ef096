//================================================================//
//  村人処理
//================================================================//

using System.Collections;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// Enemy that stays Idle until the player enters m_AwakeArea, then loops between Wait and Move.
/// From its trigger areas it charges (HoldAttack), which can grab the player into Hold, or uses a
/// tongue attack. Each state is one coroutine, started by _SetState.
/// </summary>
public class Villager : EnemyBase
{
    public override void Awake()
    {
        base.Awake();
        m_Animator.Play("wait");
    }

    public override void Update()
    {
        base.Update();
        if (!IsSetupComplete) return;
    }

    #region セットアップ関系
    /// <summary>
    /// セットアップ
    /// </summary>
    protected override void SetupAll()
    {
        // Creates a system up front so the inspector readout has a value before the first grab.
        // _Hold replaces it with a fresh one for each grab.
        m_GachaGachaSystem = new GachaGachaSystem(m_GachaGachaData);
        // Layer index used to accept only trigger entries from the player's body collider.
        var playerLayer = LayerMask.NameToLayer("PlayerBody");

        //被ダメージ
        m_DamagedAction.isDamagedUxProp
            .Where(_ => m_State == State.Idle)
            .Subscribe(isDamaged =>
            {
                if (isDamaged) _SetState(State.Awake);
            });

        m_DamagedAction.isDamagedUxProp
            .Where(_ =>m_State != State.Idle)
            .Where(_ =>m_State != State.Awake)
            .Subscribe(isDamaged =>
            {
                if (isDamaged) _SetState(State.Damage);
            });
        
        //死亡
        m_DeadAction.isDiedUxProp
            .Where(isDead => isDead)
            .Subscribe(isDead => _SetState(State.Died));


        //攻撃範囲(汎用)
        m_AttackArea
            .OnTriggerEnter2DAsObservable()
            .Where(collider => collider.gameObject.layer == playerLayer)
            .Where(_ => {
                return (m_State == State.Move || m_State == State.Wait);
            })
            .Where(_ => !m_PlayerBindedAction.isBinded)
            .Where(_ => !m_PlayerDeadAction.isDied)
            .Subscribe(collider => ChangeAttackState());

        //舌攻撃範囲
        m_AttackTongueArea
            .OnTriggerEnter2DAsObservable()
            .Where(collider => collider.gameObject.layer == playerLayer)
            .Where(_ => {
                return (m_State == State.Move || m_State == State.Wait);
            })
            .Where(_ => !m_PlayerBindedAction.isBinded)
            .Where(_ => !m_PlayerDeadAction.isDied)
            .Where(_=> Random.value < m_TongueAreaTongueRate * 0.01f)
            .Subscribe(
                collider =>
                {
                    _SetState(State.Tongue);
                });

        //拘束攻撃範囲
        m_HoldArea
            .OnTriggerEnter2DAsObservable()
            .Where(collider => collider.gameObject.layer == playerLayer)
            .Where(_ => {
                return (m_State == State.HoldAttack);
            })
            .Where(_ => !m_PlayerBindedAction.isBinded)
            .Subscribe(
                collider =>
                {
                    _SetState(State.Hold);
                });

        _SetState(State.Idle);
    }
    #endregion


    #region 状態管理
    [ShowInInspector]
    private float _gachaCountThreshold => m_GachaGachaSystem == null ? 0 : m_GachaGachaSystem._countThreshold;
    [LabelText("移動前の振り返りOFF")] public bool m_IgnoreMoveTurn;
    [LabelText("待機時のアニメーション名")] public string m_IdleName;
    [LabelText("動き出すエリア")] public Collider2D m_AwakeArea;
    [LabelText("動き出しアニメーション名")] public string m_AwakeName;
    [LabelText("定期的な待機時間"), MinMaxSlider(0, 5)] public Vector2 m_WaitTime;
    [LabelText("移動時間"), MinMaxSlider(0, 5)] public Vector2 m_MoveTime;
    [LabelText("物理エリア")] public Collider2D m_AttackTongueArea;
    [LabelText("ホールドエリア")] public Collider2D m_HoldArea;
    [LabelText("物理エリア攻撃確率"), Range(0, 100)] public float m_TongueAreaTongueRate;
    [LabelText("ホールドエリア物理確率"), Range(0, 100)] public float m_HoldAreaTongueRate;
    [LabelText("ダメージ後攻撃確率"), Range(0, 100)] public float m_DamageEndAttackRate;
    [LabelText("移動スピード")] public float m_MoveSpeed;
    [LabelText("突進スピード")] public float m_AttackMoveSpeed;
    [LabelText("突進エリア")] public Collider2D m_AttackArea;
    [LabelText("拘束時のデータ")] public GachaGachaSystem.Data m_GachaGachaData;
    [LabelText("解放ダメージ(Player)")] public Weapon m_PlayerReceiveAttackWhenReleased;
    /// <summary>
    /// Percentage chance that death plays "dead_out" instead of "dead". For example, 25 gives
    /// roughly one in four deaths.
    /// </summary>
    [LabelText("特殊死亡率"), Range(0, 100)] public float m_SpDeadRate = 0;
    [LabelText("寄生体")] public VillagerParasite m_VillagerParasite;
    [LabelText("射出口")] public Transform m_OutPosition;
    [LabelText("着弾時間")] public float m_ParasiteTime;
    [LabelText("攻撃判定")] public Collider2D m_PysAttack;
    [LabelText("ホールド開始アニメーション名")] public string m_HoldStartAnimName;
    /// <summary>
    /// Struggle counter for the current grab. It is set to null after a successful release.
    /// </summary>
    public GachaGachaSystem m_GachaGachaSystem = null;
    State m_State = State.Idle;
    public enum State
    {
        Idle, //動かない
        Awake, //起動
        Wait, //待機
        Move, //移動
        HoldAttack, //突進攻撃
        Hold, //拘束
        Damage, //被ダメージ
        Tongue, //舌攻撃
        Died, //死亡

    };

    /// <summary>
    /// 状態受け渡し
    /// </summary>
    /// <param name="inState">状態示す</param>
    void _SetState(State inState)
    {
        // Died is terminal: later calls do nothing.
        if (m_State == State.Died) return;
        ResetCollider();
        StopAllCoroutines();
        // m_State is assigned before the coroutine starts. A coroutine that calls _SetState before
        // its first yield (as _HoldAttack and _Hold can) therefore leaves its own later state in
        // place and does not have it overwritten here.
        m_State = inState;
        switch (inState)
        {
            case State.Idle:
                StartCoroutine(_Idle());
                break;
            case State.Awake:
                StartCoroutine(_Awake());
                break;
            case State.Wait:
                StartCoroutine(_Wait());
                break;
            case State.Move:
                StartCoroutine(_Walk());
                break;
            case State.HoldAttack:
                StartCoroutine(_HoldAttack());
                break;
            case State.Hold:
                StartCoroutine(_Hold());
                break;
            case State.Damage:
                StartCoroutine(_Damaged());
                break;
            case State.Tongue:
                StartCoroutine(_ToungueAttack());
                break;
            case State.Died:
                if(Random.value <= m_SpDeadRate*0.01f) StartCoroutine(_DiedSp());
                else StartCoroutine(_Died());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 動かない
    /// </summary>
    /// <returns></returns>
    IEnumerator _Idle()
    {
        m_Animator.Play(m_IdleName);
        // Waits one frame so the Animator switches to the played state before the polling begins.
        yield return null;
        // Checked every frame until the player body touches the wake-up area.
        yield return new WaitUntil(() => m_AwakeArea.IsTouching(m_PlayerBody));
        _SetState(State.Awake);
    }

    /// <summary>
    /// 起動演出
    /// </summary>
    /// <returns></returns>
    IEnumerator _Awake()
    {
        m_Animator.Play(m_AwakeName);
        yield return null;
        // Waits until the wake-up clip has played through once, then starts walking.
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
        _SetState(State.Move);
    }

    /// <summary>
    /// 待機状態
    /// </summary>
    /// <returns></returns>
    IEnumerator _Wait()
    {
        m_Animator.Play("wait");
        m_MoveAction.Move(0);
        yield return new WaitForSeconds(Random.Range(m_WaitTime.x, m_WaitTime.y));
        // Faces the player before deciding, so a following attack or walk heads toward them.
        m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
        // If the player is still within tongue range after the wait, an attack is chosen;
        // otherwise the villager walks again.
        if (m_AttackTongueArea.IsTouching(m_PlayerBody))
        {
            ChangeAttackState();
        }
        else
        {
            _SetState(State.Move);
        }
    }

    /// <summary>
    /// 移動
    /// </summary>
    /// <returns></returns>
    IEnumerator _Walk()
    {
        float time = Random.Range(m_MoveTime.x, m_MoveTime.y);
        // When m_IgnoreMoveTurn is set, the walk keeps the current facing.
        if(!m_IgnoreMoveTurn) m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
        m_Animator.Play("walk", 0, 0);
        while (time > 0)
        {
            // When MoveUseDirection returns false, the walk ends early and goes to Wait.
            if (!m_MoveAction.MoveUseDirection(m_MoveSpeed))
            {
                break;
            }

            yield return null;
            // Counts down by frame time. For example, 1.5 s lasts about 90 frames at 60 fps.
            time -= Time.deltaTime;
        }
        _SetState(State.Wait);
    }

    IEnumerator _HoldAttack()
    {
        #region HoldAreaの補正
        // If the player is already inside the hold area, the grab starts at once and the charge
        // animation is skipped.
        if (m_HoldArea.IsTouching(m_PlayerBody))
        {
            _SetState(State.Hold);
            yield break;
        }
        #endregion
        m_Animator.Play("hold_attack", 0, 0);
        // Stops movement. The lunge itself is driven by the AttackMoveStart and AttackMoveStop
        // animation events.
        m_MoveAction.MoveUseDirection(0);
        yield return null;
        // If the hold trigger never fires during the clip, the villager returns to Wait. A hit
        // switches to Hold, which stops this coroutine.
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
        _SetState(State.Wait);
    }

    IEnumerator _Damaged()
    {
        m_MoveAction.Move(0);
        m_Animator.Play("damage");
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
        // After the clip ends, waits until the damaged flag clears before choosing what to do
        // next.
        yield return new WaitWhile(() => m_DamagedAction.isDamaged);
        // Percentage roll for a counter-attack after taking damage; otherwise the villager returns
        // to Wait.
        if(Random.value <= m_DamageEndAttackRate * 0.01f)
        {
            ChangeAttackState();
        }
        else
        {
            _SetState(State.Wait);
        }
    }

    IEnumerator _ToungueAttack()
    {
        m_MoveAction.Move(0);
        m_Animator.Play("attack");
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
        _SetState(State.Wait);
    }

    IEnumerator _Died()
    {
        m_MoveAction.Move(0);
        m_Animator.Play("dead");
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
        // The object is destroyed once the death clip finishes. The special death below works the
        // same way with "dead_out".
        Destroy(this.gameObject);
    }

    IEnumerator _DiedSp()
    {
        m_MoveAction.Move(0);
        m_Animator.Play("dead_out");
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
        Destroy(this.gameObject);
    }

    public void ResetCollider()
    {
        m_HoldArea.enabled = false;
        m_PysAttack.enabled = false;
    }

    IEnumerator _Hold()
    {
        //拘束できなかったら戻る
        if (!m_PlayerControler.Bind(this.gameObject, true))
        {
            _SetState(State.Wait);
            yield break;
        }

        //無敵状態に移行
        m_DamagedAction.programableInvincibble = true;
        // Moves the player to the villager's position while held.
        m_PlayerControler.SetPosition(this.transform.position);
        m_MoveAction.MoveUseDirection(0);

        // Plays the optional start clip only when a name is set.
        if (!string.IsNullOrWhiteSpace(m_HoldStartAnimName))
        {
            m_Animator.Play(m_HoldStartAnimName);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
        }

        //拘束処理
        m_Animator.Play("hold_loop");
        // A fresh counter for each grab. It is polled every frame until it reports Success.
        m_GachaGachaSystem = new GachaGachaSystem(m_GachaGachaData);
        while (m_GachaGachaSystem.Update() != GachaGachaSystem.TypeStatus.Success) yield return null;
        // If the player died while held, the coroutine ends and the villager stays in Hold with no
        // coroutine running.
        if (m_PlayerDeadAction.isDied) yield break;
        m_GachaGachaSystem = null;

        //解放
        m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), m_PlayerReceiveAttackWhenReleased, 1);
        m_PlayerControler.Bind_Release();

        //被ダメージ
        m_Animator.Play("damage");
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);
        m_DamagedAction.programableInvincibble = false;
        // If the player is still in charge range after the release, the villager charges again;
        // otherwise it waits.
        if (m_AttackArea.IsTouching(m_PlayerBody))
        {
            _SetState(State.HoldAttack);
        }
        else
        {
            _SetState(State.Wait);
        }
    }

    /// <summary>
    /// Chooses the next attack by range. In charge range, it uses the tongue with
    /// m_HoldAreaTongueRate percent, otherwise HoldAttack. In tongue range only, it uses the tongue
    /// with m_TongueAreaTongueRate percent, otherwise Move. Out of range, it moves. For example, in
    /// charge range with a rate of 30, a Random.value of 0.5 exceeds 0.3 and gives HoldAttack.
    /// </summary>
    void ChangeAttackState()
    {
        if (m_PlayerDeadAction.isDied)
        {
            _SetState(State.Wait);
            return;
        }
        if (m_AttackArea.IsTouching(m_PlayerBody))
        {
            if (Random.value <= (m_HoldAreaTongueRate * 0.01f))
            {
                _SetState(State.Tongue);
            }
            else
            {
                _SetState(State.HoldAttack);
            }
        }
        else if (m_AttackTongueArea.IsTouching(m_PlayerBody))
        {
            if (Random.value <= (m_TongueAreaTongueRate * 0.01f))
            {
                _SetState(State.Tongue);
            }
            else
            {
                _SetState(State.Move);
            }
        }
        else
        {
            _SetState(State.Move);
        }
    }
    #endregion

    #region アニメーションイベント
    /// <summary>
    /// Animation event. It spawns a parasite at m_OutPosition under the villager's parent and gives
    /// it the velocity that CalcCatapultSpeed computes from the offset to the player, the gravity
    /// and m_ParasiteTime.
    /// </summary>
    void OutParasite()
    {
        var parasite = Instantiate(m_VillagerParasite);
        parasite.transform.parent = this.transform.parent;
        parasite.transform.position = m_OutPosition.position;
        // Gravity is the body's gravityScale multiplied by the y component of Physics.gravity.
        var gravity = parasite.GetComponent<Rigidbody2D>().gravityScale * Physics.gravity.y;
        Vector2 initialVelocity = CommonUtillity.CalcCatapultSpeed(m_PlayerBody.transform.position - m_OutPosition.position, gravity, m_ParasiteTime);
        parasite.GetComponent<Rigidbody2D>().velocity = initialVelocity;
        parasite.Setup();
    }

    /// <summary>
    /// Animation events that switch the physical attack collider on and off. ResetCollider also
    /// switches it off on every state change.
    /// </summary>
    public void EnablePhysAttack()
    {
        m_PysAttack.enabled = true;
    }

    public void DisablePhysAttack()
    {
        m_PysAttack.enabled = false;
    }

    public void StartMove()
    {
        _SetState(State.Move);
    }

    /// <summary>
    /// The hold area is active only between this event and AttackMoveStop, so a grab can start only
    /// during the lunge at m_AttackMoveSpeed.
    /// </summary>
    void AttackMoveStart()
    {
        m_HoldArea.enabled = true;
        m_MoveAction.MoveUseDirection(m_AttackMoveSpeed);
    }

    void AttackMoveStop()
    {
        m_HoldArea.enabled = false;
        m_MoveAction.MoveUseDirection(0);
    }
    #endregion
}
