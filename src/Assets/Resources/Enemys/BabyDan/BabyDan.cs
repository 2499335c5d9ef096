/*
 * Drives a boss enemy as a state machine in which each call to _SetState stops every running
 * coroutine and starts the routine for the new state, so only one behaviour runs at a time.
 * Subscriptions made in SetupAll turn player hammer swings, the player entering or leaving the
 * attack area, hits taken and deaths on either side into state changes. Update counts down an
 * attack timer that those subscriptions arm and clear. Enough hits send it into Down, which spawns
 * a BabyDan_WeekPoint child whose two subjects lead on to Break or back to Wait. The fight only
 * begins when StartBattle lifts the invincibility set during setup.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class BabyDan : EnemyBase
{
    /// <summary>
    /// Idle and End start no routine in _SetState, so the enemy keeps whatever movement and
    /// animation it already had.
    /// </summary>
    public enum State
    {
        Idle,
        Wait,
        Move,
        WalkBack,
        ForceWalkBack,
        Attack,
        Down,
        Break,
        Dead,
        End
    }

    /// <summary>
    /// Bounds in seconds for the random pause in Wait: x is the minimum and y the maximum passed to
    /// Random.Range.
    /// </summary>
    [LabelText("定期的な待機時間"), MinMaxSlider(0, 5f)] public Vector2 m_WaitTime;
    [LabelText("移動スピード")] public float m_MoveSpeed;
    [LabelText("避けるスピード")] public float m_MoveBackSpeed;
    /// <summary>
    /// If the player's body touches this area while the player faces right and swings the hammer,
    /// the enemy enters WalkBack.
    /// </summary>
    [LabelText("避けようとするエリア")] public Collider2D m_WalkBackArea;

    private const string AttackJumpBoxGroupName = "攻撃";

    /// <summary>
    /// Range in seconds for the delay, counted down in Update, between the player entering the
    /// attack area and the jump attack.
    /// </summary>
    [BoxGroup(AttackJumpBoxGroupName), LabelText("攻撃エリアに入っていつ攻撃するか"), MinMaxSlider(0, 5f)]
    public Vector2 m_AttakTime;

    [BoxGroup(AttackJumpBoxGroupName), LabelText("↑の回避再計算時"), MinMaxSlider(0, 5f)]
    public Vector2 m_AttakTimeBacked;

    [LabelText("攻撃エリア")] public Collider2D m_AttackThinkArea;
    /// <summary>
    /// Jump speeds are passed to JumpAction.Jump. m_JumpAxis is the horizontal speed set through
    /// MoveUseDirection while airborne.
    /// </summary>
    [BoxGroup(AttackJumpBoxGroupName), LabelText("初期速度")] public float m_JumpInitSpeed;
    [BoxGroup(AttackJumpBoxGroupName), LabelText("押しっぱなし速度")] public float m_JumpSustainSpeed;
    [BoxGroup(AttackJumpBoxGroupName), LabelText("横移動速度")] public float m_JumpAxis;



    /// <summary>
    /// Number of hits, counted outside Down, Break and Dead, that triggers Down. With 3, the third
    /// hit resets the count to 0 and starts Down.
    /// </summary>
    [LabelText("弱点出現に必要な攻撃回数")] public int m_DownCount;
    [LabelText("ダウン時の後退速度")] public float m_DownAxis;
    /// <summary>
    /// Damage rate used during Down. Break sets it back to 1.
    /// </summary>
    [LabelText("ダウン中のダメージ通過係数"), MinMaxSlider(0, 1f)] public float m_DownDamageRate;
    [LabelText("弱点オブジェクト参照")] public BabyDan_WeekPoint m_WeekPointOriginal;
    [LabelText("弱点オブジェクトのアンカー")] public Transform m_WeekPointAnchor;

    [LabelText("弱点撃破ダウン時の後退速度")] public float m_BreakAxis;
    [LabelText("弱点撃破時のダメージ")] public Weapon       m_BreakDamage;
    [LabelText("弱点撃破時のダメージ量")]  public int        m_BreakDamageValue;

    [LabelText("自分の体")] public Collider2D m_MyBodyCollider;

    /// <summary>
    /// Compared against Random.value when WalkBack ends. With 0.3, about 30% of retreats turn into
    /// Attack and the rest into Wait.
    /// </summary>
    [LabelText("BackWalk後反撃に転じる確率"), MinMaxSlider(0, 1f)] public float m_AttackRateAfterBackWalk;



    /// <summary>
    /// Stays false until Awake has fetched the JumpAction.
    /// </summary>
    [ShowInInspector] public bool isJumping
    {
        get
        {
            if (m_JumpAction == null) return false;
            return m_JumpAction.isJumping;
        }
    }

    private BabyDan_WeekPoint m_WeekPoint;
    private State             m_PrevState;
    private State             m_State;
    private HammerAction      m_HammerAction;
    private DirectionHandler  m_PlayerDirectionHandler;
    [LabelText("弱点オブジェクトが引っ込むまでの時間")] public float m_WeekPointReumeTime;

    public override void Awake()
    {
        base.Awake();
        m_Animator.Play("wait");
        m_JumpAction = GetComponent<JumpAction>();
        m_WeekPointAnchor.GetComponent<SpriteRenderer>().enabled = false;
        // Looks up the scene object named force_back_area. The walk and attack routines retreat
        // while the body overlaps it.
        m_ForceBackArea                                          = GameObject.Find("force_back_area").GetComponent<Collider2D>();
        // A negative timer means no attack is scheduled. Update skips its countdown until a
        // trigger enter sets a positive value.
        m_AttackTimer                                            = -1f;
    }

    /// <summary>
    /// Uses the player references from the base class to wire every reactive trigger, then enters
    /// Idle. Nothing moves until StartBattle is called.
    /// </summary>
    protected override void SetupAll()
    {
        var playerLayer = LayerMask.NameToLayer("PlayerBody");

        m_HammerAction             = m_PlayerControler.GetComponent<HammerAction>();
        m_PlayerDirectionHandler   = m_PlayerControler.GetComponent<DirectionHandler>();
        // A swing causes a retreat only if the player is alive, inside m_WalkBackArea and facing
        // right, and the enemy is not attacking, down, broken or dead. The false value sent when
        // the swing ends is ignored.
        m_HammerAction.isAttackingRxProp
        .Where(_ => m_PlayerDeadAction.isDied == false)
        .Where(_ => m_State != State.Attack)
        .Where(_ => m_State != State.Down)
        .Where(_ => m_State != State.Break)
        .Where(_ => m_State != State.Dead)
        .Subscribe(isAttack =>
        {
            if (!m_WalkBackArea.IsTouching(m_PlayerBody)) return;
            if (!m_PlayerDirectionHandler.isRight) return;
            if (isAttack) _SetState(State.WalkBack);
        });

        // Entering the attack area arms the countdown with a fresh random delay, replacing any
        // delay already running.
        m_AttackThinkArea
        .OnTriggerEnter2DAsObservable()
        .Where(_ => m_PlayerDeadAction.isDied  == false)
        .Where(_ => m_State                    != State.Down)
        .Where(_ => m_State                    != State.Break)
        .Where(_ => m_State                    != State.Dead)
        .Where(collider => collider.gameObject.layer == playerLayer)
        .Subscribe(_ =>
        {
            m_AttackTimer = Random.Range(m_AttakTime.x, m_AttakTime.y);
        });

        // Leaving the area disarms the countdown except during Attack. _Attack re-arms it at the
        // end if the player is still inside.
        m_AttackThinkArea
        .OnTriggerExit2DAsObservable()
        .Where(_ => m_PlayerDeadAction.isDied  == false)
        .Where(_ => m_State                    != State.Down)
        .Where(_ => m_State                    != State.Attack)
        .Where(_ => m_State                    != State.Break)
        .Where(_ => m_State                    != State.Dead)
        .Where(collider => collider.gameObject.layer == playerLayer)
        .Subscribe(_ =>
        {
            m_AttackTimer = -1f;
        });

        // Hits are counted only while the enemy is not Down, Break or Dead.
        m_DamagedAction.isDamagedUxProp
        .Where(_ => m_State != State.Down)
        .Where(_ => m_State != State.Break)
        .Where(_ => m_State != State.Dead)
        .Subscribe(isDamaged =>
        {
            if (isDamaged)
            {
                m_DamagedCount++;
                if (m_DownCount <= m_DamagedCount)
                {
                    m_DamagedCount = 0;
                    _SetState(State.Down);
                }
            }
        });

        // End stops every coroutine and starts nothing, so the player's death freezes the enemy's
        // behaviour.
        m_PlayerDeadAction.isDiedUxProp
        .Subscribe(dead =>
        {
            if (dead) _SetState(State.End);
        });

        GetComponent<DeadAction>()
        .isDiedUxProp
        .Subscribe(isDied =>
        {
            if (isDied) _SetState(State.Dead);
        });

        // The enemy stays invincible until StartBattle clears this flag.
        m_DamagedAction.programableInvincibble = true;
        _SetState(State.Idle);
    }

    /// <summary>
    /// Seconds left until the next attack, or -1 when no attack is armed.
    /// </summary>
    [ShowInInspector] private float     m_AttackTimer;
    /// <summary>
    /// Set by the attack animation event. _Attack waits for it before jumping.
    /// </summary>
    [ShowInInspector] private bool      m_IsAttackMove;
    [ShowInInspector] private int       m_DamagedCount;
    private                   JumpAction m_JumpAction;
    private                   Collider2D m_ForceBackArea;

    /// <summary>
    /// The countdown runs only in states that may start an attack. For example, a timer of 1.2
    /// reaches zero after about 1.2 s of Wait or Move, switches to Attack and resets to -1 so it
    /// fires once.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (IsSetupComplete == false) return;
        if (m_AttackTimer < 0f) return;
        if (m_State == State.Down) return;
        if (m_State == State.Break) return;
        if (m_State == State.Attack) return;
        if (m_State == State.Dead) return;
        if (m_State == State.WalkBack) return;
        if (m_PlayerDeadAction.isDied) return;

        m_AttackTimer -= Time.deltaTime;

        if (m_AttackTimer <= 0f)
        {
            _SetState(State.Attack);
            m_AttackTimer = -1f;
        }
    }

    private void _SetState(State inState)
    {
        // Stopping every coroutine first means a routine that calls _SetState ends itself, and any
        // new state cancels the previous state's pending waits.
        StopAllCoroutines();
        // _Dead reads the previous state to find out whether a weak point may still be out.
        m_PrevState = m_State;
        m_State     = inState;
        switch (inState)
        {
            case State.Wait:
                StartCoroutine(_Wait());
                break;
            case State.Move:
                _Walk();
                break;
            case State.WalkBack:
                StartCoroutine(_WalkBack());
                break;
            case State.ForceWalkBack:
                StartCoroutine(_ForceWalkBack());
                break;
            case State.Attack:
                StartCoroutine(_Attack());
                break;
            case State.Down:
                StartCoroutine(_Down());
                break;
            case State.Break:
                StartCoroutine(_WeekPointDamage());
                break;
            case State.Dead:
                StartCoroutine(_Dead());
                break;
            case State.End:
                break;
        }
    }

    /// <summary>
    /// Stands still for a random time within m_WaitTime, then starts walking.
    /// </summary>
    private IEnumerator _Wait()
    {
        m_Animator.Play("wait");
        m_MoveAction.Move(0);
        yield return new WaitForSeconds(Random.Range(m_WaitTime.x, m_WaitTime.y));
        _SetState(State.Move);
    }

    /// <summary>
    /// Move runs no coroutine. The walk continues until another trigger changes the state, and the
    /// enemy retreats instead if it already overlaps the force-back area.
    /// </summary>
    private void _Walk()
    {
        if (m_MyBodyCollider.IsTouching(m_ForceBackArea))
        {
            _SetState(State.ForceWalkBack);
            return;
        }

        m_Animator.Play("walk", 0, 0f);
        m_MoveAction.MoveUseDirection(m_MoveSpeed);
    }

    private IEnumerator _WalkBack()
    {
        m_Animator.Play("walk_back", 0, 0f);
        m_MoveAction.Move(m_MoveBackSpeed);
        // Keeps backing off for as long as the player's hammer attack lasts.
        yield return new WaitWhile(() => m_HammerAction.isAttacking);
        if (Random.value <= m_AttackRateAfterBackWalk)
            _SetState(State.Attack);
        else
            _SetState(State.Wait);
    }

    private IEnumerator _ForceWalkBack()
    {
        m_Animator.Play("walk_back", 0, 0f);
        m_MoveAction.Move(m_MoveBackSpeed);
        // Retreats until the body leaves the force-back area, then counterattacks.
        yield return new WaitUntil(() => m_MyBodyCollider.IsTouching(m_ForceBackArea) == false);
        _SetState(State.Attack);
    }

    private IEnumerator _Attack()
    {
        // An attack started inside the force-back area becomes a retreat, and that retreat ends in
        // Attack once the body is clear.
        if (m_MyBodyCollider.IsTouching(m_ForceBackArea))
        {
            _SetState(State.ForceWalkBack);
            yield break;
        }

        m_IsAttackMove = false;
        m_Animator.Play("attack");
        m_MoveAction.Move(0);
        // Holds still until the attack animation raises the ON event, so the jump starts at that
        // animation frame.
        yield return new WaitWhile(() => m_IsAttackMove == false);
        m_JumpAction.Jump(m_JumpInitSpeed, m_JumpSustainSpeed, false, false);
        m_MoveAction.MoveUseDirection(m_JumpAxis);
        // One frame passes so the jump has begun before isJumping is polled.
        yield return null;
        yield return new WaitWhile(() => m_JumpAction.isJumping);
        m_MoveAction.MoveUseDirection(0);
        // Waits until the attack animation has played through once, at normalized time 1.
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

        // No new trigger-enter event arrives for a player who never left the area, so the next
        // attack is re-armed here.
        if (m_AttackThinkArea.IsTouching(m_PlayerBody))
        {
            m_AttackTimer = Random.Range(m_AttakTime.x, m_AttakTime.y);
        }

        _SetState(State.Wait);
    }

    /// <summary>
    /// Animation event handler: a string parameter of ON allows the jump, and any other string
    /// clears the flag.
    /// </summary>
    public void BabyDan_AttackMoveTrigger(AnimationEvent data)
    {
        m_IsAttackMove = data.stringParameter == "ON";
    }

    /// <summary>
    /// Takes reduced damage, waits to land, plays the knockback and slides backwards, then spawns
    /// the weak point. The state stays Down until the weak point reports its destruction (Break) or
    /// its withdrawal (Wait).
    /// </summary>
    private IEnumerator _Down()
    {
        m_DamagedAction.damageRate = m_DownDamageRate;
        yield return new WaitWhile(() => m_JumpAction.isJumping);
        m_Animator.Play("damage");
        // A negative speed moves opposite to the facing direction.
        m_MoveAction.MoveUseDirection(-1f * m_DownAxis);
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        m_MoveAction.MoveUseDirection(0);

        m_WeekPoint         = Instantiate(m_WeekPointOriginal, m_WeekPointAnchor.position, m_WeekPointAnchor.rotation);
        // Parented so the weak point follows the body.
        m_WeekPoint.transform.parent = transform;
        m_WeekPoint.ResumeTime       = m_WeekPointReumeTime;

        // Both reports are ignored once this enemy is Dead, so they cannot interrupt the death
        // sequence.
        m_WeekPoint
        .subjectWeekpointDeadEnd
        .Where(_ => m_State != State.Dead)
        .Subscribe(_ =>
        {
            _SetState(State.Break);
        });

        m_WeekPoint
        .subjectWeekpointResumeEnd
        .Where(_ => m_State != State.Dead)
        .Subscribe(_ =>
        {
            _SetState(State.Wait);
        });

        m_WeekPoint.Setup();
    }
    
    /// <summary>
    /// Restores full damage and deals m_BreakDamageValue to itself through the damage manager, with
    /// the player's WeaponOwner as the source. It then recoils backwards and returns to Wait with
    /// no attack armed.
    /// </summary>
    private IEnumerator _WeekPointDamage()
    {
        m_DamagedAction.damageRate = 1f;
        m_DamagedAction.ResetTimer();
        m_BreakDamage.attackParameter.power = m_BreakDamageValue;
        m_BreakDamage.SetOwner(m_PlayerControler.GetComponent<WeaponOwner>());
        m_DamageManager.CalcDamage(GetComponent<AttackTarget>(), m_BreakDamage, 1f);
        m_Animator.Play("damage_2");
        m_MoveAction.MoveUseDirection(-1f * m_BreakAxis);
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        m_MoveAction.MoveUseDirection(0);
        m_AttackTimer = -1;
        _SetState(State.Wait);
    }

    /// <summary>
    /// Waits to land, retracts any weak point still out, plays the dying animation behind other
    /// sprites and fades the music. It then puts the player into a victory pose, sets a save flag
    /// and loads Home.
    /// </summary>
    private IEnumerator _Dead()
    {
        yield return new WaitWhile(() => m_JumpAction.isJumping);
        // Only a death that interrupts Down can leave a weak point on screen. Its retract
        // animation is started unless already playing, and the object is destroyed once that
        // animation finishes.
        if (m_PrevState == State.Down && m_WeekPoint != null)
        {
            var weekPointAnimator = m_WeekPoint.GetComponent<Animator>();
            if (weekPointAnimator.GetCurrentAnimatorStateInfo(0).IsName("appearance_back") == false)
            {
                weekPointAnimator.Play("appearance_back", 0, 0f);
                yield return null;
            }
            yield return new WaitWhile(() => weekPointAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
            Destroy(m_WeekPoint.gameObject);
        }
        m_Animator.Play("died");
        m_MoveAction.MoveUseDirection(0);
        // Every child sprite moves to the BackGround sorting layer, and the body collider is
        // disabled so the defeated enemy draws behind and no longer collides.
        GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(item => item.sortingLayerName = "BackGround");
        m_MyBodyCollider.enabled = false;
        Finder.GetManager<SoundManager>().FadeOutBGM(2f);
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        yield return new WaitForSeconds(3f);
        // Takes input control from the player and stops them, then waits until they are grounded
        // before the victory animation.
        m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
        m_PlayerControler.GetComponent<MoveAction>().Move(0);
        yield return new WaitUntil(() => m_PlayerControler.GetComponent<GroundChecker>().isGround);
        var playerAnimator = m_PlayerControler.GetComponent<Animator>();
        playerAnimator.Play("ra_victory");
        yield return null;
        yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        Finder.GetManager<DataManager>().saveData.SetFlag("4cedb0849ff546269d8dc174b97226bd", true);
        Finder.GetManager<SequenceManager>().ChangeScene("Home");
    }

    /// <summary>
    /// Called from outside to begin the fight: removes the setup invincibility and starts walking.
    /// </summary>
    public void StartBattle()
    {
        m_DamagedAction.programableInvincibble = false;
        _SetState(State.Move);
    }
}
