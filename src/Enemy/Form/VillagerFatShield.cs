/*
 * Runs the shielded fat villager enemy as a coroutine state machine that alternates random waits
 * with single walk cycles and attacks when the player touches the attack area. Update counts down
 * an attack cooldown and starts Attack only from Wait or Walk once the cooldown has run out. While
 * the shield exists, nonzero hits on it send the enemy into Damage, and the body's damage flag
 * stays changed. When the shield's DeadAction fires, the shield object is destroyed, and the
 * no-shield animations and body damage take over.
 */
using Doozy.Engine.Extensions;
using Enemy.Farm;
using Sirenix.OdinInspector;
using System.Collections;
using UniRx;
using UnityEngine;

namespace Enemy.Farm
{
	/// <summary>
	/// 敵の杖持ちの農民(盾あり)
	/// </summary>
	public class VillagerFatShield : EnemyBase
	{
		/// <summary> ステート </summary>  
		private enum State
		{
			Wait,
			Walk,
			Attack,
			Damage,
			Guard,
			ShieldLost,
		}

		[BoxGroup("アニメーション")][LabelText("待機")] public string m_WaitStateName;
		[BoxGroup("アニメーション")][LabelText("待機(シールドなし)")] public string m_NoShieldWaitStateName;
		[BoxGroup("アニメーション")][LabelText("歩行")] public string m_WalkStateName;
		[BoxGroup("アニメーション")][LabelText("歩行(シールドなし)")] public string m_NoShieldWalkStateName;
		[BoxGroup("アニメーション")][LabelText("攻撃")] public string m_AttackStateName;
		[BoxGroup("アニメーション")][LabelText("攻撃(シールドなし)")] public string m_NoShieldAttackStateName;
		[BoxGroup("アニメーション")][LabelText("ダメージ")] public string m_DamageStateName;
		[BoxGroup("アニメーション")][LabelText("防御")] public string m_GuardStateName;
		[BoxGroup("アニメーション")][LabelText("シール喪失")] public string m_ShieldLostStateName;
		[LabelText("攻撃範囲")] public Collider2D m_AttackArea;
		[LabelText("攻撃")] public Collider2D m_AttackCollider;
		[LabelText("待機時間")][MinMaxSlider(0F, 10F, ShowFields = true)] public Vector2 m_WaitTime;
		[LabelText("インターバルタイム")][MinMaxSlider(0F, 10F, ShowFields = true)] public Vector2 m_IntervalTime;
		/// <summary>
		/// The shield's object is destroyed in _ShieldLost, which also disposes the subscriptions
		/// attached to it with AddTo.
		/// </summary>
		[LabelText("盾のタメージ処理")] public DamagedAction m_ShieldDamageAction;
		DeadAction m_ShieldDeadAction;
		[LabelText("本体のダメージ処理")] public DamagedAction m_BodyDamageAction;

		/// <summary> 盾持っているか </summary>  
		bool m_HasShield;
		/// <summary>
		/// Attack cooldown in seconds. It starts at zero, so the first attack needs no wait, and it
		/// keeps falling below zero until the next finished attack sets it again.
		/// </summary>
		float m_IntervalTimer;
		/// <summary> ステート </summary>  
		State m_State = State.Wait;
		RootMoveAction m_RootMoveAction;

		/// <summary>開始</summary>
		protected override void SetupAll()
		{
			base.SetupAll();
			m_RootMoveAction = GetComponent<RootMoveAction>();
			m_RootMoveAction.IsActiveRootMove = true;

			m_HasShield = true;

			// Animation events switch the hitbox on and off during the swing. They are ignored
			// outside Attack, and _SetState clears the hitbox on every exit.
			m_Animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
				.Where(_ => m_State == State.Attack)
				.Where(eventName => eventName == "atk_on")
				.Subscribe(_ => m_AttackCollider.enabled = true)
				.AddTo(this.gameObject);
			m_Animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
				.Where(_ => m_State == State.Attack)
				.Where(eventName => eventName == "atk_off")
				.Subscribe(_ => m_AttackCollider.enabled = false)
				.AddTo(this.gameObject);
			//被ダメージ処理
			m_ShieldDamageAction.isDamagedUxProp
				.Where(isDamaged => isDamaged)
				.Where(_ => !Mathf.Approximately(m_ShieldDamageAction.LatestDamageValue, 0.0F))
				.Subscribe(_ => _SetState(State.Damage))
				.AddTo(m_ShieldDamageAction.gameObject);
			//本体無効
			m_BodyDamageAction.invalidDamageFlag = 3;
			//死亡処理
			m_ShieldDeadAction = m_ShieldDamageAction.GetComponent<DeadAction>();
			// When the shield dies, the enemy goes to ShieldLost. Earlier, nonzero shield hits
			// interrupt any state, an attack included, with Damage, whose animation does not
			// depend on the shield.
			m_ShieldDeadAction.isDiedUxProp
				.Where(isDead => isDead)
				.Subscribe(_ => _SetState(State.ShieldLost))
				.AddTo(m_ShieldDeadAction.gameObject);

			//開始
			_SetState(State.Wait);
		}

