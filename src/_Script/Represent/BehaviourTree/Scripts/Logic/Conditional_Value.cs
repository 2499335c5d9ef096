/*
 * A condition that either compares the tree value stored under a key with a target string, or
 * writes that target into the tree under the key.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// NodeBT : Value取得による条件チェック、他の条件型もあるかも
/// </summary>
public class Conditional_Value : Conditional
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
		switch( data.typeHandle ){

			case TypeHandle.Check:
				return _CheckStatus();
			case TypeHandle.Set:
				return _SetStatus();

		}

		// Any typeHandle outside Check and Set is treated as Check.
		return _CheckStatus();
	}
	/// <summary> ステータス取得 </summary>
	private TypeStatus _CheckStatus()
	{
		// Check mode only reads the tree value and never changes it.
		if( this.tree.GetBTValue( this.data.targetKey ) == this.data.targetValue ){
			return TypeStatus.Success;
		}

		return TypeStatus.Failure;
	}
	/// <summary> ステータスを設定する </summary>
	private TypeStatus _SetStatus()
	{
		// Set mode always reports Success, whatever the key held before.
		tree.SetBTValue( data.targetKey, data.targetValue );
		return TypeStatus.Success;
	}

	//************************************************************
	// sub class
	//************************************************************


	[System.Serializable]
	public struct Data
	{
		public TypeHandle typeHandle;
		public string targetKey;
		public string targetValue;
	}

	public enum TypeHandle{
		Check,
		Set,
	}
}
}
