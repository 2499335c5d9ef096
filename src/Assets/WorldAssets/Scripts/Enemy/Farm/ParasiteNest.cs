/*
 * Runs a stationary boss with two independent attack loops: one picks between attacks 1 and 2, the
 * other between attacks 3 and 4. Each loop keeps its own state field and coroutine handle, so the
 * two run side by side. A loop goes Init (random delay), a randomly chosen attack, Wait (random
 * delay), another attack, and so on, until Idle or End stops it. SetupAll wires damage, death and
 * shot-animation events through UniRx and keeps the nest invincible until StartInGame. On death
 * both loops stop and the nest's, then the pig's, death animations play while the player is held
 * still.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

using NORROVIO_Extension;
using UniRx;
using Sirenix.OdinInspector;

namespace Enemy.Farm{
	public class ParasiteNest : EnemyBase{
		/// <summary>
		/// Idle and End start no coroutine; setting either only stops that loop's current one.
		/// </summary>
		public enum State12{ Idle, Init, Attack1, Attack2, Wait, End }
		public enum State34{ Idle, Init, Attack3, Attack4, Wait, End }
		
		[LabelText("寄生体(Attack1)")] 
		public VillagerParasite m_VillagerParasiteToPlayer;

		[Title("全体情報")]
        [BoxGroup("攻撃1-2"), LabelText("初回攻撃前待機時間"), MinMaxSlider(0, 10, true)] 
		public Vector2 m_InitAttack12Interval;
        [LabelText("攻撃1と2のインターバル"), MinMaxSlider(0, 10, true)] 
		public Vector2 m_Attack12Interval;
        [BoxGroup("攻撃1-2"), LabelText("2の方に比重を置くか"), Range(0, 100)]
		public float m_Attack1Rate;
		[BoxGroup("攻撃1-2"), Title("攻撃1の情報"), LabelText("攻撃1の射出口")]
		public Animator[] m_AnimatorShot;

		[BoxGroup("攻撃1-2"), LabelText("攻撃1の射出アニメーション")]
		public string m_Animator1ShotName;

		[BoxGroup("攻撃1-2"), LabelText("1の固定時間")] 
		public float m_Attack1Time;

		[BoxGroup("攻撃1-2"), Title("攻撃2の情報"), LabelText("攻撃2の射出口"), InlineEditor(InlineEditorObjectFieldModes.Boxed)]
		public PNestMainBodyShooter m_Attack2Shooter;

        [Title("全体情報")]
		[BoxGroup("攻撃3-4"), LabelText("初回攻撃前待機時間"), MinMaxSlider(0, 10, true)] 
		public Vector2 m_InitAttack34Interval;
		[BoxGroup("攻撃3-4"), LabelText("攻撃3と4のインターバル"), MinMaxSlider(0, 10, true)] 
		public Vector2 m_Attack34Interval;
		[BoxGroup("攻撃3-4"), LabelText("4の方に比重を置くか"), Range(0, 100)]
		public float m_Attack3Rate;
		[BoxGroup("攻撃3-4"), LabelText("攻撃3の各射出間のインターバル")] 
		public float m_Attack3ShotInterval = 0.5f;
		[BoxGroup("攻撃3-4"), Title("攻撃3の情報"), LabelText("攻撃3の射出口"), InlineEditor(InlineEditorObjectFieldModes.Boxed)]
		public PNestGroundShooter m_Attack3Shooter;
		[BoxGroup("攻撃3-4"), LabelText("攻撃4の各射出間のインターバル")] 
		public float m_Attack4ShotInterval = 0.5f;
		[BoxGroup("攻撃3-4"), Title("攻撃4の情報"), LabelText("攻撃4の射出口"), InlineEditor(InlineEditorObjectFieldModes.Boxed)]
		public PNestGroundShooter m_Attack4Shooter;

		[LabelText("豚")]
		public Animator m_Pig;

		public bool IsEvent {get; private set;}
		public bool IsDied {get; private set; }

		/// <summary>
		/// Shooter numbers are 1-based; the order is reshuffled before each attack 1 or 2 so
		/// OutParasite fires them in a random order.
		/// </summary>
		int[] m_ShootIndexArray = {1, 2, 3, 4, 5};
		int m_Attack12Index;
		Coroutine m_12Coroutine;
		Coroutine m_34Coroutine;

		State12 m_State12;
		State34 m_State34;
		
		protected override void SetupAll () {
			base.SetupAll();

			// Damage plays on its own layer, so the layer-0 attack and wait animations, whose
			// progress the coroutines read, are not replaced.
			var subjectLayerIndex = m_Animator.GetLayerIndex("damage_layer");
			// サブジェクトレイヤーのダメージアニメーション
			m_DamagedAction.isDamagedUxProp.Where(isDamaged => isDamaged).Subscribe(
				_ => m_Animator.Play("damage", subjectLayerIndex, 0)
			).AddTo(gameObject);

			m_DeadAction.isDiedUxProp.Where(isDead => isDead).Subscribe(
				_ => _DeadAction()
			).AddTo(gameObject);

			// Each shot animator raises an OutParasite animation event; a parasite is spawned from
			// that animator toward the player's current position only while attack 1 is the state,
			// so events arriving after the state changes are dropped.
			foreach (var animator in m_AnimatorShot) {
				animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
					.Where(_=> m_State12 == State12.Attack1)
					.Where(eventName => eventName == "OutParasite")
					.Subscribe(_=> {
						CommonUtillity.OutParasite(
							m_VillagerParasiteToPlayer,
							animator.transform.position,
							m_PlayerBody.transform.position,
							transform.parent,
							m_Attack1Time,
							CommonUtillity.OutParasiteTurnType.None
						);
					})
					.AddTo(gameObject);
			}

			// Invincible from setup until StartInGame.
			m_DamagedAction.programableInvincibble = true;
			_SetState12(State12.Idle);
			_SetState34(State34.Idle);               
		}

		/// <summary>
		/// Starts both loops with their initial random delay and makes the nest damageable.
		/// </summary>
		public void StartInGame () {
			_SetState12(State12.Init);
			_SetState34(State34.Init);
			m_DamagedAction.programableInvincibble = false;
		}

		/// <summary>
		/// Plays the attack animation outside the loops; afterwards loop 1-2 is set to Idle, which
		/// stops it until Init is set again, while loop 3-4 is left running.
		/// </summary>
		public void EventAttack() {
			IsEvent = true;
			StartCoroutine(EventAttackCoroutine());
		}

		IEnumerator EventAttackCoroutine () {
			yield return StartCoroutine(_EventAttack2());
			_SetState12(State12.Idle);
			IsEvent = false;
		}

		void _DeadAction () {
			_SetState12(State12.End);
			_SetState34(State34.End);
			StartCoroutine(EndCoroutine());
		}

		IEnumerator EndCoroutine () {
			// Stops all shooters, hides the shot animators and freezes the player facing the nest
			// before the nest's death animation is awaited.
			m_Animator.Play("dead");

			m_Attack2Shooter.StopAllShooter();
			m_Attack3Shooter.StopAllShooter();
			m_Attack4Shooter.StopAllShooter();

			Array.ForEach(m_AnimatorShot, animator => animator.gameObject.SetActive(false));
			Finder.GetManager<SoundManager>().FadeOutBGM(2f);
			m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
			m_PlayerControler.GetComponent<MoveAction>().Move(0f);
			m_PlayerControler.GetComponent<DirectionHandler>().TurnToTarget(this.transform.position);
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

			m_Pig.Play("dead");
			yield return null;
			yield return new WaitWhile(() => m_Pig.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
			// Control goes back to the player only after the pig's death animation ends.
			m_PlayerControler.GetComponent<DelegatableControl>().delegated = false;

			IsDied = true;
		}

		void RandomSet12 () {
			// Attack 1 is chosen when a 0–100 roll exceeds m_Attack1Rate, so a larger rate favours
			// attack 2: at 30, attack 1 has about a 70% chance.
			_SetState12(m_Attack1Rate < UnityEngine.Random.value * 100f ? State12.Attack1 : State12.Attack2);
		}

		void RandomSet34 () {
			_SetState34(m_Attack3Rate < UnityEngine.Random.value * 100f ? State34.Attack3 : State34.Attack4);
		}

		void _SetState12 (State12 inState) {
			m_State12 = inState;
			// The previous coroutine is stopped even when this call comes from inside it, as at
			// the end of each attack; the new one is then started and stored.
			if (m_12Coroutine != null) {
				StopCoroutine(m_12Coroutine);
			}
			switch (m_State12) {
				case State12.Init:
					m_12Coroutine = StartCoroutine(_Wait(m_InitAttack12Interval, RandomSet12));
					break;
				case State12.Attack1:
					m_12Coroutine = StartCoroutine(_Attack1());
					break;
				case State12.Attack2:
					m_12Coroutine = StartCoroutine(_Attack2());
					break;
				case State12.Wait:
					m_12Coroutine = StartCoroutine(_Wait(m_Attack12Interval, RandomSet12));
					break;
			}
		}

		void _SetState34 (State34 inState) {
			m_State34 = inState;
			if (m_34Coroutine != null) {
				StopCoroutine(m_34Coroutine);
			}
			switch (m_State34) {
				case State34.Init:
					m_34Coroutine = StartCoroutine(_Wait(m_InitAttack34Interval, RandomSet34));
					break;
				case State34.Attack3:
					m_34Coroutine = StartCoroutine(_Attack3());
					break;
				case State34.Attack4:
					m_34Coroutine = StartCoroutine(_Attack4());
					break;
				case State34.Wait:
					m_34Coroutine = StartCoroutine(_Wait(m_Attack34Interval, RandomSet34));
					break;
			}
		}
		IEnumerator _Wait (Vector2 minMaxValue, Action action) {
			// Waits a random time between the vector's x and y, e.g. (2, 5) gives 2 to 5 seconds,
			// then calls the given picker to choose the next attack.
			yield return new WaitForSeconds(UnityEngine.Random.Range(minMaxValue.x, minMaxValue.y));
			action.Invoke();
		}
		IEnumerator _Attack1 () {
			// Ordering by fresh Guids shuffles the five numbers; the cursor restarts at 0 for this
			// attack.
			m_ShootIndexArray = m_ShootIndexArray.OrderBy(i => Guid.NewGuid()).ToArray();
			m_Attack12Index = 0;
			m_Animator.Play("attack");
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
			m_Animator.Play("wait");
			var isEndAnimation = false;
			// Polled each frame until no shot animator is still playing the shot state, so the
			// Wait delay starts only after every shot ends.
			while(! isEndAnimation) {
				isEndAnimation = true;
				foreach (var animator in m_AnimatorShot) {
					if (animator.GetCurrentAnimatorStateInfo(0).IsName(m_Animator1ShotName) && animator.IsStatePlaying(0) ) {
						isEndAnimation = false;
					}
				}
				yield return null;
			}

			_SetState12(State12.Wait);
		}

		/// <summary>
		/// Unlike attack 1, does not wait for any shots before entering Wait.
		/// </summary>
		IEnumerator _Attack2() {
			m_ShootIndexArray = m_ShootIndexArray.OrderBy(i => Guid.NewGuid()).ToArray();
			m_Attack12Index = 0;
			m_Animator.Play("attack");
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
			m_Animator.Play("wait");
			_SetState12(State12.Wait);
		}

		/// <summary>
		/// Same as attack 2 but changes no state; EventAttackCoroutine sets Idle afterwards.
		/// </summary>
		IEnumerator _EventAttack2() {
			m_ShootIndexArray = m_ShootIndexArray.OrderBy(i => Guid.NewGuid()).ToArray();
			m_Attack12Index = 0;
			m_Animator.Play("attack");
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
			m_Animator.Play("wait");
		}

		void OutParasite () {
			// During attack 1 the shot animators are used in array order, not the shuffled one;
			// any other state passes the shuffled number to the attack-2 shooter.
			if (m_State12 == State12.Attack1) {
				try {
					if (m_Attack12Index < m_AnimatorShot.Length) {
						m_AnimatorShot[m_Attack12Index].Play(m_Animator1ShotName, 0, 0);
					}
				} catch ( Exception e) {
					Debug.LogException(e);
				}
			} else {
				m_Attack2Shooter.OutParasite(m_ShootIndexArray[m_Attack12Index]);
			}
			// The cursor stops at the last slot: with {3,1,5,2,4}, calls give 3, 1, 5, 2, 4, then
			// 4 again.
			m_Attack12Index = Mathf.Min(m_ShootIndexArray.Length - 1, m_Attack12Index + 1);
		}
		IEnumerator _Attack3() {
			// Fires shooters 1 to Count in turn; the interval also follows the last shot, before
			// Wait begins.
			for (int i = 0; i < m_Attack3Shooter.Count; i++) {
				m_Attack3Shooter.OutParasite(i+1);
				yield return new WaitForSeconds(m_Attack3ShotInterval);
			}
			_SetState34(State34.Wait);
		}

		IEnumerator _Attack4() {
			for (int i = 0; i < m_Attack4Shooter.Count; i++) {
				m_Attack4Shooter.OutParasite(i+1);
				yield return new WaitForSeconds(m_Attack4ShotInterval);
			}
			_SetState34(State34.Wait);
		}
	}
}
