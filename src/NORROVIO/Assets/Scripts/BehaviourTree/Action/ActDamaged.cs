/*
 * Plays out a hit reaction in a behaviour tree. On the first update after OnSetReady it fails at
 * once if DamagedAction reports no damage. Otherwise it stops movement and plays the configured
 * animation. It then returns Running while isDamaged stays true and Success once it clears, so the
 * node lasts as long as the object's damage state.
 */
using System;
using UnityEngine;
using UniRx;

namespace NORROVIO.BehaviourTree
{
	public class ActDamaged : Action
	{
		[Serializable]
		public struct Data
		{
			public string animationName;
		}
		public Data data;

		MoveAction _moveAction;
		DamagedAction _damagedAction;
		Animator _animator;

		/// <summary>
		/// Set by OnSetReady and cleared after the one-time stop-and-play step, so that step runs
		/// once per activation.
		/// </summary>
		bool _isFirst;
		TypeStatus m_status;

		protected override void OnStart()
		{
			_moveAction = objectMaster.GetComponent<MoveAction>();
			_damagedAction = objectMaster.GetComponent<DamagedAction>();
			_animator = objectMaster.GetComponent<Animator>();
		}

		protected override void OnSetReady()
		{
			_isFirst = true;
		}

		protected override TypeStatus OnUpdate()
		{
			if (_isFirst)
			{
				// 被弾処理がなければ中断
				if (!_damagedAction.isDamaged)
				{
					return TypeStatus.Failure;
				}
				// 移動を停止する
				if (_moveAction != null)
				{
					_moveAction.Move(0);
				}

				// 被ダメモーションを再生する
				if (_animator != null)
				{
					if (!string.IsNullOrEmpty(data.animationName))
					{
						_animator.Play(data.animationName);

					}
				}
				_isFirst = false;
			}
			// 被弾処理中はループ、のこりは成功
			if (_damagedAction.isDamaged)
			{
				m_status = TypeStatus.Running;
			}
			else
			{
				m_status = TypeStatus.Success;
			}
			return m_status;
		}
	}
}
