/*
 * A condition that succeeds when the GroundChecker found by label in OnStart reports that its
 * object stands on a foothold.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 條件：接地したかをチェック
/// </summary>
public class Conditional_GroundChekcer : Conditional
{
	//---
	// public
	//---
	public Data data;

	//---
	// prviate
	//---
	GroundChecker _groundChecker;
	
	//************************************************************
	// method
	//************************************************************
	protected override void OnStart(){
		// Resolved once at start, so every later update reads the same GroundChecker.
		_groundChecker = paramsControler.GetObject<GroundChecker>(data.label);
	}
	protected override TypeStatus OnUpdate()
	{
		// A missing checker gives Failure rather than an exception.
		if( _groundChecker == null ){ return TypeStatus.Failure; }

		// Stays false for any checkType other than IsFoothold, so such a mode always fails.
		bool isGround = false;

		// チェック方法
		CheckType type = data.checkType;

		// 接地してるかどうか
		if( type == CheckType.IsFoothold ){
			isGround = _groundChecker.isFoothold;
		}

		if( isGround ){
			return TypeStatus.Success;
		}


		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	// モード
	public enum CheckType{
		IsFoothold,		// 足場にいるかどうか
	}
	[System.Serializable]
	public struct Data
	{
		public string label;	// BTParam<GroundChecker>
		public CheckType checkType;
	}
	
}
}
