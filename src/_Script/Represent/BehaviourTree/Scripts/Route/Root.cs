/*
 * The tree's root node: it runs only its first child and returns that child's status, or Failure
 * when it has no children.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// BehaviourTree : Root node
/// </summary>
public class Root : Node
{
	//---
	// public
	//---
	public Data data;

	// enabled child
	public override bool enabledAtachChild{ get{ return true; } }

	public Root(){
	}

	public override string GetDispText(){
		// Appends a line naming this node to the base display text.
		return base.GetDispText() + "root\n";
	}
	protected override TypeStatus OnUpdate()
	{
		// Failureを返している。root が失敗したら、 completeが失敗
		var retBehaviourTreeStatus = TypeStatus.Failure;

		if( this.children.Count > 0 )
			retBehaviourTreeStatus = this.children[0].Update();

		return retBehaviourTreeStatus;
	}

	[System.Serializable]
	public struct Data
	{
	}
}
}
