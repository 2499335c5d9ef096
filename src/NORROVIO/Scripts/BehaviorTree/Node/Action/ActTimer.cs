/*
 * Waits a number of seconds, returning Running until the time has passed and then Success.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActTimer : Action
	{
		[System.Serializable]
		public struct Data
		{
			public float time;		// 経過時間
			public string label;
		}

		public Data data;


		//--- 実行開始時に初期化 ---//
		// 経過時間
		public float timePast
		{
			get;
			private set;
		}

		float time;



		//--- 実行中初めに初期化 ---//

		public ActTimer()
		{
			data = new Data
			{
				time = 3f
			};
		}
		public override string GetDispText()
		{
			var s = base.GetDispText();

			s += ("time: " + data.time + "\n");

			return s;
		}

		/// <summary>
		/// Each reset chooses the duration again: the labelled float when a label is set, otherwise
		/// data.time, which the constructor sets to 3.
		/// </summary>
		protected override void OnSetReady()
		{
			// タイマーを初期化
			timePast = 0f;

			if (!string.IsNullOrEmpty(data.label))
			{
				time = paramsControler.GetObject<float>(data.label);
			}
			else
			{
				time = data.time;
			}
		}

		protected override TypeStatus OnUpdate()
		{
			timePast += Time.deltaTime;

			// The comparison is strict. With time 1 and 0.5 s frames, the totals 0.5 and 1.0
			// return Running and 1.5 returns Success, and the first tick already counts.
			if (timePast > time)
			{
				return TypeStatus.Success;
			}
			else
			{
				return TypeStatus.Running;
			}
		}
	}
}
