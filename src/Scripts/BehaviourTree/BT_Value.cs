/*
 * A serializable pair of strings, looked up by key.
 */
using System;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// 外部変数強制クラス
	/// </summary>
	[Serializable]
	public class BT_Value {

		public string key;
		public string value;
	}
}
