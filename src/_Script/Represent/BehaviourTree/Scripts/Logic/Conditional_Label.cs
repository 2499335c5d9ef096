/*
 * A condition that succeeds when the argument GameObject carries at least one Label component
 * whose labelName equals the configured name.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 条件:Label Okでいいか
/// </summary>
public class Conditional_Label : Conditional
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
		// 何かもらってくるだろう
		if( argGameObject == null ){ return TypeStatus.Failure; }

		// ターン
		var retType = TypeStatus.Failure;
		// Every Label component is checked, so an object may carry several and any one match is
		// enough. An object with none gives Failure.
		var labelClasses = argGameObject.GetComponents<Label>();
		foreach( var it in labelClasses )
		{
			string labelName = data.labelName;

			// 名前がアルヨ
			if( it.labelName == labelName ){
				retType = TypeStatus.Success;
			}
		}

		return retType;
	}

	//************************************************************
	// sub class
	//************************************************************
	
	[System.Serializable]
	public struct Data
	{
		public string labelName;
	}
}
}
