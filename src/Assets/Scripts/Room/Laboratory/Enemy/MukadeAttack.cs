/*
 * Grab attack run as a small state machine. Attack() runs setup and plays the attack animation,
 * ending in End once the clip finishes. If, while still in Attack, the player stays in the enabled
 * hold area unbound and alive, it switches to Hold. Hold runs the shared hold routine, plays the
 * cancel animation and then ends. IsEnd lets callers poll for completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using NORROVIO;
using NORROVIO.AnimationSupport;
using NORROVIO.AnimationSupport.Function;
using DG.Tweening;

namespace Enemy.Laboratory
{
    public class MukadeAttack : EnemyBase
    {
        [BoxGroup("アニメーション")]
        [LabelText("攻撃開始")]
        public string m_StateNameHoldStart = "mukade_attack";
        [BoxGroup("アニメーション")]
        [LabelText("攻撃失敗")]
        public string m_StateNameHoldCancel = "mukade_attack_hold_cancel";

        public bool IsEnd { get { return m_State == State.End; } }

        [BoxGroup("拘束",showLabel:false)]
        [LabelText("拘束場所")]
        public Collider2D m_HoldArea;
        [BoxGroup("拘束", showLabel: false)]
        [LabelText("拘束パラメータ")]
        public HoldData m_HoldData;

        private State m_State = State.Attack;

        private enum State
        {
            Attack,
            Hold,
            End,
        }


        /// <summary>
        /// 拘束モード開始
        /// </summary>
        public void Attack()
        {
            Setup();
            _SetState(State.Attack);
        }

        /// <summary>
        /// Each transition stops running coroutines and disables the hold area before starting the
        /// new state's coroutine; End starts none. Each coroutine ends by calling this, except
        /// _Hold when the player has died.
        /// </summary>
        void _SetState(State inState,int argument = 0)
        {
            StopAllCoroutines();
            _ResetAll();
            m_State = inState;

            switch (inState)
            {
                case State.Attack:
                    StartCoroutine(_Attack());
                    break;
                case State.Hold:
                    StartCoroutine(_Hold());
                    break;
            }
        }

        void _ResetAll()
        {
            m_HoldArea.enabled = false;
        }

        IEnumerator _Hold()
        {
            yield return StartCoroutine(CommonHold(m_HoldData));

            //死亡したら何もしない
            if (m_PlayerDeadAction.isDied)
            {
                yield break;
            }

            m_Animator.Play(m_StateNameHoldCancel, 0, 0.0f);

            yield return null;

            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);


            _SetState(State.End);
        }

        IEnumerator _Attack()
        {
            m_Animator.Play(m_StateNameHoldStart, 0, 0.0f);

            // Skipping one frame lets the state info report the newly played clip. The wait then
            // lasts until one full play-through, normalizedTime 1.
            yield return null;

            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            _SetState(State.End);
        }

        protected override void SetupAll()
        {
            base.SetupAll();

            m_HoldArea.enabled = false;

            m_HoldArea.OnTriggerStay2DAsObservable().Where(col => col.gameObject.layer == PLAYER_LAYER)
                .Where(_ => m_PlayerControler.isBinded == false && m_PlayerDeadAction.isDied == false)
                .Where(_ => m_State == State.Attack)
                .Subscribe(_ =>
            {
                _SetState(State.Hold);
            }).AddTo(this.gameObject);
        }

        /// <summary>
        /// These toggle the hold trigger, which starts disabled and is switched off again on every
        /// state change.
        /// </summary>
        void MukadeAttackHoldAreaON()
        {
            m_HoldArea.enabled = true;
        }

        void MukadeAttackHoldAreaOff()
        {
            m_HoldArea.enabled = false;
        }
    }
}
