/*
 * Applies a weapon to a target through the DamageManager. OnStart resolves the target and weapon
 * by label and the manager through Finder. Each update fails if either object is missing;
 * otherwise it calls CalcDamage once with a last argument of 1 and succeeds.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	public class ActDirectWeapon : Action
	{
		[Serializable]
		public struct Data
		{
			public string weaponLabel;
			public string targetLabel;
		}
		public Data data;


		public AttackTarget attackTarget { get; private set; }
		public Weapon weapon { get; private set; }

		public DamageManager damageManager { get; private set; }

		protected override void OnStart()
		{
			attackTarget = paramsControler.GetObject<AttackTarget>(data.targetLabel);
			weapon = paramsControler.GetObject<Weapon>(data.weaponLabel);
			
			damageManager = Finder.GetManager<DamageManager>();
		}

		protected override TypeStatus OnUpdate()
		{

			if (attackTarget == null || weapon == null)
				return TypeStatus.Failure;

			damageManager.CalcDamage(attackTarget, weapon, 1);

			return TypeStatus.Success;
		}

		
	}
}
