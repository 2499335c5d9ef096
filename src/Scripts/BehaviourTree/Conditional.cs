/*
 * A node type that refuses attached children and counts as valid only while it has none.
 */
using UnityEngine;
using DG.Tweening;

using Telvomex.VG.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// 条件ビヘイビア 条件を満たしたら、ビヘイビア終了
	/// </summary>
	public class Conditional : NodeChild
	{
		public override bool isValid {
			get {
				return (base.children.Count == 0);
			}
		}

		public override bool enabledAtachChild {
			get {
				return false;
			}
		}

		public override string GetDispText()
		{
			return base.GetDispText ();
		}
	}
}
