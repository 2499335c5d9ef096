/*
 * Writes the integer data.invalidDamageFlag into the invalidDamageFlag field of a DamagedAction
 * found by label, once per update, and succeeds immediately. The integer is copied as is.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{

	/// <summary>
	/// 無敵フラグをたてる
	/// </summary>
	public class ActInvalidDamageFlag : Action
	{
		[Serializable]
		public struct Data
		{
			public string label;
			public int invalidDamageFlag;
		}
		public Data data;

		DamagedAction _damagedAction;

		protected override void OnStart()
		{
			_damagedAction = paramsControler.GetObject<DamagedAction>(data.label);
		}


		protected override TypeStatus OnUpdate()
		{
			_damagedAction.invalidDamageFlag = data.invalidDamageFlag;
			return TypeStatus.Success;
		}

	}
}
