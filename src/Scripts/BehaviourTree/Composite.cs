/*
 * A node subclass that adds only a protected GameObject property for subclasses.
 */
using UnityEngine;

using Telvomex.VG.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// 複合ビヘイビア どんな組み合わせで、ビヘイビアを完了とするか
	/// </summary>
	public class Composite : NodeChild
	{
		protected GameObject argGameObject_Comp { get; set;}

	}
}
