/*
 * A condition that succeeds when two objects are within range, measured by 2D distance, by X gap
 * only or by Y gap only. Unlike the conditions that use the parameter controller, it looks up both
 * objects and the range through the tree's BT_Object entries on every update, so changes to those
 * entries take effect at once.
 */
using UnityEngine;
using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// NodeBT : 2オブジェクト間の距離が範囲内かをチェック
/// </summary>
public class Conditional_ObjectDistance : Conditional
{
	//---
	// public
	//---
	public Data data;

	//---
	// private
	//---
	GameObject _objectA;
	GameObject _objectB;
	float _range;
	float _resultDistance;


	//************************************************************
	// method
	//************************************************************
	protected override void OnSetReady()
	{
		base.OnSetReady();
	}
	protected override TypeStatus OnUpdate()
	{
		base.OnUpdate();

		if( this.tree.GetBT_Object( data.labelObjectA ) == null ) { Debug.Log( "No BT Object" ); }

		// Each object entry's obj must be a Component, whose GameObject is used. The range entry
		// must hold a boxed float.
		_objectA = ( this.tree.GetBT_Object( data.labelObjectA ).obj as Component ).gameObject;
		_objectB = ( this.tree.GetBT_Object( data.labelObjectB ).obj as Component ).gameObject;
		_range = (float)this.tree.GetBT_Object( data.labelRange ).obj;

		switch ( data.typeDist )
		{
			case TypeDist.Coorde:
				_resultDistance = Vector2.Distance( _objectA.transform.position, _objectB.transform.position );
				break;
			case TypeDist.X:
				_resultDistance = Mathf.Abs( _objectA.transform.position.x - _objectB.transform.position.x );
				break;
			case TypeDist.Y:
				_resultDistance = Mathf.Abs( _objectA.transform.position.y - _objectB.transform.position.y );
				break;
		}

		// Example: objects at x 1 and x 4 with range 3 succeed under X, since the gap of 3 is
		// inclusive.
		if( _resultDistance <= _range ){
			return TypeStatus.Success;
		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	
	
	[System.Serializable]
	public struct Data
	{
		public TypeDist typeDist;
		public string labelObjectA;
		public string labelObjectB;
		public string labelRange;
	}
	
	public enum TypeDist{
		Coorde,
		X,
		Y,
	}
}
}
