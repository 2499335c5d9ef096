/*
 * Drives the fat villager enemy as a coroutine state machine: it idles until the player enters a
 * detection area, then alternates random-length waits with single walk cycles toward the player.
 * Every transition goes through _SetState, which stops all running coroutines, disables the attack
 * hitbox and starts the new state's coroutine, so only one state routine runs at a time.
 * Subscriptions made in SetupAll move it into the jump tackle when the player stays in the jump
 * area during Wait, into the airborne jump when the attack animation fires the named event, and
 * into the dead or player-dead states.
 */
using Doozy.Engine.Extensions;
using Enemy.Farm;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Enemy.Farm
{
	/// <summary>
	/// 敵：農場　太った村人
	/// </summary>
	public class VillagerFat : EnemyBase
	{
		/// <summary> ステート </summary>  
		private enum State
		{
			/// <summary>
			/// Initial state, because it is the enum default; left only when the player touches the
			/// detection area.
			/// </summary>
			Stay,
			Wait,
			Walk,
			JumpTackleInit,
			Jump,
			Dead,
			/// <summary>
			/// Has no coroutine, so entering it only stops all activity and leaves the enemy in its
			/// current animation.
			/// </summary>
			PlayerDead,
		}

		[BoxGroup("コリジョン")][LabelText("移動開始エリア")] public Collider2D m_FindPlayerArea;
		[BoxGroup("コリジョン")][LabelText("ジャンプ攻撃エリア")] public Collider2D m_JumpAttackArea;
		[BoxGroup("コリジョン")][LabelText("攻撃コリジョン")] public Collider2D m_AttackCol;
		[BoxGroup("アニメーション")][LabelText("待機")] public string m_WaitStateName;
		[BoxGroup("アニメーション")][LabelText("歩行")] public string m_WalkStateName;
		[BoxGroup("アニメーション")][LabelText("逆歩行")] public string m_InverseWalkStateName;
		[BoxGroup("アニメーション")][LabelText("攻撃")] public string m_AttackStateName;
		[BoxGroup("アニメーション")][LabelText("攻撃着地")] public string m_AttackLandingStateName;
		[BoxGroup("待機")][LabelText("待機時間")][MinMaxSlider(0F, 10F, ShowFields = true)] public Vector2 m_WaitTime;
		[LabelText("攻撃インターバル")][MinMaxSlider(0F, 10F, ShowFields = true)] public Vector2 m_AttackInterval;
		/// <summary>
		/// Number of reverse-walk cycles played before the attack animation; zero goes straight to
		/// the attack.
		/// </summary>
		[BoxGroup("ジャンプ攻撃")][LabelText("バックアニメ回数")] public int m_BackAnimCount = 2;
		[BoxGroup("ジャンプ攻撃")][LabelText("トリガー")] public string m_JumpVAEName = "jump";
		[BoxGroup("ジャンプ攻撃")][LabelText("初期速度")] public float m_JumpInitSpeed = 2F;
		[BoxGroup("ジャンプ攻撃")][LabelText("押しっぱなし速度")] public float m_JumpSustainSpeed = 2F;
		[BoxGroup("ジャンプ攻撃")][LabelText("横移動速度")] public float m_JumpAxis = 1.4F;

		/// <summary> ステート </summary>  
		State m_State = default;
		JumpAction m_JumpAction;
		RootMoveAction m_RootMoveAction;

		/// <summary>開始</summary>
		protected override void SetupAll()
		{
			base.SetupAll();

			//方向固定
			m_RigidbodyControler.m_HandleDirection = false;
			//参照設定
			m_JumpAction = GetComponent<JumpAction>();
			m_RootMoveAction = GetComponent<RootMoveAction>();

			//死亡
			m_DeadAction.isDiedUxProp
				.Where(isDead => isDead)
				.Subscribe(_ => _SetState(State.Dead))
				.AddTo(this.gameObject);
			//ジャンプタックルへの更新
			m_JumpAttackArea
				.OnTriggerStay2DAsObservable()
				.Where(col => col.gameObject.layer == PLAYER_LAYER)
				.Where(_ => m_State == State.Wait)
				.Subscribe(_ => _SetState(State.JumpTackleInit))
				.AddTo(this.gameObject);
			//ジャンププレイヤーに向かってジャンプ
			m_Animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
				.Where(_ => m_State == State.JumpTackleInit)
				.Where(eventName => eventName == m_JumpVAEName)
				.Subscribe(_ => _SetState(State.Jump))
				.AddTo(this.gameObject);
			//プレイヤー死亡同調
			m_PlayerDeadAction.isDiedUxProp
				.Where(isDead => isDead)
				.Subscribe(_ => _SetState(State.PlayerDead))
				.AddTo(this.gameObject);

			//停止から開始
			_SetState(State.Stay);
		}

		/// <summary> ステートを変更する </summary>  
		/// <param name="inState"> 設定ステート </param>  
		void _SetState(State inState)
		{
			//全てのコルーチンを停止
			StopAllCoroutines();

			// Cleared on every transition, so a jump interrupted by death or any other state
			// change never leaves the hitbox active.
			m_AttackCol.enabled = false;

			m_State = inState;
			switch (inState)
			{
				case State.Stay: StartCoroutine(_Stay()); break;
				case State.Wait: StartCoroutine(_Wait()); break;
				case State.Walk: StartCoroutine(_Walk()); break;
				case State.JumpTackleInit: StartCoroutine(_JumpTackleInit()); break;
				case State.Jump: StartCoroutine(_Jump()); break;
				case State.Dead:
					{
						// Animator speed zero freezes the pose, and no coroutine is started, so
						// the enemy stays in Dead.
						m_Animator.speed = 0.0F;
						m_MoveAction.Move(0.0F);
						break;
					}
			}
		}

		IEnumerator _Stay()
		{
			m_Animator.Play(m_WaitStateName, 0, 0.0F);
			yield return new WaitUntil(() => m_FindPlayerArea.IsTouching(m_PlayerBody));
			_SetState(State.Wait);
		}

		IEnumerator _Wait()
		{
			m_Animator.Play(m_WaitStateName, 0, 0.0F);
			yield return new WaitForSeconds(Random.Range(m_WaitTime.x, m_WaitTime.y));
			_SetState(State.Walk);
		}

		IEnumerator _Walk()
		{
			m_Animator.Play(m_WalkStateName, 0, 0.0F);
			m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);
			m_MoveAction.MoveUseDirection(0.0F);
			// Waits one frame so the Animator reports the newly played walk state, not the
			// previous one, before normalizedTime is read.
			yield return null;
			// normalizedTime reaches 1.0 at the end of the first cycle, so exactly one walk cycle
			// plays before returning to Wait.
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);
			_SetState(State.Wait);
		}

		/// <summary>
		/// Entered only from Wait. If the attack animation ends without the jump event firing, the
		/// enemy goes back to Wait without jumping.
		/// </summary>
		IEnumerator _JumpTackleInit()
		{
			//移動終了まで待機
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);
			//バックアニメ
			for (int i = 0; i < m_BackAnimCount; i++)
			{
				m_Animator.Play(m_InverseWalkStateName, 0, 0.0F);
				yield return null;
				yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);
			}
			{
				m_Animator.Play(m_AttackStateName, 0, 0.0F);
				yield return null;
				yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);
			}

			_SetState(State.Wait);
		}

		IEnumerator _Jump()
		{
			// Root motion is off while airborne so that JumpAction and MoveUseDirection move the
			// body; it is turned back on after landing.
			m_RootMoveAction.IsActiveRootMove = false;
			m_JumpAction.Jump(m_JumpInitSpeed, m_JumpSustainSpeed);
			m_AttackCol.enabled = true;
			m_MoveAction.MoveUseDirection(m_JumpAxis);
			yield return null;
			yield return new WaitWhile(() => m_JumpAction.isJumping);
			// The hitbox is live only between take-off and the moment isJumping turns false.
			m_AttackCol.enabled = false;
			m_MoveAction.MoveUseDirection(0.0F);
			m_RootMoveAction.IsActiveRootMove = true;
			{
				m_Animator.Play(m_AttackLandingStateName, 0, 0.0F);
				yield return null;
				yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0F);
			}

			_SetState(State.Wait);
		}
	}
}
