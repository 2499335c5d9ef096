/*
 * A condition that checks a save flag identified by guid in the DataManager's save data. It
 * succeeds when the flag is set, or, in OFF mode, when it is clear.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// フラグが立っているかを確認
/// </summary>
public class Conditional_SaveFlag : Conditional
{
	//---
	// public
	//---
	public Data data;

	//---
	// private
	//---
	public SaveData saveData{ get; private set; }
	
	//************************************************************
	// method
	//************************************************************
	protected override void OnStart()
	{
		// The save data is taken once at start, but the flag itself is read again on every update.
		saveData = Finder.GetManager<DataManager>().saveData;
	}

	protected override TypeStatus OnUpdate()
	{
		bool isFlag = saveData.IsFlag( data.guid );

		if( data.typeOnOff == TypeOnOff.OFF ){
			isFlag = !isFlag;
		}

		// 立ってたら次の条件へ
		if( isFlag ){
			return TypeStatus.Success;
		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	public enum TypeOnOff{
		ON,
		OFF
	}

	[System.Serializable]
	public struct Data
	{
		public string guid;
		public TypeOnOff typeOnOff;
	}
	
}
}
