using UnityEngine;

using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
public class BT_Object
{
	/// <summary>
	/// param and data are separate; typeGet below reads only from data.
	/// </summary>
	public BT_Param param;

	/// <summary>
	/// パラメーター格納先
	/// </summary>
	public object obj;

	/// <summary>
	/// Custom Param アクセス用。Core要素外つかう
	/// </summary>
	public object arg1;
	public object arg2;

	/// <summary>
	/// 作られたプレハブ、Instantiatです
	/// </summary>
	public GameObject refsObject;
	

	public ActGetObject.Data data;

	/// <summary>
	/// 取得タイプ
	/// </summary>
	/// <value>The type get.</value>
	public TypeGet typeGet
	{
		// Read through data at each call, so it always follows the current data value.
		get{
			return data.typeGet;
		}
	}
	

}
}
