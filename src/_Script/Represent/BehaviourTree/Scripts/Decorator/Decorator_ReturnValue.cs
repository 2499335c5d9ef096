/*
 * A decorator that forces its result to Success or Failure, or inverts its child's status.
 */
using UnityEngine;

using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 下の条件３：チェック
/// </summary>
public class Decorator_ReturnValue : Decorator
{
	//---
	// public
	//---
	public Data data;

	//************************************************************
	// method
	//************************************************************
	public Decorator_ReturnValue()
	{
		this.data = new Data();
	}
	protected override TypeStatus _OnUpdate( TypeStatus inChildStatus )
	{
		switch( data.typeReturn )
		{
			// 成功を返す
			case TypeReturn.Success:
				return TypeStatus.Success;
			// 失敗を返す
			case TypeReturn.Failure:
				return TypeStatus.Failure;
			// 反転成功失敗を返す
			default:
				// Invert treats anything but Success, Running included, as a failure and returns
				// Success for it; only a child Success becomes Failure. Any typeReturn other than
				// Success or Failure takes this branch.
				if( inChildStatus != TypeStatus.Success ){
					return TypeStatus.Success;
				}
				return TypeStatus.Failure;
		}
	}
	
	//************************************************************
	// sub class
	//************************************************************
	
	public enum TypeReturn{
		Success,
		Failure,
		Invert
	}
	
	[System.Serializable]
	public struct Data
	{
		public TypeReturn typeReturn;
		
	}
	
}
}
