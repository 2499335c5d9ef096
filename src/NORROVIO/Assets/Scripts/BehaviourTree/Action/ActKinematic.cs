/*
 * Sets the isKinematic flag of a Rigidbody2D found by label on each update and succeeds at once.
 * The rigidbody is resolved in OnStart and exposed read-only through rigidBody2D.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{

	/// <summary>
	/// Rigidbodyを Kinematic にする
	/// </summary>
	public class ActKinematic : Action
	{
		[Serializable]
		public struct Data
		{
			public string label;
			public bool isKinematic;
		}

		/// <summary>
		/// 取得したRigidbody
		/// </summary>
		public Rigidbody2D rigidBody2D { get; private set; }

		public Data data;

		protected override void OnStart()
		{
			rigidBody2D = paramsControler.GetObject<Rigidbody2D>(data.label);
		}

		protected override TypeStatus OnUpdate()
		{
			rigidBody2D.isKinematic = data.isKinematic;
			return TypeStatus.Success;
		}
	}
}
