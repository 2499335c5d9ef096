/*
 * Runs a boss enemy as a coroutine state machine: _SetState stops every running coroutine, resets
 * movement and hitboxes, and starts the coroutine for the new state. Each state coroutine ends by
 * calling _SetState again, mostly returning to Wait. Wait then picks the next action by weighted
 * random, or goes straight to a jump while the player carries an active RatKingStatus. Trigger and
 * death subscriptions made in SetupAll can cut any state short. The hold-release handler damages,
 * moves and frees the player, and gives them that status, which is what sends the next Wait into a
 * jump.
 */
using System.Collections;

using System.Linq;

using Sirenix.OdinInspector;

using UniRx;
using UniRx.Triggers;

using UnityEngine;

using NORROVIO.AnimationSupport.Function;


namespace Enemy.Laboratory
{
    /// <summary>
    /// Relies on members of EnemyBase (m_Animator, m_MoveAction, m_PlayerControler, m_PlayerBody
    /// and others) that are used here but not declared here.
    /// </summary>
    public class RatKing : EnemyBase
    {
        /// <summary>
        /// PlayerDead has no case in _SetState, so entering it leaves the boss idle after ResetAll.
        /// </summary>
        private enum State
        {
            Op,
            Wait,
            Walk,
            Attack,
            Dash,
            Hold,
            Jump,
            PlayerDead,
            Dead,
        }

        /// <summary>
        /// Each value's number is its index into m_WaitEndAttackRateTemp and its place in the
        /// weighted pick; Max sizes that array.
        /// </summary>
        private enum WaitEndState
        {
            Attack,
            Dash,
            Walk,
            Jump,

            Max,
        }


#region アニメーション
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("登場")]
        public string m_StateNameOp = "op";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("待機")]
        public string m_StateNameWait = "wait";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("歩行")]
        public string m_StateNameWalk = "walk";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("張り手攻撃")]
        public string m_StateNameAttack = "attack";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("ダッシュ攻撃開始")]
        public string m_StateNameDashStart = "dash_start";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("ダッシュ攻撃中")]
        public string m_StateNameDash = "dash";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("ホールドスロー")]
        public string m_StateNameHoldThrow = "hold_throw";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("ジャンプスタート")]
        public string m_StateNameJumpStart = "jump_start";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("ジャンプ")]
        public string m_StateNameJump = "jump";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("ジャンプ着地")]
        public string m_StateNameJumpLanding = "jump_landing";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("ジャンプ攻撃のとどめ")]
        public string m_StateNameJumpKo = "jump_ko";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("死亡")]
        public string m_StateNameDead = "dead";
        [BoxGroup("アニメーション", true, false, 0)]
        [LabelText("逃走")]
        public string m_StateNameEscape = "escape";
#endregion

#region 待機後の行動の重み
        /// <summary>
        /// These weights are relative, not percentages: with all four at 50, each allowed action
        /// gets an equal share.
        /// </summary>
        [BoxGroup("待機後の行動の重み", true, false, 0)]
        [LabelText("張り手")]
        public float m_AttackRate = 50;
        [BoxGroup("待機後の行動の重み", true, false, 0)]
        [LabelText("ダッシュ攻撃")]
        public float m_DashRate = 50;
        [BoxGroup("待機後の行動の重み", true, false, 0)]
        [LabelText("歩く")]
        public float m_WalkRate = 50;
        [BoxGroup("待機後の行動の重み", true, false, 0)]
        [LabelText("ジャンプ攻撃")]
        public float m_JumpRate = 50;
        /// <summary>
        /// Scratch weights, rewritten on every Wait before the pick.
        /// </summary>
        float[] m_WaitEndAttackRateTemp = new float[(int)WaitEndState.Max];
#endregion

#region 待機
        /// <summary>
        /// x is the minimum and y the maximum wait in seconds; the float Random.Range can return
        /// either end.
        /// </summary>
        [BoxGroup("待機", true, false, 0)]
        [LabelText("待機する時間")]
        [MinMaxSlider(0.0f, 10.0f, true)]
        public Vector2 m_WaitTimeRange;
#endregion

#region 歩行
        /// <summary>
        /// The int Random.Range excludes the maximum, so (2,4) yields 2 or 3 walk cycles; equal
        /// ends yield that value, and 0 skips walking entirely.
        /// </summary>
        [BoxGroup("歩行", true, false, 0)]
        [LabelText("歩行再生回数")]
        [MinMaxSlider(0.0f, 10.0f, true)]
        public Vector2Int m_WalkCountRange;
#endregion

