/*
 * Looks up a component by path when the tree starts and registers it in the tree under data.label,
 * so other nodes can fetch it by that label. The component is wrapped in a BT_Object together with
 * this node's Data. Registration happens in OnStart only for the Start timing, the sole
 * TypeGetTiming value. Updates then report Success if something was registered and Failure
 * otherwise.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// ツリー用のオブジェクト取得
	/// </summary>
	public class ActGetObject : Action
	{
		/// <summary>
		/// 取得するタイミング
		/// </summary>
		public enum TypeGetTiming
		{
			Start,
		}
		[Serializable]
		public struct Data
		{
			public string label;
			// 次の処理まで待機
			public bool isWaitEndAnimation;

			public string path;

			public TypeGet typeGet;
			public TypeGetTiming typeGetTiming;
		}
		public Data data;

		BT_Object _loadedObject;

		protected override void OnInitialize()
		{
			base.OnInitialize();
		}

		protected override void OnStart()
		{
			// 取得するタイミングだったの取得
			if (data.typeGetTiming == TypeGetTiming.Start)
			{
				_SetBT_Object();
			}
			base.OnStart();
		}

		/// <summary>
		/// ラベルを元にオブジェクトを取得し登録する
		/// </summary>
		private void _SetBT_Object()
		{
			Component loadedObj = null;
			switch (data.typeGet)
			{
				// Only TypeGet.Label resolves anything here. Any other TypeGet value leaves
				// loadedObj null, so nothing is registered and every update fails.
				case TypeGet.Label:
					loadedObj = GetObject<Component>(data.path);
					break;
			}

			// 情報を登録
			if (loadedObj != null)
			{
				BT_Object b = new BT_Object();
				b.obj = loadedObj;
				b.data = data;
				tree.SetBT_Object(data.label, b);
				Debug.Log(loadedObj.name);
				_loadedObject = b;
			}
		}

		protected override TypeStatus OnUpdate()
		{
			if (_loadedObject == null)
			{
				return TypeStatus.Failure;
			}

			return TypeStatus.Success;
		}

	}
}
