/*
 * A condition that succeeds with a chance given in percent by a tree parameter, drawn again on
 * every update.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 条件：Random,n%で結果True
/// </summary>
public class Conditional_Random : Conditional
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
		// 確率
		float probability = paramsControler.GetObject<float>(data.value);
		float random = Random.value;

		// n%あったら
		if( random <= ( probability / 100 ) ){
			return TypeStatus.Success;
		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	[System.Serializable]
	public struct Data
	{
		public string value;
	}
}
}
