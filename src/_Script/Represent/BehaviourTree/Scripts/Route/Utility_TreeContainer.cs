/*
 * A decorator that returns its child's status unchanged. It sorts its children by their horizontal
 * position in the node layout, and it exposes a data flag for hiding those children.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 子を持っていれる
/// 子の順番を整える
/// </summary>
public class Utility_TreeContainer : Decorator
{
	//---
	// public
	//---
	public Data	data;

	public override bool isHiddenChildren{
		get{
			return data.isHiddenChildren;
		}
	}
	
	//************************************************************
	// method
	//************************************************************
	protected override void OnInitialize()
	{
		children.Sort(( Node nodeA, Node nodeB )=>{
			// Sorts left to right by rect.x. The difference is scaled by 1000 before the int cast
			// so that gaps under one unit still sort; for example, 0.25 becomes 250.
			return (int)( ( nodeA.dataGUI.rect.x - nodeB.dataGUI.rect.x ) * 1000 );
		});
	}
	protected override TypeStatus _OnUpdate( TypeStatus inChildStatus )
	{
		return inChildStatus;
	}

	//************************************************************
	// sub class
	//************************************************************
	[System.Serializable]
	public struct Data
	{
		public bool isHiddenChildren;
		public string message;
	}
}
}
