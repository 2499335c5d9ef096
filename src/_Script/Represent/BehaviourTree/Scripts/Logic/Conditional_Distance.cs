/*
 * A condition that compares the 2D distance between two objects with a target distance. OnStart
 * resolves both objects and the target once, through the parameter controller by label. OnUpdate
 * measures the distance again on each call. It succeeds on EqMore when the distance is at least
 * the target, and on EqLess when it is at most the target.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// NodeBT : 2者間の距離でチェック
/// </summary>
public class Conditional_Distance : Conditional
{
	//---
	// public
	//---
	public Data data;

	//---
	// private
	//---
	GameObject _A;
	GameObject _B;

	float _distanceTarget;
	float _distanceNow;

	//************************************************************
	// method
	//************************************************************
	protected override void OnStart()
	{
		_A = paramsControler.GetObject<GameObject>(data.labelA);
		_B = paramsControler.GetObject<GameObject>(data.labelB);

		_distanceTarget = paramsControler.GetObject<float>(data.distanceLabel);
	}
	protected override TypeStatus OnUpdate()
	{
		// A missing object, whether absent at start or destroyed later, fails the check instead of
		// throwing.
		if( _A == null || _B == null ){
			return TypeStatus.Failure;
		}

		// 距離
		_distanceNow = Vector2.Distance( _A.transform.position, _B.transform.position );

		if( data.valueType == ValueType.EqMore ){
			if( _distanceNow >= _distanceTarget ){
				return TypeStatus.Success;
			}
		}
		else{
			// Equality counts as a match in both modes, so a distance exactly equal to the target
			// succeeds either way.
			if( _distanceNow <= _distanceTarget ){
				return TypeStatus.Success;
			}
		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	[System.Serializable]
	public struct Data
	{
		public string labelA;
		public string labelB;
		public string distanceLabel;
		public ValueType valueType;
	}
	public enum ValueType{
		EqMore,
		EqLess,
	}
}
}
