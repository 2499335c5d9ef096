/*
 * A condition that succeeds when the InputManager, fetched once in OnStart, reports a key down.
 * AnyKey is the only mode handled.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// NodeBT : 入力によるチェックを追加
/// </summary>
public class Conditional_Input : Conditional
{
	//---
	// public
	//---
	public Data data;

	//---
	// pravite
	//---
	InputManager _inputManager;

	//************************************************************
	// method
	//************************************************************
	protected override void OnStart()
	{
		// Looked up through Finder rather than the tree parameters, so no label is configured for
		// it.
		_inputManager = Finder.GetManager<InputManager>();
	}
	protected override TypeStatus OnUpdate()
	{
		InputType type = data.inputType;

		// 何かキーを押されているか
		if( type == InputType.AnyKey ){
			if( _inputManager.anyKeyDown ){
				return TypeStatus.Success;
			}
			return TypeStatus.Failure;
		}

		// Reached for any inputType other than AnyKey, which therefore always fails.
		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	public enum InputType{
		AnyKey,
	}

	[System.Serializable]
	public struct Data
	{
		public InputType inputType;
	}
}
}