#region 張り手
        [BoxGroup("張り手", true, false, 0)]
        [LabelText("開始範囲")]
        public Collider2D m_AttackArea;
        [BoxGroup("張り手", true, false, 0)]
        [LabelText("攻撃前半")]
        public Collider2D m_Attack01;
        [BoxGroup("張り手", true, false, 0)]
        [LabelText("攻撃後半")]
        public Collider2D m_Attack02;
        /// <summary>
        /// When true, a finished slap sets m_IsAttackRestriction, which blocks the trigger-driven
        /// slap until the next Wait has waited.
        /// </summary>
        [BoxGroup("張り手", true, false, 0)]
        [LabelText("攻撃後1回待機する")]
        public bool m_UseAttackEndWait;
        /// <summary>
        /// Cleared in _Wait only after its wait time has elapsed.
        /// </summary>
        bool m_IsAttackRestriction = false;
#endregion

#region ダッシュ
        [BoxGroup("ダッシュ", true, false, 0)]
        [LabelText("ダッシュの速度")]
        public float m_DashSpeed;
        [BoxGroup("ダッシュ", true, false, 0)]
        [LabelText("ダッシュする時間")]
        [MinMaxSlider(0.0f, 10.0f, true)]
        public Vector2 m_DashTimeRange;
        /// <summary>
        /// The opening dash has no timer; it stops only once this area touches the player body.
        /// </summary>
        [BoxGroup("ダッシュ", true, false, 0)]
        [LabelText("開始ダッシュ停止エリア")]
        public Collider2D m_StartDashStopArea;
#endregion

#region 拘束
        /// <summary>
        /// Enabled only during the running phase of a dash; touching the player there switches to
        /// Hold.
        /// </summary>
        [BoxGroup("拘束", true, false, 0)]
        [LabelText("拘束場所")]
        public Collider2D m_HoldArea;
        [BoxGroup("拘束", true, false, 0)]
        [LabelText("拘束パラメータ")]
        public HoldData m_HoldData;
        [BoxGroup("拘束", true, false, 0)]
        [LabelText("拘束解除時ワープ位置")]
        public Transform m_HoldReleasePosition;
        /// <summary>
        /// Given to the player on hold release; while it reports IsActive, every Wait leads to
        /// Jump.
        /// </summary>
        [BoxGroup("拘束", true, false, 0)]
        [LabelText("解放時状態異常")]
        public RatKingStatus m_RatKingStatus;

#endregion

#region ジャンプ
        /// <summary>
        /// Seconds to wait in the status-driven Wait branch before waiting for the player to be
        /// grounded.
        /// </summary>
        [BoxGroup("ジャンプ", true, false, 0)]
        [LabelText("接地後開始待ち")]
            public float m_JumpStartWait = 0.5f;
        /// <summary>
        /// Must be positive; zero or less cancels the jump after its windup.
        /// </summary>
        [BoxGroup("ジャンプ", true, false, 0)]
        [LabelText("横移動速度")]
        public float m_JumpXSpeed;
        [BoxGroup("ジャンプ", true, false, 0)]
        [LabelText("重力係数")]
        public float m_GravityRate = 2f;
        [BoxGroup("ジャンプ", true, false, 0)]
        [LabelText("当たり判定")]
        public Collider2D m_AttackJump;
        /// <summary>
        /// Added to the jump distance when computing flight time only, so it lengthens the arc
        /// without moving the landing point.
        /// </summary>
        [BoxGroup("ジャンプ", true, false, 0)]
        [LabelText("オフセット位置")]
        public float m_OffsetX;
#endregion

#region 死亡
        [BoxGroup("死亡", true, false, 0)]
        [LabelText("体")]
        public Collider2D m_Body;
        [BoxGroup("死亡", true, false, 0)]
        [LabelText("地面当たり判定")]
        public Collider2D m_GroundPoint;
        [BoxGroup("死亡", true, false, 0)]
        [LabelText("逃走移動速度")]
        public float m_EscapeSpeed;
        [BoxGroup("死亡", true, false, 0)]
        [LabelText("ドア用コライダ")]
        public Collider2D m_DoorCollider2D;
