/*
 * A condition that succeeds when the collider found by label in OnStart is touching any enabled
 * collider on the EnemyBody layer beneath the object tagged Root.
 */
using UnityEngine;

using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 条件:当たり判定にどれだけ当たっているかを調べる
/// </summary>
public class Conditional_ManyCollision : Conditional
{
	//---
	// public
	//---
	public Data data;

	//---
	// private
	//---
	Collider2D _nodeCollider2D;

	//************************************************************
	// method
	//************************************************************
	protected override void OnStart()
	{
		_nodeCollider2D = paramsControler.GetObject<Collider2D>(data.ownCollisionLabel);
	}

	protected override TypeStatus OnUpdate()
	{
		// 当たり判定一覧
		var objectRoot = GameObject.FindGameObjectWithTag( "Root" );
		// Searched again on every update, inactive children included, so colliders that appear
		// after start are found.
		var colList = objectRoot.GetComponentsInChildren<Collider2D>(true);
		
		foreach( var it in colList )
		{
			// アクティブで、敵レイヤーで、あたり判定があったら
			if( it.enabled && it.gameObject.layer == LayerMask.NameToLayer( "EnemyBody" ) && Physics2D.IsTouching( _nodeCollider2D, it ) )
			{
				// The first enabled, touching enemy collider ends the search with Success.
				return TypeStatus.Success;
			}

		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	[System.Serializable]
	public struct Data
	{
		public string ownCollisionLabel;
		public ManyType manyType;
	}
	
	
	public enum ManyType{
		AllEnemy,
	}
}
}
