/*
 * A node that moves its object in one fixed direction while updating its children. On the first
 * update after OnSetReady, it may flip the facing at random and then fixes a signed axis from that
 * facing. Every update moves by that axis and then updates the children: Failure if any fails,
 * Success if all succeed, Running otherwise. Movement is set to 0 on either end.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;


namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 同じ方向に移動を始める
/// </summary>
public class Special_AutoMove : NodeChild
{
	//---
	// public
	//---
	public Data data;

	// valid
	public override bool isValid { get{ return children.Count != 0; } }
	public override bool enabledAtachChild { get{ return true; } }

	//---
	// private
	//---
	bool _isFirst;

	// 移動方向
	float axis{ get; set; }

	// コンポーネント
	MoveAction _moveAction;
	DirectionHandler _directionHandler;
	Animator _animator;

	//************************************************************
	// method
	//************************************************************
	protected override void OnStart()
	{
		_moveAction = objectMaster.GetComponent<MoveAction>();
		_directionHandler = objectMaster.GetComponent<DirectionHandler>();
	}
	protected override void OnSetReady()
	{
		_isFirst = true;

	}
	protected override TypeStatus OnUpdate()
	{
		// 初回実行入力軸を方向を設定する
		if( _isFirst ){
			axis = 0;

			// 方向転換
			if( Random.value <= ( data.inverseRandom / 100 )){
				_directionHandler.Inverse();
			}

			// 移動方向
			if( _directionHandler.isRight ){
				// The axis parameter gives the speed, and its sign is flipped when facing left.
				axis = paramsControler.GetObject<float>(data.axis);	
			}else{
				axis = paramsControler.GetObject<float>(data.axis) * -1;
			}


			_isFirst = false;
		}

		// 移動し続ける
		_moveAction.Move( axis );

		bool exec = true;
		// Running children do not stop the loop, but the first Failure returns at once, so later
		// children skip that update.
		foreach( var it in children )
		{
			// 子の結果
			var childStatus = it.Update();
			
			// 成功していなかったら止める
			if( childStatus != TypeStatus.Success ){
				exec = false;
			}

			// 失敗したら終了する
			if( childStatus == TypeStatus.Failure ){
				_moveAction.Move(0);
				return TypeStatus.Failure;
			}
		}

		// すべてオッケーだったら、移動終了
		if( exec ){
			_moveAction.Move(0);
			return TypeStatus.Success;
		}

		return TypeStatus.Running;

	}

	//************************************************************
	// sub class
	//************************************************************
	[System.Serializable]
	public struct Data
	{
		public string axis;
		public float inverseRandom;
	}
}
}
