/*
 * Sets the delegated flag of a DelegatableControl found by label and waits for it to report
 * allApplied. On the first update the flag is written from data.on. Each update after that only
 * polls, returning Running until allApplied is true and Success then. If no control was found,
 * every update returns Failure.
 */
using System;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// Delegate指定スクリプトの制御
	/// 注：指定スクリプトでDelegateの実装が必要
	/// </summary>
	public class ActDelegate : Action
	{
		[Serializable]
		public struct Data
		{
			public string label;
			public bool on;    // 適用/解除
		};
		public Data data;

		DelegatableControl _delegatableControl;

		/// <summary>
		/// Startのオーバーライド実装用
		/// </summary>
		protected override void OnStart()
		{
			// 指定したオブジェクトからスクリプトを取得する
			_delegatableControl = paramsControler.GetObject<DelegatableControl>(data.label);
		}

		protected override TypeStatus OnUpdate()
		{
			if (_delegatableControl == null)
			{
				return TypeStatus.Failure;
			}
			// 初回更新時のみ
			if (isUpdateFirst)
			{
				_delegatableControl.delegated = data.on;
			}
			// 適用中かを判断
			if (_delegatableControl.allApplied)
			{
				return TypeStatus.Success;
			}
			return TypeStatus.Running;
		}
	}
}
