/*
 * Calls Exection on a CombatEatAction found by label, once per update. It reports Success
 * immediately, without waiting for anything that call may start.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

namespace NORROVIO.BehaviourTree
{
	public class ActCombatEat: Action
	{
		[Serializable]
		public struct Data
		{
			public string label;
		}
		public Data data;
		CombatEatAction _combatAction;
		
		protected override void OnStart()
		{
			_combatAction = paramsControler.GetObject<CombatEatAction>(data.label);
		}

		protected override void OnSetReady()
		{
			
		}

		protected override TypeStatus OnUpdate()
		{
			_combatAction.Exection();

			return TypeStatus.Success;
		}
	}
}
