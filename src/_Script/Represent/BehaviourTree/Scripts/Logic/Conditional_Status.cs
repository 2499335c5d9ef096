/*
 * A condition whose check is handed to a status checker. CheckerFactory builds that checker from
 * this node in OnStart and initialises it once, and each update returns the checker's result
 * unchanged.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;
using Conditional.Status;

namespace NORROVIO.BehaviourTree
{
//---
/// <summary>
/// NodeBT : 他についているBTStatusによるチェック
/// </summary>
public class Conditional_Status : Conditional
{
	//---
	// public
	//---
	public Data data;

	//---
	// private
	//---
	StatusCheckerBase statusChecker;

	//************************************************************
	// method
	//************************************************************
	protected override void OnStart()
	{
		// The node passes itself, not just its data, to the factory.
		statusChecker = CheckerFactory.CreateStatusChecker( this );
		statusChecker.Init();
	}
	protected override TypeStatus OnUpdate()
	{
		return statusChecker.OnUpdate();
	}

	//************************************************************
	// sub class
	//************************************************************

	[System.Serializable]
	public struct Data
	{
		public string label;
		public CheckType checkType;

	}
}
}
