/*
 * A condition that, in its only mode, reads a DamagedAction by label. It succeeds when that action
 * reports damage from a known attacker, and it stores the attacker's GameObject in retGameObject.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 条件⇒取得をし、条件が伴っている時に取得をする
/// </summary>
public class Conditional_Getter : Conditional
{
	//---
	// public
	//---
	public Data data;

	//************************************************************
	// method
	//************************************************************
	protected override TypeStatus OnUpdate()
	{
		GetDataType type = data.getDataType;
		// Any other getDataType value falls through to Failure.
		if( type == GetDataType.DamagedCollision ){	return _DamagedCollision(); }

		return TypeStatus.Failure;
	}
	TypeStatus _DamagedCollision(){
		var damagedAction = paramsControler.GetObject<DamagedAction>(data.label);

		if( !damagedAction.isDamaged ){ 
			return TypeStatus.Failure;
		}

		if( damagedAction.attackTarget == null ){
			return TypeStatus.Failure;
		}

		// Written only on success, so a failed check leaves retGameObject as it was.
		this.retGameObject = damagedAction.attackTarget.gameObject;
		return TypeStatus.Success;
	}

	//************************************************************
	// sub class
	//************************************************************
	[System.Serializable]
	public struct Data
	{
		public string label;
		public GetDataType getDataType;
	}
	
	
	public enum GetDataType{
		DamagedCollision,
	}
}
}
