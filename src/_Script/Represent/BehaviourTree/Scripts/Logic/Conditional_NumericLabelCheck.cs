/*
 * A condition that reads an int or float parameter by label and compares it with a fixed value
 * using equal, greater or less.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 数値のラベルをチェックする
/// </summary>
public class Conditional_NumericLabelCheck : Conditional
{
	//---
	// public
	//---
	public Data data;
	
	
	//************************************************************
	// method
	//************************************************************
	protected override TypeStatus OnUpdate()
	{
		float labelValue = 0;
		float targetValue = 0;

		switch( data.kind )
		{
			case Kind.Int:
				// The int is widened to float so that both kinds share one comparison below.
				labelValue = paramsControler.GetObject<int>( data.label );
				targetValue = this.data.value;
				break;
			case Kind.Float:
				labelValue = paramsControler.GetObject<float>( data.label );
				targetValue = this.data.value;
				break;
		}


		// Example: an int label holding 5 with value 3 succeeds under Greater and fails under
		// Equal and Less. An unknown kind leaves both sides at 0, so only Equal succeeds.
		switch( data.check )
		{
			case Check.Equal:
				if( labelValue == targetValue ){ return TypeStatus.Success; }
				break;
			case Check.Greater:
				if( labelValue > targetValue ){ return TypeStatus.Success; }
				break;
			case Check.Less:
				if( labelValue < targetValue ){ return TypeStatus.Success; }
				break;
		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	
	public enum Check{
		Equal,
		Greater,
		Less,
	}
	
	[System.Serializable]
	public struct Data
	{
		public string label;
		public Check check;
		public Kind kind;
		public float value;
	}

	public enum Kind{
		Int,
		Float,
	}
}
}
