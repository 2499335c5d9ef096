/*
 * A decorator that counts its updates and picks the result from that count rather than only from
 * the child. OnSetReady loads the count from data. Each _OnUpdate lowers it, clamped at zero. Once
 * it reaches zero, the finish mode decides the result; until then, the not-finished mode does.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 結果の返される数を制限する
/// </summary>
public class Decorator_Limit : Decorator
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
	public Decorator_Limit()
	{
		this.data = new Data();
	}
	protected override void OnSetReady()
	{
		// The countdown restarts from data.count whenever the node is readied.
		this._count = this.data.count;
	}
	protected override TypeStatus _OnUpdate( TypeStatus inChildStatus )
	{
		// 残りカウント数
		this._count = Mathf.Max( 0, this._count - 1 );

		// 作業が完了したら
		if( this._count <= 0 )
		{
			// Finish時の返り値をする
			switch( data.typeLimitExection )
			{
				case TypeLimitExection.Success :
					return TypeStatus.Success;
				case TypeLimitExection.Failure :
					return TypeStatus.Failure;
				case TypeLimitExection.AllResult :
					return inChildStatus;
			}
		}

		// Example: count 3 gives typeLimitEnd on the first two updates and the finish result on
		// the third and every later one, since the count stays at 0. A count of 0 or 1 finishes on
		// the first update.
		switch ( data.typeLimitEnd )
		{
			case TypeLimitEnd.Success:
				return TypeStatus.Success;
			case TypeLimitEnd.Failure:
				return TypeStatus.Failure;
		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	public enum TypeLimitExection{
		Success,
		Failure,
		AllResult
	}
	public enum TypeLimitEnd{
		Success,
		Failure,
	}
	
	[System.Serializable]
	public struct Data
	{
		// 終了時の返り値方法
		public TypeLimitExection typeLimitExection;

		// 実行数
		public int	count;

		// 終わってない時に返す値
		public TypeLimitEnd typeLimitEnd;
		
	}
	
}
}
