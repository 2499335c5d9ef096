/*
 * Checks whether two labelled 2D colliders touch. A touch gives Success unless the target is on
 * the PlayerBody layer while the player is dead and isEnablePlayerDead is false. It also fails if
 * the target's DamagedAction is invincible and isEffectiveByInvincible is false. With immediately
 * false, a touch is remembered in _oneSueecessed, and the first tick without contact also returns
 * Success once.
 */
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	public class Conditional_Collision : Conditional
	{
		[System.Serializable]
		public struct Data
		{
			public string ownCollisionLabel; // ラベル
			public string targetCollisionLabel; // 敵用
			public bool immediately;   //  即判定かステータスが変わった判定か
			public bool isEnablePlayerDead;           // 死亡中でも有効か
			public bool isEffectiveByInvincible;	   // 無敵状態であついか
		}

		public Data data;

		Collider2D _nodeCollider2D;
		Collider2D _targetCollider2D;

		bool _oneSueecessed;
		bool _checkPlayerBody;
		PlayerManager _playerManager;
		DamagedAction _DamagedAction;

		protected override void OnSetReady()
		{
			// The remembered touch is cleared only when prevTypeStatusResult equals
			// default(TypeStatus); otherwise it survives into the next run.
			if (this.prevTypeStatusResult == default(TypeStatus))
			{
				_oneSueecessed = false;
			}
		}

		protected override void OnStart()
		{
			_nodeCollider2D = paramsControler.GetObject<Collider2D>(data.ownCollisionLabel);
			_targetCollider2D = paramsControler.GetObject<Collider2D>(data.targetCollisionLabel);

			// The layer check and the DamagedAction lookup are done once at start, not per tick.
			_checkPlayerBody = _targetCollider2D != null && _targetCollider2D.gameObject.layer == LayerMask.NameToLayer("PlayerBody");

			_DamagedAction = _targetCollider2D != null ? Finder.SearchOwner<DamagedAction>(_targetCollider2D) : null;

			_playerManager = Finder.GetManager<PlayerManager>();
		}

		protected override TypeStatus OnUpdate()
		{
			if (_nodeCollider2D == null || _targetCollider2D == null)
			{
				// A collider missing under either label makes the node fail every tick.
				return TypeStatus.Failure;
			}

			if (_nodeCollider2D.IsTouching(_targetCollider2D))
			{
				if(_checkPlayerBody == true && data.isEnablePlayerDead == false && _playerManager.isDied)
				{
					return TypeStatus.Failure;
				}

				// 無敵条件がfalseの時
				if(_DamagedAction != null && data.isEffectiveByInvincible == false && _DamagedAction.isInvincible)
				{
					return TypeStatus.Failure;
				}

				_oneSueecessed = true;
				return TypeStatus.Success;
			}
			else if (data.immediately == false && _oneSueecessed == true)
			{
				// For example, a tick in contact returns Success, the next tick apart returns
				// Success and clears the flag, and the tick after that returns Failure.
				_oneSueecessed = false;
				return TypeStatus.Success;
			}

			return TypeStatus.Failure;
		}
	}
}
