/*
 * Runs the enemy as a state machine in which every change goes through _SetState, which stops all
 * of this behaviour's coroutines, clears root motion and the hold area, and then starts the
 * coroutine for the new state. Each coroutine picks the next state as its final step, so the
 * battle cycles Walk to Wait, and Wait leads either to HoldMove or back to Walk. HoldMove opens
 * the hold area, and a player entering it switches to Hold. The subscriptions made in SetupAll
 * break into this loop with Damage whenever total damage crosses the next multiple of m_DamageHp,
 * and with Dead when the death flag turns true. Awake mutes animation sounds and SetupAll makes
 * the enemy invincible, and StartOpWalk or StartBattle lift those.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;
using NORROVIO.AnimationSupport.Function;

namespace Enemy.Laboratory
{
    public class RatKingWreck : EnemyBase
    {
        [BoxGroup("アニメーション"), LabelText("待機")]
        public string m_StateNameWait = "wait";
        [BoxGroup("アニメーション"), LabelText("歩行")]
        public string m_StateNameWalk = "walk";
        [BoxGroup("アニメーション"), LabelText("ダメージ")]
        public string m_StateNameDamage = "damage";
        [BoxGroup("アニメーション"), LabelText("ホールド歩行スタート")]
        public string m_StateNameHoldWalkStart = "hold_walk_start";
        [BoxGroup("アニメーション"), LabelText("ホールド歩行")]
        public string m_StateNameHoldWalk = "hold_walk";
        [BoxGroup("アニメーション"), LabelText("死亡")]
        public string m_StateNameDead = "dead";

        [LabelText("壁チェック用")]
        public Collider2D m_WallCheckArea;
        [LabelText("拘束中壁チェック用")]
        public Collider2D m_HoldWallCheckArea;

        /// <summary>
        /// Passed to the int overload of Random.Range, which excludes the maximum, so (1, 4) gives
        /// 1 to 3 walk cycles.
        /// </summary>
        [BoxGroup("歩行"), LabelText("歩行再生回数"), MinMaxSlider(0f, 10f, showFields: true)]
        public Vector2Int m_WalkCountRange;

        /// <summary>
        /// Percentage: 80 becomes 0.8, so roughly 80% of checks that find the player in the start
        /// area begin a hold move.
        /// </summary>
        [BoxGroup("ホールド移動"), LabelText("開始確率"), Range(0, 100f)]
        public float m_HoldMoveRate = 80f;
        [BoxGroup("ホールド移動"), LabelText("開始エリア")]
        public Collider2D m_StartHoldMoveArea;
        /// <summary>
        /// Whole seconds, and the int Random.Range excludes the maximum, so (2, 5) gives 2, 3 or 4
        /// seconds.
        /// </summary>
        [BoxGroup("ホールド移動"), LabelText("移動時間"), MinMaxSlider(0f, 10f, showFields: true)]
        public Vector2Int m_HoldWalkTime;
        [BoxGroup("ホールド移動"), LabelText("移動速度")]
        public float m_HoldWalkSpeed;

        [BoxGroup("待機"), LabelText("時間"), MinMaxSlider(0f, 5f, showFields: true)]
        public Vector2 m_WaitTime;

        [BoxGroup("拘束"), LabelText("拘束場所")]
        public Collider2D m_HoldArea;
        [BoxGroup("拘束"), LabelText("拘束パラメータ")]
        public HoldData m_HoldData;

        /// <summary>
        /// Damage taken between flinches; UpdateDamagedHpThreshold divides by it, so zero throws.
        /// </summary>
        [BoxGroup("ダメージ"), LabelText("怯む間隔")]
        public int m_DamageHp;

        [BoxGroup("偽ラビアン"), LabelText("登場場所")]
        public Transform m_DarkRabianePosition;
        [BoxGroup("偽ラビアン"), LabelText("登場時無効にする当たり判定")]
        public GameObject m_CollideOffTarget;
        [BoxGroup("偽ラビアン"), LabelText("KOパーティクル")]
        public ParticleSystem m_KnockOutParticle;

        /// <summary>
        /// Total damage taken (maxHP minus hp) at which the next flinch happens; it is always kept
        /// above the current damage.
        /// </summary>
        [ShowInInspector, LabelText("次に怯むダメージ量")]
        private int NextThresholdHp { get; set; }
        
        private AnimPlaySound m_AnimPlaySound;
        private RootMoveAction m_RootMoveAction;
        private HP_Status m_Hp_Status;

        /// <summary>
        /// Written only by _SetState.
        /// </summary>
        private State m_State;

        public readonly Subject<SubjectValue> m_RatKingSubject = new Subject<SubjectValue>();
        private enum State
        {
            Idle,
            OpWalk,
            Wait,
            Walk,
            HoldMove,
            Damage,
            Hold,
            PlayerDead,
            Dead,
        }
        public enum SubjectValue
        {
            AppearDarkRabiane,
        }
        
        /// <summary>
        /// True after the opening walk ends and before StartBattle runs.
        /// </summary>
        public bool IsIdle => m_State == State.Idle;
        
        public void StartBattle()
        {
            m_AnimPlaySound.IsNoPlay = false;
            m_DamagedAction.programableInvincibble = false;
            _SetState(State.Walk);
        }

        /// <summary>
        /// Sound is unmuted here, but invincibility stays on until _OpWalk finishes.
        /// </summary>
        public void StartOpWalk(int walkCount)
        {
            m_AnimPlaySound.IsNoPlay = false;

            _SetState(State.OpWalk, walkCount);
        }

        /// <summary>
        /// Clears what an interrupted walk or hold move could leave on, so the next state never
        /// inherits root motion or an open hold trigger.
        /// </summary>
        private void _ResetAll()
        {
            m_RootMoveAction.IsActiveRootMove = false;
            m_HoldArea.enabled = false;
        }

        /// <summary>
        /// Idle and PlayerDead start no coroutine, so the enemy stays where it is until an outside
        /// call or a subscription changes state. Coroutines call this as their last step, because
        /// it stops them as well.
        /// </summary>
        private void _SetState(State inState, int argument = 0)
        {
            //初期化
            StopAllCoroutines();
            _ResetAll();
            m_State = inState;

            switch (inState)
            {
                case State.OpWalk:
                    StartCoroutine(_OpWalk(argument));
                    break;
                case State.Wait:
                    StartCoroutine(_Wait());
                    break;
                case State.Walk:
                    StartCoroutine(_Walk());
                    break;
                case State.HoldMove:
                    StartCoroutine(_HoldMove());
                    break;
                case State.Damage:
                    StartCoroutine(_Damage());
                    break;
                case State.Hold:
                    StartCoroutine(_Hold());
                    break;
                case State.Dead:
                    StartCoroutine(_Dead());
                    break;
                default:
                    break;
            }
        }

        // --- 各種Coroutine ---
        
        private IEnumerator _OpWalk(int walkCount)
        {
            m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);
            yield return StartCoroutine(_WalkMove(walkCount));

            //ステートの表示を整えるためにPlay()
            m_Animator.Play(m_StateNameWait, 0, 0f);

            m_DamagedAction.programableInvincibble = false;
            _SetState(State.Idle);
        }
        
        private IEnumerator _Wait()
        {
            m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);
            m_Animator.Play(m_StateNameWait);

            // The float overload includes both ends of m_WaitTime.
            float waitTime = Random.Range(m_WaitTime.x, m_WaitTime.y);
            yield return new WaitForSeconds(waitTime);

            // A hold move needs both the player's body touching the start area and a successful
            // roll; otherwise the enemy walks again.
            if (m_StartHoldMoveArea.IsTouching(m_PlayerBody) && Random.value < m_HoldMoveRate * 0.01f)
            {
                _SetState(State.HoldMove);
            }
            else
            {
                _SetState(State.Walk);
            }
        }

        private IEnumerator _Walk()
        {
            m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);
            
            int walkCount = Random.Range(m_WalkCountRange.x, m_WalkCountRange.y);
            yield return StartCoroutine(_WalkMove(walkCount));
            _SetState(State.Wait);
        }

        private IEnumerator _HoldMove()
        {
            m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);
            // Stops sideways movement so the start animation plays in place.
            m_MoveAction.Move(0);
            m_Animator.Play(m_StateNameHoldWalkStart, 0, 0f);
            // Waits one frame so the animator reports the newly played state before normalizedTime
            // is checked; the WaitWhile then ends once the clip reaches 1.0.
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            // The hold area opens only after the start animation, so the player can be grabbed
            // only during the walking part.
            m_HoldArea.enabled = true;
            
            m_Animator.Play(m_StateNameHoldWalk, 0, 0f);
            m_MoveAction.MoveUseDirection(m_HoldWalkSpeed);

            //なんらかの原因で使われていない拘束用当たり判定の名残が残ってたら怖いのでタイマー処理で対応
            int walkTime = Random.Range(m_HoldWalkTime.x, m_HoldWalkTime.y);
            // Ground layers touching the wall check end the move early, even on the first frame,
            // and then the body never runs.
            for (float timer = 0f; timer < walkTime && !m_WallCheckArea.IsTouchingLayers(GROUND_LAYER_MASK); timer += Time.deltaTime)
            {
                yield return null;
            }

            m_MoveAction.Move(0);
            _SetState(State.Wait);
        }
        
        /// <summary>
        /// Flinch: stops movement, plays the damage clip once, then returns to Wait.
        /// </summary>
        private IEnumerator _Damage()
        {
            m_MoveAction.Move(0);
            m_Animator.Play(m_StateNameDamage, 0, 0f);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            _SetState(State.Wait);
        }

        /// <summary>
        /// Final state: nothing follows it. The player's DelegatableControl.delegated is set and
        /// its MoveAction is zeroed before the death clip plays.
        /// </summary>
        private IEnumerator _Dead()
        {
            m_MoveAction.Move(0);
            m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
            m_PlayerControler.GetComponent<MoveAction>().Move(0);

            // Keeps the player facing this enemy for as long as the death clip runs.
            var playerDirectionCoroutine = StartCoroutine(AlwaysTurnTarget());

            m_Animator.Play(m_StateNameDead);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            StopCoroutine(playerDirectionCoroutine);
        }

        private IEnumerator AlwaysTurnTarget()
        {
            var directionHandler = m_PlayerControler.GetComponent<DirectionHandler>();
            var groundCheck = m_PlayerControler.GetComponent<GroundChecker>();
            while (true)
            {
                // Turning is skipped on frames when the player is not grounded.
                if (groundCheck.isGround)
                {
                    directionHandler.TurnToTarget(transform.position);
                }

                yield return null;
            }
        }

        /// <summary>
        /// Each pass restarts the walk clip at time 0 and waits for it to finish, so a walkCount of
        /// 3 plays three full cycles with root motion. Zero or negative plays none.
        /// </summary>
        private IEnumerator _WalkMove(int walkCount)
        {
            m_RootMoveAction.IsActiveRootMove = true;

            while (walkCount > 0)
            {
                m_Animator.Play(m_StateNameWalk, 0, 0f);
                yield return null;
                yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
                --walkCount;
            }

            m_RootMoveAction.IsActiveRootMove = false;
        }

        private IEnumerator _Hold()
        {
            // Read once before the hold starts and passed to CommonHold as its last argument.
            bool isDownHold = m_HoldWallCheckArea.IsTouchingLayers(GROUND_LAYER_MASK);
            yield return StartCoroutine(CommonHold(m_HoldData, offCollisionFunc: null, offBody: true, manualRelease: false, isDownHold));

            // If the player died during the hold, no Wait is scheduled and the state stays Hold.
            if (m_PlayerDeadAction.isDied) { yield break; }
            _SetState(State.Wait);
        }

        // --- 各種メソッド ---

        private void UpdateDamagedHpThreshold()
        {
            // Rounds the damage taken up to the next multiple above it. For example, with maxHP
            // 100, hp 75 and m_DamageHp 20, damage is 25 and 25/20 = 1, so the threshold is
            // (1+1)*20 = 40. Damage of exactly 40 gives 60, never 40 again.
            int damagedHp = m_Hp_Status.maxHP - m_Hp_Status.hp;
            NextThresholdHp = (damagedHp / m_DamageHp + 1) * m_DamageHp;
        }

        protected override void SetupAll()
        {
            base.SetupAll();
            // At full HP this sets the first threshold to m_DamageHp.
            UpdateDamagedHpThreshold();

            //拘束待ち
            m_HoldArea.OnTriggerStay2DAsObservable()
                .Where(col => col.gameObject.layer == PLAYER_LAYER)
                .Where(_ => !m_PlayerControler.isBinded && !m_PlayerDeadAction.isDied)
                .Where(_ => m_State == State.HoldMove)
                .Subscribe(_ => 
                {
                    // Entering Hold leaves HoldMove and disables the hold area, so the state
                    // filter ignores later stay events and one contact starts one hold.
                    _SetState(State.Hold);
                })
                .AddTo(gameObject);

            //ダメージ検知
            m_DamagedAction.isDamagedUxProp
                .Where(isDamaged => isDamaged)
                .Where(_ => m_State == State.Walk || m_State == State.Wait || m_State == State.HoldMove)
                .Where(_ => m_Hp_Status.hp > 0)
                .Subscribe(_ => 
                {
                    // Only hits taken in Walk, Wait or HoldMove get here. With a threshold of 40,
                    // a hit from 65 to 55 hp makes damage 45, which flinches and moves the
                    // threshold to 60. A single hit crossing two multiples still flinches only
                    // once.
                    if (m_Hp_Status.maxHP - m_Hp_Status.hp >= NextThresholdHp)
                    {
                        _SetState(State.Damage);
                    }
                    UpdateDamagedHpThreshold();
                });

            //死亡検知
            m_DeadAction.isDiedUxProp
                .Where(isDead => isDead)
                .Subscribe(_ =>
                {
                    // Accepted from any state; _SetState stops whatever was running, including a
                    // hold or a flinch.
                    _SetState(State.Dead);
                });

            // Lifted by StartBattle or at the end of _OpWalk.
            m_DamagedAction.programableInvincibble = true;
        }
        
        public override void Awake()
        {
            base.Awake();
            m_AnimPlaySound = GetComponent<AnimPlaySound>();
            // Stays muted until StartOpWalk or StartBattle.
            m_AnimPlaySound.IsNoPlay = true;
            m_RootMoveAction = GetComponent<RootMoveAction>();
            m_Hp_Status = GetComponent<HP_Status>();
        }

        /// <summary>
        /// Forwards the event to outside subscribers of m_RatKingSubject; this class does not react
        /// to it itself.
        /// </summary>
        private void OnAppearDarkRabiane()
        {
            //AnimationEvent
            m_RatKingSubject.OnNext(SubjectValue.AppearDarkRabiane);
        }
    }
}
