/*
 * Starts a timed spawning run on a ManyInstantiate component and waits for it to finish. OnStart
 * reads the component and its five count and time settings from their labels. On the first update
 * after OnSetReady the settings are copied onto the component before SustainExection is called.
 * From then on the node returns Running while isRunning is true and Success once it is false.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// 生成処理
	/// </summary>
	public class ActManyInstantiate : Action
	{
		#region Parameter
		[Serializable]
		public struct Data
		{
			public string label;
			public string instantiateNum;
			public string sustaimTime;
			public string exectionTimeMin;
			public string exectionTimeMax;

			public string maxInstanceNum;
		}
		public Data data;
		public bool _isFirst;

		ManyInstantiate _manyInstantiate;

		int _instantiateNum;
		int _maxInstanceNum;
		float _sustaimTime;
		float _exectionTimeMin;
		float _exectionTimeMax;

		#endregion


		protected override void OnStart()
		{
			_manyInstantiate = paramsControler.GetObject<ManyInstantiate>(data.label);
			_instantiateNum = paramsControler.GetObject<int>(data.instantiateNum);
			_maxInstanceNum = paramsControler.GetObject<int>(data.maxInstanceNum);
			_sustaimTime = paramsControler.GetObject<float>(data.sustaimTime);
			_exectionTimeMin = paramsControler.GetObject<float>(data.exectionTimeMin);
			_exectionTimeMax = paramsControler.GetObject<float>(data.exectionTimeMax);
		}
		
		protected override void OnSetReady()
		{
			_isFirst = true;
		}
		
		protected override TypeStatus OnUpdate()
		{
			if (_isFirst)
			{
				// The settings are written before SustainExection is called, so the run starts
				// with this node's values rather than the component's previous ones.
				_manyInstantiate.exectionTimeMin = _exectionTimeMin;
				_manyInstantiate.exectionTimeMax = _exectionTimeMax;

				_manyInstantiate.instantiateNum = _instantiateNum;
				_manyInstantiate.sustaimTime = _sustaimTime;
				_manyInstantiate.maxInstanceNum = _maxInstanceNum;
				_manyInstantiate.SustainExection();
				_isFirst = false;
			}
			// isRunning is checked in the same update as the start, so a run that finishes at once
			// gives Success with no Running step.
			if (_manyInstantiate.isRunning)
			{
				return TypeStatus.Running;
			}

			return TypeStatus.Success;
		}
	}
}
