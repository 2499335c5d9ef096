/*
 * An action that activates a random subset of objects and waits until all of them are inactive
 * again. OnStart collects every descendant of the labelled object whose name matches the regex,
 * ignoring case, and deactivates them. OnUpdate_Init resets the phase and reads how many to
 * activate. The first update shuffles the objects and activates that many; later updates succeed
 * once none of them is active.
 */
using UnityEngine;
using System.Linq;
using System.Text.RegularExpressions;

using NORROVIO.BehaviourTree;

namespace NORROVIO.BehaviourTree
{
/// <summary>
/// 指定label以下の中でアクティブを多くする
/// </summary>
public class Special_ManyActive : Action
{
	//---
	// public
	//---
	public Data	data;
	
	//---
	// private
	//---
	GameObject _objectRoot;
	GameObject[] _arrayObject;
	int _phase;
	int _useCount;

	//************************************************************
	// method
	//************************************************************
	protected override void OnStart()
	{
		_objectRoot = paramsControler.GetGameObject( data.label );
		// data.regex is used as a pattern, so its special characters take effect.
		Regex regex = new Regex( data.regex, RegexOptions.IgnoreCase );

		// 子の中から、data.regexに従って配列に含める
		_arrayObject = _objectRoot.GetComponentsInChildren<Transform>(true)
			.Where( child => regex.IsMatch( child.gameObject.name ) )
			.Select( child => child.gameObject )
			.ToArray();

		// 全てを非アクティブ化する
		foreach( var it in _arrayObject ){
			it.SetActive(false);
		}
	}

	protected override void OnUpdate_Init()
	{
		_phase = 0;
		_useCount = paramsControler.GetObject<int>( data.activeCountLabel );
	}
	protected override TypeStatus OnUpdate()
	{
		switch( _phase ){
		// ランダムソートしてアクティブ
		case 0:
			// ランダムソート
			_arrayObject = _arrayObject.OrderBy( i=>System.Guid.NewGuid() ).ToArray();

			// アクティブ
			for( int i = 0; i < _useCount; i++ )
			{
				// Precondition: the count must not exceed the number of matching objects.
				_arrayObject[i].SetActive(true);
			}

			_phase ++;
			return TypeStatus.Running;


		// 完了条件まで
		case 1:

			// Success needs every collected object to be inactive, whether or not this run
			// activated it.
			bool isAllFalseExec = true;
			// 完了条件を満たすか
			foreach( var it in _arrayObject )
			{
				if( it.activeSelf ){
					isAllFalseExec = false;
				}
			}

			// 完了していたら
			if( isAllFalseExec ){
				return TypeStatus.Success;
			}

			return TypeStatus.Running;

		}

		return TypeStatus.Failure;
	}

	//************************************************************
	// sub class
	//************************************************************
	
	[System.Serializable]
	public struct Data
	{
		// 子を探す元のオブジェクト
		public string label;

		// 抽出条件 Regex
		public string regex;

		// 活性する数
		public string activeCountLabel;
	}
}
}
