/*
 * Runs a boss made of a body, two arms and a weak point that stays hidden at first, as a state
 * machine driven by Update and coroutines. StartBattle or DisplayWait puts it in TwoHand. Once an
 * arm dies, _AppearWeek stops the surviving arm and shows the weak point until its HP falls to a
 * threshold. It then either hides the weak point and hands over to the surviving arm in OneHand,
 * or, at zero HP, runs _Dead. _SetState stops every coroutine on this component first, so at most
 * one state coroutine of this class runs at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Assertions;
using NORROVIO_Extension;
using UniRx;
using Sirenix.OdinInspector;

namespace Enemy.Farm{
    public class BigPigBody:EnemyBase{

        /// <summary>
        /// StartEvent, TwoHand and OneHand start nothing; Update polls the arms in TwoHand and
        /// OneHand, while AppearWeek and Dead each start a coroutine in _SetState.
        /// </summary>
        public enum State {
            StartEvent,
            TwoHand,
            AppearWeek,
            OneHand,
            Dead,
        }

        /// <summary>
        /// State names played on the body's m_Animator, layer 0; the wait state is played at battle
        /// start, after the weak point leaves, and by DisplayWait.
        /// </summary>
        [BoxGroup("本体アニメ"),LabelText("待機")] 
        public string m_WeekPointWaitState;
        [BoxGroup("本体アニメ"),LabelText("弱点登場")] 
        public string m_WeekPointInState;
        [BoxGroup("本体アニメ"),LabelText("弱点退場")] 
        public string m_WeekPointOutState;
        [BoxGroup("本体アニメ"),LabelText("死亡")]
        public string m_DeadState;

        /// <summary>
        /// State names played on the weak point's own Animator, fetched in SetupAll.
        /// </summary>
        [BoxGroup("弱点アニメ"),LabelText("登場")] 
        public string m_WeekPointWeekPointInState;
        [BoxGroup("弱点アニメ"),LabelText("待機")] 
        public string m_WeekPointWeekPointWaitState;
        [BoxGroup("弱点アニメ"),LabelText("退場")]    
        public string m_WeekPointWeekPointOutState;

        [LabelText("左手")]
        public BigPigArm m_BigPigArmL;
        [LabelText("右手")]
        public BigPigArm m_BigPigArmR;
        [LabelText("本体弱点")]
        public GameObject m_WeekPoint;

        State m_State;
        /// <summary>
        /// HP of the weak point, not of the body; both the retreat threshold and death are judged
        /// from it.
        /// </summary>
        HP_Status m_Hp_Status;
        Animator m_WeekPointAnimator;
        DamagedAnimation m_WeekPointDamageAnimation;
        DamagedAction m_WeekPointDamageAction;
        Collider2D m_WeekPointCollider;

        public bool IsDeadEnd { get; private set; }

        protected override void SetupAll () {
            base.SetupAll();
            // Components are cached before the weak point is deactivated, because it stays hidden
            // until _AppearWeek; the collider is searched for among its children too.
            m_Hp_Status = m_WeekPoint.GetComponent<HP_Status>();
            m_WeekPointAnimator = m_WeekPoint.GetComponent<Animator>();
            m_WeekPointCollider = m_WeekPoint.GetComponentInChildren<Collider2D>();
            m_WeekPointDamageAction = m_WeekPoint.GetComponent<DamagedAction>();
            m_WeekPointDamageAnimation = m_WeekPoint.GetComponent<DamagedAnimation>();
            m_WeekPoint.SetActive(false);

            m_BigPigArmL.Setup();
            m_BigPigArmR.Setup();

            _SetState(State.StartEvent);
        }  
        /// <summary>
        /// Begins the fight: both arms start their first attack pattern, and TwoHand lets Update
        /// watch for the first arm to die.
        /// </summary>
        public void StartBattle () {
            m_Animator.Play(m_WeekPointWaitState, 0, 0.0f);
            m_BigPigArmL.StartFirstAttack();
            m_BigPigArmR.StartFirstAttack();
            _SetState(State.TwoHand);
        }

        /// <summary>
        /// Same body and state setup as StartBattle, but the arms get DisplayWait instead of an
        /// attack.
        /// </summary>
        public void DisplayWait () {
            m_Animator.Play(m_WeekPointWaitState, 0, 0.0f);
            m_BigPigArmL.DisplayWait();
            m_BigPigArmR.DisplayWait();
            _SetState(State.TwoHand);
        }

        void _SetState (State inState) {
            // Also stops the coroutine that is calling this, so any code after a _SetState call
            // inside a coroutine must not rely on running on.
            StopAllCoroutines();
            m_State = inState;
            switch (inState) {
                case State.AppearWeek:
                    StartCoroutine(_AppearWeek());
                    break;
                case State.Dead:
                    StartCoroutine(_Dead());
                    break;
            }
        }
        public override void Update() {
            base.Update();
            switch (m_State) {
                case State.TwoHand:
                    // One dead arm is enough; if both die in the same frame, _AppearWeek finds no
                    // living arm and sets no retreat threshold.
                    if (m_BigPigArmL.IsDead || m_BigPigArmR.IsDead) {
                        _SetState(State.AppearWeek);
                    }
                    break;
                case State.OneHand:
                    // Reached after the weak point has retreated once; when the last arm dies, the
                    // weak point comes back with a threshold of zero.
                    if (m_BigPigArmL.IsDead && m_BigPigArmR.IsDead) {
                        _SetState(State.AppearWeek);
                    }
                    break;
            }
        }

        IEnumerator _AppearWeek () {
            // isNew stays true only when both arms are dead on entry; then achieveHp stays 0 and
            // the weak point must be killed outright.
            var isNew = true;
            if (!m_BigPigArmL.IsDead) {
                isNew = false;
                m_BigPigArmL.StopAttack();
            }

            if (!m_BigPigArmR.IsDead) {
                isNew = false;
                m_BigPigArmR.StopAttack();
            }

            var achieveHp = 0f;
            if (!isNew) {
                // Lerp at 0.5 is half of max HP: with maxHP 200 the weak point retreats once its
                // HP is 100 or lower.
                achieveHp = Mathf.Lerp(0f, m_Hp_Status.maxHP, 0.5f);
            }            

            m_Animator.Play(m_WeekPointInState, 0, 0.0f);
            // The one-frame yield lets the Animator enter the newly played state before
            // normalizedTime is read; without it the previous state's time could end the wait at
            // once.
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            m_WeekPoint.SetActive(true);
            m_WeekPointAnimator.Play(m_WeekPointWeekPointInState, 0, 0.0f);
            // The collider stays off during the entrance animation and is enabled only with the
            // wait animation, when damage is also allowed.
            m_WeekPointCollider.enabled= false;
            yield return null;
            yield return new WaitWhile(() => m_WeekPointAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            m_WeekPointAnimator.Play(m_WeekPointWeekPointWaitState, 0, 0.0f);
            m_WeekPointCollider.enabled = true;
            m_WeekPointDamageAction.programableInvincibble = false;
            yield return null;
            yield return new WaitUntil(()=>
                Mathf.Approximately(m_Hp_Status.hp, 0f) || m_Hp_Status.hp <= achieveHp);
            // Invincibility and a disabled collider stop further hits, so HP stays at the
            // threshold or just below it; then the damage reaction and the return to the wait
            // animation are awaited before deciding.
            m_WeekPointDamageAction.programableInvincibble = true;
            m_WeekPointCollider.enabled = false;
            yield return new WaitWhile(()=>
                m_WeekPointDamageAction.isDamaged);
            yield return new WaitUntil(()=>
                m_WeekPointAnimator.GetCurrentAnimatorStateInfo(0).IsName (m_WeekPointWeekPointWaitState)
            );

            // Death is checked against 0, not achieveHp, so a weak point that only reached half HP
            // retreats instead.
            if (Mathf.Approximately(m_Hp_Status.hp, 0f) || m_Hp_Status.hp <= 0) {
                _SetState(State.Dead);
                yield break;
            }

            m_WeekPointAnimator.Play(m_WeekPointWeekPointOutState, 0, 0.0f);
            yield return null;
            yield return new WaitWhile(() => m_WeekPointAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            m_Animator.Play(m_WeekPointOutState, 0, 0.0f);
            m_WeekPoint.SetActive(false);
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            m_Animator.Play(m_WeekPointWaitState, 0, 0.0f);
            // Only the first living arm found is restarted, with its second attack pattern.
            if (!m_BigPigArmL.IsDead) {
                m_BigPigArmL.StartSecondAttack();
            } else if (!m_BigPigArmR.IsDead) {
                m_BigPigArmR.StartSecondAttack();
            }

            _SetState(State.OneHand);
        }

        IEnumerator _Dead () {
            // Player input is handed over here and is not given back in this class.
            m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
            m_Animator.Play(m_DeadState, 0, 0.0f);
            m_WeekPointAnimator.Play(m_WeekPointWeekPointOutState, 0, 0.0f);
            Finder.GetManager<SoundManager>().FadeOutBGM(2f);
            yield return null;
            // The weak point's exit animation is awaited before it is hidden, then the body's
            // death animation.
            yield return new WaitWhile(()=> m_WeekPointAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            m_WeekPoint.SetActive(false);
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            // Set only after both death animations have finished.
            IsDeadEnd = true;
        }
    }
}
