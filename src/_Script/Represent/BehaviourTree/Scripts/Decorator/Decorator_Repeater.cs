/*
 * A decorator that reports Running until its child has produced a qualifying status a set number
 * of times. Depending on typeRepeater, any status qualifies, or only Success, or only Failure.
 * OnUpdate_Init reads the count through the parameter controller. Each qualifying status lowers
 * it, and at zero typeReturn gives the final result.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 条件に従って繰り返し
/// </summary>
public class Decorator_Repeater : Decorator
{
	//---
	// public
	//---
	public Data data;

	//---
	// prviaet
	//---
	int _count;

	//************************************************************
	// method
	//************************************************************
	public Decorator_Repeater()
	{
		this.data = new Data();
	}
	protected override void OnUpdate_Init()
	{
		// data.count is a parameter label, not a number; the int it names becomes the remaining
		// repeats.
		this._count = paramsControler.GetObject<int>( data.count );
	}
	protected override TypeStatus _OnUpdate( TypeStatus inChildStatus )
	{
		bool isReturnStatus = false;

		// すべての成功
		if( data.typeRepeater == TypeRepeater.AllResult ){
			isReturnStatus = true;
		}

		// 成功時に繰り返し
		if( data.typeRepeater == TypeRepeater.Success && inChildStatus == TypeStatus.Success ){
			isReturnStatus = true;
		}

		// 失敗時に繰り返し
		if( data.typeRepeater == TypeRepeater.Failure && inChildStatus == TypeStatus.Failure ){
			isReturnStatus = true;
		}

		if( !isReturnStatus ){ return TypeStatus.Running; }


		// 残りカウント数
		this._count = Mathf.Max( 0, this._count - 1 );
		// Example: count 2 with typeRepeater Success returns Running after the first success and
		// the final status after the second. A count of 0 finishes on the first match.
		if( this._count > 0 ){
			return TypeStatus.Running;
		}

		if( data.typeReturn == TypeReturn.Success ){
			return TypeStatus.Success;
		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	public enum TypeRepeater{
		Success,
		Failure,
		AllResult
	}
	public enum TypeReturn{
		Success,
		Failure,
	}

	[System.Serializable]
	public struct Data
	{
		public TypeRepeater typeRepeater;
		public string	count;
		public TypeReturn typeReturn;
	}
	
}
}
