/*
 * A decorator that rewrites its child's status: one configured status is swapped for another, and
 * every other status passes through.
 */
using UnityEngine;

using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 戻り値を設定変更する
/// </summary>
public class Decorator_ChangeReturnValue : Decorator
{
	//---
	// public
	//---
	public Data data;

	//************************************************************
	// method
	//************************************************************
	protected override TypeStatus _OnUpdate( TypeStatus inChildStatus )
	{
		// Example: with fromType Failure and toType Success, a failing child reads as Success,
		// while Running and Success come back unchanged.
		if( inChildStatus == data.fromType ){
			return data.toType;
		}

		return inChildStatus;
	}

	//************************************************************
	// sub class
	//************************************************************
	public enum TypeReturn{
		Success,
		Failure,
		Running
	}
	
	[System.Serializable]
	public struct Data
	{
		public TypeStatus fromType;
		public TypeStatus toType;
	}
}
}
