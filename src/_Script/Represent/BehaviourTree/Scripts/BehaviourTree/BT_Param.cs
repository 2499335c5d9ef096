using UnityEngine;

using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
[System.Serializable]
public class BT_Param
{
	/// <summary>
	/// 基礎的なType
	/// </summary>
	public TypeBase typeBase;


	/// <summary>
	/// BehaviourTreeにストアする時に、Objectを登録するラベル
	/// </summary>
	public string label;

	/// <summary>
	/// パス
	/// </summary>
	public string path;

	/// <summary>
	/// 取得する型
	/// </summary>
	public TypeGet typeGet;


	public Object refsObject;



	/// <summary>
	/// 型がTypeGet.Anyの時に参照する
	/// </summary>
	public string guid;

	/// <summary>
	/// アクセスして最初の一回だけBehaviourTreeの持つStoreBTに保存される
	/// </summary>
	public BT_ParamArray refsParamArray{ get; set; }
	/// <summary>
	/// Set at runtime, not serialized with the other fields.
	/// </summary>
	public BT_Object refBtObject{ get; set; }

	/// <summary>
	/// クローン
	/// </summary>
	/// <returns>The copy.</returns>
	public BT_Param Copy(){
		// Value fields are copied. refsObject, refsParamArray and refBtObject stay shared
		// references, so the copy and the original point to the same objects.
		return new BT_Param() {
			typeBase = typeBase,
			label = label,
			path = path,
			typeGet = typeGet,

			// これは、同じ時に使いたいから、あえて解体複製なし
			refsObject = refsObject,
			guid = guid,
			refsParamArray = refsParamArray,
			refBtObject = refBtObject
		};
	}

}
}
