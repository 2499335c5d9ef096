/*
 * Resolves, at initialization, the Collider2D on the object that another node registered in the
 * tree under labelCollision. It logs an error naming the label when that object has no such
 * collider.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// Colliderに設定している特定ねすと情報から
	/// ラベルからオブジェクトを取得する
	/// </summary>
	public class ActGet_FromCollision : Action
	{
		[Serializable]
		public struct Data
		{
			// コリジョンの設定してるNode情報から取得
			public string labelCollision;

			public string label;
		}
		public Data data;

		Collider2D _nodeCollider2D;

		protected override void OnInitialize()
		{
			_nodeCollider2D = (tree.GetBT_Object(data.labelCollision).obj as Component).GetComponent<Collider2D>();
			if (_nodeCollider2D == null)
			{
				Debug.LogError(string.Format("collider {0}: は取得できません", data.labelCollision));
			}
		}

	}
}
