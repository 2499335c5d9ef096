using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// OnUpdateの論理子供
/// </summary>
public class NodeChild : Node
{
	// base
	public NodeChild() : base()
	{

	}
}
}
