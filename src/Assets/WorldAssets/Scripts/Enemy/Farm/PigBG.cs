/*
 * Drives a background pig that walks toward the player while inside its area and stands still when
 * touching the player or outside the area. Update re-evaluates this every frame, and _SetState
 * restarts a coroutine only when the state changes.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections;
using Sirenix.OdinInspector;

namespace Enemy.Farm {
	public class PigBG : EnemyBase {
		enum State {
			Wait,
			Walk,
		}

		[BoxGroup("アニメーション"), LabelText("待機")] 
		public string m_WaitStateName;
		[BoxGroup("アニメーション"), LabelText("歩行")] 
		public string m_WalkStateName;
		[LabelText("移動制限 兼 追従起点")]
		public Collider2D m_MoveRootCollider;
		[LabelText("移動速度")]
		public float m_Speed;
		[LabelText("移動開始待ち")]
		public float m_WalkWait;

		[BoxGroup("無視コリジョン")]
		public Collider2D m_IgnoreCollider2DA;
		[BoxGroup("無視コリジョン")]
		public Collider2D m_IgnoreCollider2DB;

		State m_State;
		float m_Timer;
		
		protected override void SetupAll () {
			base.SetupAll();
			// These two colliders never collide with each other.
			Physics2D.IgnoreCollision(m_IgnoreCollider2DA, m_IgnoreCollider2DB);
			StartCoroutine(_Wait());
		}
		public override void Update () {
			base.Update();
			if (!IsSetupComplete) {
				return;
			}

			// プレイヤーを追う
			if (! m_MoveRootCollider.IsTouching(m_PlayerBody)) {
				// Turning stops while touching, so the pig keeps its last facing.
				m_DirectionHandler.TurnToTargetOtherToOther(m_MoveRootCollider.transform.position, m_PlayerBody.transform.position);
			}

			if (m_AreaMover.IsInArea && ! m_MoveRootCollider.IsTouching(m_PlayerBody)) {
				_SetState(State.Walk);
			} else {
				_SetState(State.Wait);
			}

		}

		void _SetState (State inState) {
			// Needed because Update calls this every frame: without it Walk would restart each
			// frame and never get past its start delay.
			if (m_State == inState) {
				return;
			}
			StopAllCoroutines();
			m_State = inState;
			switch (inState) {
				case State.Wait:
					StartCoroutine(_Wait());
					break;
				case State.Walk:
					StartCoroutine(_Walk());
					break;
			}
		}


		IEnumerator _Wait () {
			m_Animator.Play(m_WaitStateName, 0, 0f);
			m_MoveAction.Move(0);
			yield break;
		}

		IEnumerator _Walk () {
			// After the start delay, moves every frame along the current facing until a state
			// change stops this coroutine.
			yield return new WaitForSeconds(m_WalkWait);
			m_Animator.Play(m_WalkStateName, 0, 0f);
			while (true) {
				m_MoveAction.MoveUseDirection(m_Speed);

				yield return null;
			}
		}
	}
}
