/*
 * A condition that always returns the status stored in its data, so it can serve as a fixed
 * Success, Failure or Running leaf.
 */
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
public class Conditional_SimpleReturn : Conditional
{
	//---
	// public
	//---
	public Data data;

	//************************************************************
	// method
	//************************************************************
	protected override TypeStatus OnUpdate()
	{
		return this.data.typeStatus;
	}

	//************************************************************
	// sub class
	//************************************************************
	[System.Serializable]
	public struct Data
	{
		public TypeStatus typeStatus;
	}
}
}
