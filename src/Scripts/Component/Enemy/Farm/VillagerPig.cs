/*
 * Drives a farm enemy through a coroutine-based state machine: it sleeps until the player enters a
 * find area, plays a wake-up animation, then alternates between waiting a random time and walking
 * toward the player. Player contact with either attack area during Wait or Walk switches it to a
 * high or low attack, whose hitbox colliders are turned on and off by named animation events.
 * Every transition goes through _SetState, which first ends the running coroutine and both
 * hitboxes. SetupAll makes all subscriptions before it enters the first state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 該当クラス
/// </summary>
namespace Enemy.Farm
{
    public class VillagerPig : EnemyBase
    {
        #region //---定義---
        /// <summary>
        /// EventMode, PlayerDead and Dead start no coroutine, so nothing inside the loop leaves
        /// them; only UnSetEventMode or the death subscription changes state from there. Init is
        /// entered only from SetupAll, and WakeUp only from _Init.
        /// </summary>
        private enum State
        {
            EventMode,
            Init,
            WakeUp,
            Wait,
            Walk,
            HighAttack,
            LowAttack,
            Dead,
            PlayerDead,
        }
        #endregion
        #region //---field---
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("初期待機")]
        public string m_InitWaitStateName;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("初期起動")]
        public string m_WakeUpStateName;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("待機")]
        public string m_WaitStateName;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("歩行")]
        public string m_WalkStateName;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("上段攻撃")]
        public string m_HighAttackStateName;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("下段攻撃")]
        public string m_LowAttackStateName;

        /// <summary>
        /// x and y are the lower and upper bounds in seconds for the random pause in _Wait, limited
        /// by the slider to 0 through 10.
        /// </summary>
        [Sirenix.OdinInspector.BoxGroup("待機")]
        [Sirenix.OdinInspector.LabelText("待機時間")]
        [Sirenix.OdinInspector.MinMaxSlider(0, 10, ShowFields = true)]
        public Vector2 m_WaitTime;

        [Sirenix.OdinInspector.BoxGroup("コリジョン")]
        [Sirenix.OdinInspector.LabelText("起動エリア")]
        public Collider2D m_FindPlayerArea;
        [Sirenix.OdinInspector.BoxGroup("コリジョン")]
        [Sirenix.OdinInspector.LabelText("上段攻撃エリア")]
        public Collider2D m_HighAttackArea;
        [Sirenix.OdinInspector.BoxGroup("コリジョン")]
        [Sirenix.OdinInspector.LabelText("下段攻撃エリア")]
        public Collider2D m_LowAttackArea;

        [Sirenix.OdinInspector.BoxGroup("コリジョン")]
        [Sirenix.OdinInspector.LabelText("上段攻撃")]
        public Collider2D m_HighAttackCol;
        [Sirenix.OdinInspector.BoxGroup("コリジョン")]
        [Sirenix.OdinInspector.LabelText("下段攻撃")]
        public Collider2D m_LowAttackCol;

        /// <summary>
        /// These strings are matched exactly against event names emitted by the animator's
        /// VariousAnimEvent; if an animation event is renamed without updating them, the matching
        /// collider switch never fires.
        /// </summary>
        [Sirenix.OdinInspector.BoxGroup("攻撃")]
        [Sirenix.OdinInspector.LabelText("上段攻撃有効化")]
        public string m_HighEnableVAEName = "HighEnable";
        [Sirenix.OdinInspector.BoxGroup("攻撃")]
        [Sirenix.OdinInspector.LabelText("上段攻撃無効化")]
        public string m_HighDisableVAEName = "HighDisable";
        [Sirenix.OdinInspector.BoxGroup("攻撃")]
        [Sirenix.OdinInspector.LabelText("下段攻撃有効化")]
        public string m_LowEnableVAEName = "LowEnable";
        [Sirenix.OdinInspector.BoxGroup("攻撃")]
        [Sirenix.OdinInspector.LabelText("下段攻撃無効化")]
        public string m_LowDisableVAEName = "LowDisable";

        [Sirenix.OdinInspector.BoxGroup("GameOver用")]
        [Sirenix.OdinInspector.LabelText("ゲームオーバーモード")]
        public bool m_IsGameOverMode = false;
        [Sirenix.OdinInspector.BoxGroup("GameOver用")]
        [Sirenix.OdinInspector.ShowIf("m_IsGameOverMode", true)]
        [Sirenix.OdinInspector.LabelText("接したらゲームオーバー")]
        public Collider2D m_GameOverCol;

        /// <summary>
        /// Read by the attack-area filters and written only in _SetState; until SetupAll sets a
        /// state it holds the enum default, EventMode.
        /// </summary>
        State m_State;
        #endregion
        #region //---method---
        //--------------------------------------
        // 初期化
        //--------------------------------------
        protected override void SetupAll()
        {
            base.SetupAll();
            m_RigidbodyControler.m_HandleDirection = false;

            //死亡監視
            m_DeadAction.isDiedUxProp.Where(isDead => isDead).Subscribe(_ => {
                _SetState(State.Dead);
            }).AddTo(gameObject);

            //アニメーションイベント拾う
            var vae = m_Animator.GetComponent<VariousAnimEvent>();

            // Each of the four subscriptions filters the same event stream for one name, so one
            // event toggles one collider; AddTo ties each subscription's lifetime to this
            // GameObject.
            vae.vaeStringFuncProp.Where(eventName => eventName == m_HighEnableVAEName).Subscribe(_ => {
                m_HighAttackCol.enabled = true;
            }).AddTo(gameObject);
            vae.vaeStringFuncProp.Where(eventName => eventName == m_HighDisableVAEName).Subscribe(_ => {
                m_HighAttackCol.enabled = false;
            }).AddTo(gameObject);
            vae.vaeStringFuncProp.Where(eventName => eventName == m_LowEnableVAEName).Subscribe(_ => {
                m_LowAttackCol.enabled = true;
            }).AddTo(gameObject);
            vae.vaeStringFuncProp.Where(eventName => eventName == m_LowDisableVAEName).Subscribe(_ => {
                m_LowAttackCol.enabled = false;
            }).AddTo(gameObject);

            //上段攻撃エリアが入ったかチェック
            m_HighAttackArea.OnTriggerStay2DAsObservable()
                .Where(col => col.gameObject.layer == PLAYER_LAYER)
                .Where(_ => m_State == State.Wait || m_State == State.Walk)
                .Subscribe(_ => {
                    // OnTriggerStay2D reports on every physics step while the player overlaps, but
                    // the Wait/Walk filter lets only the first report through, since entering an
                    // attack changes m_State. If both areas overlap, whichever trigger reports
                    // first wins, because the state check then fails for the other.
                    _SetState(State.HighAttack);
                }).AddTo(gameObject);

            //下段攻撃エリアが入ったかチェック
            m_LowAttackArea.OnTriggerStay2DAsObservable()
                .Where(col => col.gameObject.layer == PLAYER_LAYER)
                .Where(_ => m_State == State.Wait || m_State == State.Walk)
                .Subscribe(_ => {
                    _SetState(State.LowAttack);
                }).AddTo(gameObject);

            // Game-over mode idles in EventMode until UnSetEventMode is called; otherwise the
            // normal sleep-and-wake sequence begins.
            if (m_IsGameOverMode) {
                _SetState(State.EventMode);
            } else {
                _SetState(State.Init);
            }
        }
        /// <summary>
        /// イベントモード解除
        /// </summary>
        public void UnSetEventMode()
        {
            // Skips Init, WakeUp and Wait and starts walking toward the player at once; it can be
            // called from any state, including Dead.
            _SetState(State.Walk);
        }
        /// <summary>
        /// 状態管理
        /// </summary>
        /// <param name="inState"></param>
        void _SetState(State inState)
        {
            // Stopping every coroutine on this component first keeps one state coroutine at a
            // time, because each state coroutine ends by calling _SetState itself. Turning both
            // hitboxes off keeps an attack interrupted before its disable event from leaving a
            // collider enabled.
            StopAllCoroutines();
            m_HighAttackCol.enabled = false;
            m_LowAttackCol.enabled = false;
            m_State = inState;

            switch (inState) {
                //初期起動待機
                case State.Init:
                    StartCoroutine(_Init());
                    break;
                //起動
                case State.WakeUp:
                    StartCoroutine(_WakeUp());
                    break;
                //待機
                case State.Wait:
                    StartCoroutine(_Wait());
                    break;
                //歩行
                case State.Walk:
                    StartCoroutine(_Walk());
                    break;
                //上段
                case State.HighAttack:
                    StartCoroutine(_HighAttack());
                    break;
                //下段
                case State.LowAttack:
                    StartCoroutine(_LowAttack());
                    break;
                //プレイヤー死亡
                case State.PlayerDead:
                    // PlayerDead only plays the wait animation and starts nothing, so the enemy
                    // idles there.
                    m_Animator.Play(m_WaitStateName, 0, 0);
                    break;
                //死亡
                case State.Dead:
                    // Nothing more is needed; the coroutine stop and hitbox reset above already
                    // halt the behaviour.
                    break;
            }
        }
        IEnumerator _Init()
        {
            m_Animator.Play(m_InitWaitStateName, 0, 0);

            // Polled every frame; IsTouching needs actual contact between the find area and the
            // player's body collider.
            yield return new UnityEngine.WaitUntil(() => {
                return m_FindPlayerArea.IsTouching(m_PlayerBody);
            });
            _SetState(State.WakeUp);
        }
        IEnumerator _WakeUp()
        {
            m_Animator.Play(m_WakeUpStateName, 0, 0);

            // Waiting one frame lets the Animator switch to the state just played, so
            // normalizedTime is read from the new state and not the previous one; the wait then
            // ends after one full play-through, at normalizedTime 1.
            yield return null;
            yield return new WaitWhile(() => {
                return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
            });

            _SetState(State.Wait);
        }
        IEnumerator _Wait()
        {
            m_Animator.Play(m_WaitStateName, 0, 0);

            // Unity's float Random.Range includes both ends; with m_WaitTime (1, 3) the pause lies
            // between 1 and 3 seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(m_WaitTime.x, m_WaitTime.y));

            State nextState = State.Walk;
            // Later checks override earlier ones, so the priority is PlayerDead, then HighAttack,
            // then LowAttack, then Walk; e.g. a player touching both attack areas gets the high
            // attack, and a dead player gets none.
            if (m_LowAttackArea.IsTouching(m_PlayerBody)) {
                nextState = State.LowAttack;
            }
            if (m_HighAttackArea.IsTouching(m_PlayerBody)) {
                nextState = State.HighAttack;
            }

            if (m_PlayerDeadAction.isDied) {
                nextState = State.PlayerDead;
            }
            _SetState(nextState);
        }
        IEnumerator _Walk()
        {
            m_Animator.Play(m_WalkStateName, 0, 0);
            // Facing is set once when the walk starts and is not updated during the walk
            // animation.
            m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);

            yield return null;
            yield return new WaitWhile(() => {
                return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
            });

            // A walk lasts one play-through of the walk animation, then returns to Wait, which
            // checks the attack areas again.
            _SetState(State.Wait);
        }
        IEnumerator _HighAttack()
        {
            m_Animator.Play(m_HighAttackStateName, 0, 0);

            // Same one-frame delay and full play-through wait as in _WakeUp, here and in
            // _LowAttack.
            yield return null;

            yield return new WaitWhile(() => {
                return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
            });

            _SetState(State.Wait);
        }
        IEnumerator _LowAttack()
        {
            m_Animator.Play(m_LowAttackStateName, 0, 0);

            yield return null;

            yield return new WaitWhile(() => {
                return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
            });

            _SetState(State.Wait);
        }
        #endregion
    }
}