#endregion
        /// <summary>
        /// バトルが始まった？
        /// </summary>
        public bool IsBattle { get { return m_State != State.Op && m_State != State.Dead; } }
        /// <summary>
        /// Becomes true once the death animation finishes and the escape run begins.
        /// </summary>
        public bool IsEscape { get; private set; }


        NORROVIO.AnimationSupport.Function.AnimPlaySound m_AnimPlaySound;
        RootMoveAction m_RootMoveAction;
        GroundChecker m_PlayerGroundChecker;

        /// <summary>
        /// Holds the player's transform, assigned in SetupAll; a jump aims at its x position.
        /// </summary>
        Transform m_EatingPoint;

        /// <summary>
        /// Starts in Op, so IsBattle is false until StartBattle or another state is set.
        /// </summary>
        State m_State = State.Op;

        /// <summary>
        /// 演出開始
        /// </summary>
        public void StartOp()
        {
            // Sound is muted in Awake and enabled again here and in StartBattle.
            m_AnimPlaySound.IsNoPlay = false;
            _SetState(State.Op);
        }

        /// <summary>
        /// バトル開始
        /// </summary>
        public void StartBattle()
        {
            m_AnimPlaySound.IsNoPlay = false;
            m_DirectionHandler.Right();
            _SetState(State.Wait);
        }

        void _SetState(State inState)
        {
            // Every state coroutine calls this as its last step, so stopping all coroutines also
            // ends the caller; when a trigger interrupts, ResetAll turns off whatever hitbox the
            // cut state had enabled.
            StopAllCoroutines();
            ResetAll();
            m_State = inState;
            switch (inState)
            {
                case State.Op: StartCoroutine(_Op()); break;
                case State.Wait: StartCoroutine(_Wait()); break;
                case State.Walk: StartCoroutine(_Walk()); break;
                case State.Attack: StartCoroutine(_Attack()); break;
                case State.Dash: StartCoroutine(_Dash()); break;
                case State.Hold: StartCoroutine(_Hold()); break;
                case State.Jump: StartCoroutine(_Jump()); break;
                case State.Dead: StartCoroutine(_Dead()); break;
                // PlayerDead reaches here, so no behaviour runs.
                default: break;
            }
        }

        IEnumerator _Op()
        {
            m_Animator.Play(m_StateNameOp);
            // Waiting one frame lets the Animator enter the new state; otherwise normalizedTime
            // would still belong to the previous one.
            yield return null;
            // A normalizedTime of 1 means the clip has played through once.
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);
            // Turning first makes the dash head toward the player.
            m_MoveAction.MoveUseDirection(m_DashSpeed);
            m_Animator.Play(m_StateNameDash);
            yield return new WaitUntil
            (
                () => m_StartDashStopArea.IsTouching(m_PlayerBody)
            );
            m_MoveAction.Move(0.0f);

            _SetState(State.Wait);
        }

        IEnumerator _Wait()
        {
            m_MoveAction.Move(0.0f);
            m_Animator.Play(m_StateNameWait);
            // The as cast yields null when the player's status is absent or of another type.
            var playerRatKingStatus = m_PlayerControler.additiveStatus as RatKingStatus;
            if (playerRatKingStatus != null && playerRatKingStatus.IsActive)
            {
                yield return new WaitForSeconds(m_JumpStartWait);
                // Holds the jump until the player is on the ground.
                yield return new WaitUntil(()=>m_PlayerGroundChecker.isGround);
                _SetState(State.Jump);
                yield break;
            }
            var waitTime = Random.Range(m_WaitTimeRange.x, m_WaitTimeRange.y);
            yield return new WaitForSeconds(waitTime);
            m_IsAttackRestriction = false;
            // The Attack and Walk weights exclude each other: Attack counts only when the player
            // is in the slap area, Walk only when not.
            m_WaitEndAttackRateTemp[(int)WaitEndState.Attack] = !m_AttackArea.IsTouching(m_PlayerBody) ? 0.0f : m_AttackRate;
            m_WaitEndAttackRateTemp[(int)WaitEndState.Dash  ] = m_DashRate;
            m_WaitEndAttackRateTemp[(int)WaitEndState.Walk  ] = m_AttackArea.IsTouching(m_PlayerBody) ? 0.0f : m_WalkRate;
            m_WaitEndAttackRateTemp[(int)WaitEndState.Jump  ] = m_JumpRate;
            // Roulette pick. Example: weights 0, 50, 50, 50 sum to 150; Random.value 0.5 gives 75;
            // Attack is skipped, Dash fails (75 ≥ 50) leaving 25, and Walk wins since 25 < 50.
            var sumWeight = m_WaitEndAttackRateTemp.Sum() * Random.value;
            // Kept when every weight is zero, or when Random.value is 1 and the scaled sum beats
            // every remaining weight.
            WaitEndState resultWaitEndState = WaitEndState.Dash;
            for (int i = 0; i < m_WaitEndAttackRateTemp.Length; ++i)
            {
                var weight = m_WaitEndAttackRateTemp[i];
                // Skipping zero weights stops a zero-weight action from winning when sumWeight is
                // 0.
                if (weight <= 0.0f)
                {
                    continue;
                }
                if (sumWeight < weight)
                {
                    resultWaitEndState = (WaitEndState)i; 
                    break;
                }
                sumWeight -= weight;
            }
            switch (resultWaitEndState)
            {
                case WaitEndState.Attack:   _SetState(State.Attack);    break;
                case WaitEndState.Dash:     _SetState(State.Dash);      break;
                case WaitEndState.Jump:     _SetState(State.Jump);      break;
                case WaitEndState.Walk:     _SetState(State.Walk);      break;
            }
        }

        IEnumerator _Walk()
        {
            // Root motion from the walk clip moves the body instead of m_MoveAction.
            m_RootMoveAction.IsActiveRootMove = true;
            m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);
            int walkCount = Random.Range(m_WalkCountRange.x, m_WalkCountRange.y);
            for (; 0 < walkCount; --walkCount)
            {
                // Restarting at time 0 replays the same clip; without it, Play on the current
                // state would not restart it.
                m_Animator.Play(m_StateNameWalk, 0, 0.0f);
                yield return null;
                yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            }
            m_RootMoveAction.IsActiveRootMove = false;

            _SetState(State.Wait);
        }

        IEnumerator _Attack()
        {
            m_Animator.Play(m_StateNameAttack, 0, 0.0f);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            if (m_UseAttackEndWait)
            {
                m_IsAttackRestriction = true;
            }
            _SetState(State.Wait);
        }

        IEnumerator _Dash()
        {
            m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);
            m_Animator.Play(m_StateNameDashStart);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            // Enabled only after the windup, so only the running phase can grab the player.
            m_HoldArea.enabled = true;
            m_MoveAction.MoveUseDirection(m_DashSpeed);
            m_Animator.Play(m_StateNameDash);
            var waitTime = Random.Range(m_DashTimeRange.x, m_DashTimeRange.y);
            yield return new WaitForSeconds(waitTime);
            m_HoldArea.enabled = false;

            _SetState(State.Wait);
        }
        IEnumerator _Hold()
        {
            // Blocks until the shared hold routine in EnemyBase completes.
            yield return StartCoroutine(CommonHold(m_HoldData, offBody: true, manualRelease: true, inverseRelease: false));
            // If the player died while held, stop here without throwing or returning to Wait.
            if (m_PlayerDeadAction.isDied)
            {
                yield break;
            }
            m_Animator.Play(m_StateNameHoldThrow, 0, 0.0f);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            // Faces the player's new position after the throw.
            m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
            _SetState(State.Wait);
        }

        IEnumerator _Jump()
        {
            var myTransform = transform;
            var myInitialPosition = myTransform.position;
            var fromX = myInitialPosition.x;
            // The target is the player's x sampled before the windup, so moving during the windup
            // is not tracked.
            var toX = m_EatingPoint.position.x;

            m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
            m_Animator.Play(m_StateNameJumpStart, 0, 0.0f);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            if (m_JumpXSpeed <= 0.0f)
            {
                _SetState(State.Wait);
                yield break;
            }

            // Example: a 6-unit gap, offset 0 and speed 4 give 1.5 s of flight.
            var achieveTime = (Mathf.Abs(toX - fromX) + m_OffsetX) / m_JumpXSpeed;
            // A negative offset at least as large as the gap gives no flight time, so the jump is
            // cancelled.
            if (achieveTime <= 0.0f)
            {
                _SetState(State.Wait);
                yield break;
            }
            // Physics.gravity.y is normally negative, so gravity is a downward acceleration.
            var gravity = m_RigidbodyControler.defaultGravity * Physics.gravity.y * m_GravityRate;

            // Choosing v = -gT/2 makes the height offset 0.5gT² + vT return to zero at T. Example:
            // g = -20 and T = 1 give v = 10 and a peak of 1.25 at 0.5 s.
            var ySpeed = -0.5f * achieveTime * gravity;

            // The boss cannot be damaged during the flight.
            m_DamagedAction.programableInvincibble = true;

            var time = 0.0f;
            m_Animator.Play(m_StateNameJump, 0, 0.0f);
            // The final frame can overshoot achieveTime by up to one deltaTime.
            while (time < achieveTime)
            {
                time += Time.deltaTime;
                var pos = myInitialPosition;
                pos.x = Mathf.Sign(toX - fromX) * m_JumpXSpeed * time + myInitialPosition.x;
                pos.y = 0.5f * gravity * time * time + ySpeed * time + myInitialPosition.y;
                myTransform.position = pos;
                yield return null;
            }
            // Snaps to the exact landing point, which also undoes the overshoot and the offset
            // distance.
            myTransform.position = new Vector3(toX, myInitialPosition.y, myInitialPosition.z);
            // The stomp hitbox stays live only through the landing animation.
            m_AttackJump.enabled = true;

            m_DamagedAction.programableInvincibble = false;

            m_Animator.Play(m_StateNameJumpLanding, 0, 0.0f);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            m_AttackJump.enabled = false;
            _SetState(State.Wait);
        }

        IEnumerator _Dead()
        {
            m_Animator.Play(m_StateNameDead, 0, 0.0f);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            // With the body off and the ground point on another layer, the fleeing boss no longer
            // collides with other things.
            m_Body.enabled = false;
            m_GroundPoint.gameObject.layer = LayerMask.NameToLayer("GroundPoint_UnCollideOther");
            IsEscape = true;
            // The coroutine ends after one escape clip but leaves this movement running.
            m_MoveAction.Move(m_EscapeSpeed);
            m_Animator.Play(m_StateNameEscape, 0, 0.0f);

            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
        }

        /// <summary>
        /// Clears everything a state may have turned on, so no hitbox or motion leaks into the next
        /// state.
        /// </summary>
        void ResetAll()
        {
            m_RootMoveAction.IsActiveRootMove = false;
            m_MoveAction.Move(0.0f);
            m_HoldArea.enabled = false;
            m_Attack01.enabled = false;
            m_Attack02.enabled = false;
            m_AttackJump.enabled = false;
        }

        protected override void SetupAll()
        {
            // Looked up once; _Wait reads isGround from it.
            m_PlayerGroundChecker= m_PlayerControler.GetComponent<GroundChecker>(); 
            m_EatingPoint = m_PlayerControler.transform;


            // Stay events fire on every physics step while the player overlaps, but the state
            // check stops a repeat once Attack has started.
            m_AttackArea.OnTriggerStay2DAsObservable()
                .Where(col=>col.gameObject.layer == PLAYER_LAYER)
                .Where(_=>!m_PlayerDeadAction.isDied)
                .Where(_=>m_State == State.Walk || m_State == State.Wait)
                .Where(_=>!m_IsAttackRestriction)
                .Subscribe(_=>_SetState(State.Attack))
                .AddTo(gameObject);

            // Ignores a player who is already bound, so an ongoing grab is not restarted.
            m_HoldArea.OnTriggerStay2DAsObservable()
                .Where(col=>col.gameObject.layer == PLAYER_LAYER)
                .Where(_=>!m_PlayerControler.isBinded && !m_PlayerDeadAction.isDied)
                .Where(_=>m_State == State.Dash)
                .Subscribe(_=>_SetState(State.Hold))
                .AddTo(gameObject);

            // Player death overrides any state, including a running hold.
            m_PlayerDeadAction.isDiedUxProp
                .Where(isDead=>isDead)
                .Subscribe(_=>_SetState(State.PlayerDead))
                .AddTo(gameObject);

            // Boss death is ignored if the player has already died.
            m_DeadAction.isDiedUxProp
                .Where(isDead=>isDead)
                .Where(_=>m_State != State.PlayerDead)
                .Subscribe(_=>_SetState(State.Dead))
                .AddTo(gameObject);
        }
        
        public override void Awake()
        {
            // The base Awake runs first, before components are fetched.
            base.Awake();
            m_AnimPlaySound = GetComponent<AnimPlaySound>();
            // Keeps sounds silent until StartOp or StartBattle.
            m_AnimPlaySound.IsNoPlay = true;
            m_RootMoveAction = GetComponent<RootMoveAction>();
            m_RootMoveAction.IsActiveRootMove = false;
        }

        void RatKingAttack01_ON()
        {
            // Turns on the first-half slap hitbox; ResetAll turns it off on every state change.
            m_Attack01.enabled = true;
        }

        void RatKingAttack01_OFF()
        {
            m_Attack01.enabled = false;
        }

        void RatKingAttack02_ON()
        {
            // Turns on the second-half slap hitbox; it is cleared the same way.
            m_Attack02.enabled = true;
        }

        void RatKingAttack02_OFF()
        {
            m_Attack02.enabled = false;
        }

        void RatKingHoldRelease()
        {   
            // Moves the player to the release point, damages them with the hold's release weapon
            // at multiplier 1.0, unbinds them and gives them m_RatKingStatus, which is what
            // triggers the jump on the next Wait.
            m_PlayerControler.SetPosition(m_HoldReleasePosition.position);
            m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), m_HoldData.m_HoldReleseWeapon, 1.0f);
            m_PlayerControler.Bind_Release();
            m_PlayerControler.SetAdditiveStatus(m_RatKingStatus);
        }
    }
}
