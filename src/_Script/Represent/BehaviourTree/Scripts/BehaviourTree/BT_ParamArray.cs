/*
 * A ScriptableObject holding a BT_Param array and a keep-across-stages flag. Copy builds a new
 * instance with per-element copies made by BT_Param.Copy.
 */
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
[System.Serializable]
public class BT_ParamArray : ScriptableObject
{
	// ステージをまたいでも削除されない。SEオブジェクトの集合体みたいなもの
	public bool dontDestroySameStage;

	// 配列
	public BT_Param[] array;

	//---
	/// <returns>The copy.</returns>
	public BT_ParamArray Copy(){

		// 配列参照型に気を付けよう
		var btParam = new BT_Param[array.Length];
		for( int i = 0; i < btParam.Length; i++ )
		{
			// Each slot gets its own BT_Param, so changing a field on the copy leaves the source
			// entry unchanged.
			btParam[i] = array[i].Copy();
		}


		var newBtParamArray = CreateInstance<BT_ParamArray>();

		newBtParamArray.dontDestroySameStage = this.dontDestroySameStage;
		newBtParamArray.array = btParam;
		newBtParamArray.name = this.name;

		return newBtParamArray;
	}
}
}
