/*
 * Clones a GameObject resolved by label and places the clone under the same parent as this tree's
 * objectMaster. When a position label was given, it also moves the clone to that Transform's
 * position. It creates one clone per update and succeeds at once.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// 生成処理
	/// </summary>
	public class ActInstantiate : Action {
		[Serializable]
		public struct Data {
			public string label;			// ロードするまでのラベル
			public string positionLabel;		// 位置情報を保持しているラベル
		}
		public Data data;

		GameObject _original;			// 生成用のオブジェクト
		Transform _positionObject;		// 生成時の配置場所

		/// <summary>
		/// 初回更新前に呼ばれる
		/// </summary>
		protected override void OnStart()
		{
			// インスタンス化するオブジェクトを取得
			_original = paramsControler.GetObject<GameObject>(data.label);

			if(!string.IsNullOrEmpty(data.positionLabel))
			{
				Debug.Log("load : " + data.positionLabel);

				_positionObject = paramsControler.GetObject<Transform>(data.positionLabel);
			}
		}

		/// <summary>
		/// 毎フレーム呼ばれる
		/// </summary>
		protected override TypeStatus OnUpdate()
		{
			GameObject g = GameObject.Instantiate(_original);
			// Assigning transform.parent keeps the clone's world position, so without a position
			// label the clone stays at the position it was instantiated with.
			g.transform.parent = objectMaster.transform.parent;

			if (_positionObject != null)
			{
				g.transform.position = _positionObject.position;
			}
			return TypeStatus.Success;
		}
	}
}