		public override void Update()
		{
			base.Update();
			// Until the base class reports setup complete, neither the cooldown nor the attack
			// check runs.
			if(!IsSetupComplete)
			{
				return;
			}

			//攻撃インターバル
			m_IntervalTimer -= Time.deltaTime;
			// For example, a cooldown of 2.0 seconds at 60 frames per second drops by about 0.0167
			// per frame, so roughly 120 frames pass before the attack area is checked.
			if(m_IntervalTimer > 0.0F)
			{
				return;
			}
			//攻撃可能距離に移動
			if(m_AttackArea.IsTouching(m_PlayerBody))
			{
				// Damage, ShieldLost or an attack already in progress are never cut short by this
				// check.
				if(m_State == State.Wait || m_State == State.Walk)
				{
					_SetState(State.Attack);
				}
			}
		}

		/// <summary> ステートを変更する </summary>  
		/// <param name="inState"> 設定ステート </param>  
		void _SetState(State inState)
		{
			//全てのコルーチンを停止
			StopAllCoroutines();

			m_AttackCollider.enabled = false;

			m_State = inState;
			switch (inState)
			{
				case State.Wait: StartCoroutine(_Wait()); break;
				case State.Walk: StartCoroutine(_Walk()); break;
				case State.Attack: StartCoroutine(_Attack()); break;
				case State.Damage: StartCoroutine(_Damage()); break;
				case State.Guard: StartCoroutine(_Guard()); break;
				case State.ShieldLost: StartCoroutine(_ShieldLost()); break;
			}
		}

		IEnumerator _Wait()
		{
			// m_HasShield selects the shield or no-shield variant; it changes only in _ShieldLost.
			m_Animator.Play(m_HasShield ? m_WaitStateName : m_NoShieldWaitStateName, 0, 0.0F);
			yield return new WaitForSeconds(Random.Range(m_WaitTime.x, m_WaitTime.y));
			_SetState(State.Walk);
		}

		IEnumerator _Walk()
		{
			m_Animator.Play(m_HasShield ? m_WalkStateName : m_NoShieldWalkStateName, 0, 0.0F);
			// Waits one frame so the Animator reports the newly played state before normalizedTime
			// is read.
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);
			_SetState(State.Wait);
		}

		IEnumerator _Attack()
		{
			m_Animator.Play(m_HasShield ? m_AttackStateName : m_NoShieldAttackStateName, 0, 0.0F);
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);
			// The cooldown is set only when the swing completes. An attack cut short by Damage
			// leaves the old, already expired timer, so the next attack can start as soon as the
			// enemy is back in Wait or Walk.
			m_IntervalTimer = Random.Range(m_IntervalTime.x, m_IntervalTime.y);
			_SetState(State.Wait);
		}

		IEnumerator _Damage()
		{
			m_Animator.Play(m_DamageStateName, 0, 0.0F);
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);
			_SetState(State.Wait);
		}

		IEnumerator _Guard()
		{
			m_Animator.Play(m_GuardStateName, 0, 0.0F);
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);
			_SetState(State.Wait);
		}

		IEnumerator _ShieldLost()
		{
			// The shield stays in place until the loss animation has fully played.
			m_Animator.Play(m_ShieldLostStateName, 0, 0.0F);
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);

			//盾消失
			Destroy(m_ShieldDamageAction.gameObject);
			// From here on, every Wait, Walk and Attack picks the no-shield animation.
			m_HasShield = false;
			//本体有効
			m_BodyDamageAction.invalidDamageFlag = 0;
			//再度待機状態へ
			_SetState(State.Wait);
		}
	}
}
