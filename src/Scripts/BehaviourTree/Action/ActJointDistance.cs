/*
 * Eases a SpringJoint2D's distance from its current value to a target over a set time. OnStart
 * resolves the joint, the duration and the target distance, and OnSetReady resets the timer and
 * state. The first update records the starting distance, optionally applies frequency and damping,
 * and succeeds at once if the distance would barely change. Later updates interpolate along a
 * quarter sine or cosine curve and snap to the target when time runs out.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	public class ActJointDistance : Action
	{
		public enum Type
		{
			// 始点ゆっくり
			DEC,
			// 終点ゆっくり
			ACC,
		}
		[Serializable]
		public struct Data
		{
			public string label;

			public Type type;
			public string time;

			public string dist;

			// Detail パラメータを触れる
			public bool useDetail;
			public string dumpingRatio;
			public string frequency;
		}

		public Data data;

		//-----
		SpringJoint2D _springJoint2D;

		float _timeMax;

		float _distTo;

		float _distFrom;

		float _time;
		/// <summary>
		/// 0 means the start step has not run yet in this activation; 1 means easing is in
		/// progress.
		/// </summary>
		int _state;

		protected override void OnStart()
		{
			_springJoint2D = paramsControler.GetObject<SpringJoint2D>(data.label);
			_timeMax = paramsControler.GetObject<float>(data.time);
			_distTo = paramsControler.GetObject<float>(data.dist);
		}

		protected override void OnSetReady()
		{
			_time = 0;
			_state = 0;
		}

		protected override TypeStatus OnUpdate()
		{
			// 開始処理
			if (_state == 0)
			{
				_distFrom = _springJoint2D.distance;
				if (data.useDetail)
				{
					_springJoint2D.frequency = paramsControler.GetObject<float>(data.frequency);
					_springJoint2D.dampingRatio = paramsControler.GetObject<float>(data.dumpingRatio);
				}

				// 実質変化なし
				if (Mathf.Abs(_distTo - _distFrom) < 0.0001f)
				{
					return TypeStatus.Success;
				}
				_state = 1;
			}
			// Update 本体
			_time += Time.deltaTime;
			// 終了処理
			if (_time >= _timeMax || _timeMax == 0)
			{

				_springJoint2D.distance = _distTo;

				return TypeStatus.Success;
			}

			switch (data.type)
			{
				case Type.DEC:
					// DEC maps progress through sin. With time 1 and _time 0.5, sin(pi/4) is about
					// 0.71, so the distance is 71% of the way from start to target.
					_springJoint2D.distance = Mathf.Lerp(
						 _distFrom,
						 _distTo,
						Mathf.Sin(_time / _timeMax * Mathf.PI / 2)
					);
					break;
				case Type.ACC:
					// ACC maps progress through 1 - cos. At the same halfway point, 1 - cos(pi/4)
					// is about 0.29, so the distance is 29% of the way.
					_springJoint2D.distance = Mathf.Lerp(
						_distFrom,
						_distTo,
						1 - Mathf.Cos(_time / _timeMax * Mathf.PI / 2)
					);
					break;
			}

			// 継続
			return TypeStatus.Running;
		}

	}

}
