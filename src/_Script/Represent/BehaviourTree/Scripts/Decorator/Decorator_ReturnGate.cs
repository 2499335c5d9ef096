/*
 * A decorator that passes its child's status through until the child has returned checkStatus
 * count times, then returns countEndStatus instead. The count is loaded in OnStart and only ever
 * decreases here.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 條件に成功した回数分で指定のステータスを返す
/// </summary>
public class Decorator_ReturnGate : Decorator
{
	//---
	// public
	//---
	public Data data;

	//---
	// private
	//---
	int _count;


	//************************************************************
	// method
	//************************************************************
	public Decorator_ReturnGate()
	{
		this.data = new Data();
	}
	protected override void OnStart()
	{
		this._count = data.count;
	}
	protected override TypeStatus _OnUpdate( TypeStatus inChildStatus )
	{
		if( inChildStatus == data.checkStatus ){
			// カウント数
			this._count = Mathf.Max( 0, this._count - 1 );
		}

		// 完了したら
		if( this._count <= 0 )
		{
			// Example: count 2 with checkStatus Success passes the first success through and gives
			// countEndStatus from the second onward. A count of 0 gives it at once.
			return data.countEndStatus;
		}

		return inChildStatus;
	}

	//************************************************************
	// sub class
	//************************************************************
	
	[System.Serializable]
	public struct Data
	{
		public TypeStatus checkStatus;
		public int count;
		public TypeStatus countEndStatus;
		
	}
	
}
}
