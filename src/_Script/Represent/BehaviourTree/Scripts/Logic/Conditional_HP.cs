/*
 * A condition comparing an HP_Status's current HP, either raw or as a percentage of its maximum,
 * with a threshold from the tree parameters. The HP source and the threshold are both fetched once
 * in OnStart, while OnUpdate recomputes the HP on each call.
 */
using UnityEngine;

using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 條件：HPチェック
/// </summary>
public class Conditional_HP : Conditional
{
	//---
	// public
	//---
	public Data data;

	//---
	// prviate
	//---
	HP_Status _hpStatus;
	int _targetHp;

	//************************************************************
	// method
	//************************************************************
	protected override void OnStart()
	{
		_hpStatus = paramsControler.GetObject<HP_Status>(data.targetLabel);
		_targetHp = paramsControler.GetObject<int>(data.valueLabel);
	}
	protected override TypeStatus OnUpdate()
	{
		float nowHp = _hpStatus.hp;

		// 割合HPなら
		if( data.checkType == CheckType.Rate ){
			// Example: hp 30 of maxHP 120 gives 25, so EqLess with a threshold of 25 succeeds. The
			// float cast keeps the fraction from truncating to 0.
			nowHp = ( (float)_hpStatus.hp / _hpStatus.maxHP ) * 100;
		}

		bool exec = false;
		switch( data.valueType )
		{
			case ValueType.EqMore:
				if( nowHp >= _targetHp ){ exec = true; }
				break;
			case ValueType.EqLess:
				if( nowHp <= _targetHp ){ exec = true; }
				break;
		}

		if( exec ){
			return TypeStatus.Success;
		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	public enum CheckType{
		Rate,
		Value,
	}
	[System.Serializable]
	public struct Data
	{
		public string targetLabel;
		public string valueLabel;
		public CheckType checkType;
		public ValueType valueType;
	}
	
	public enum ValueType{
		EqMore,
		EqLess,
	}
}
}
