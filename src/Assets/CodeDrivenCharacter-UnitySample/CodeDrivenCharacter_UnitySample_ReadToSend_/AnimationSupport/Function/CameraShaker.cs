/*
 * Lets animation events shake the main camera by label. The called method finds the first Data
 * entry in dataArray whose label matches and passes its layer and settings to
 * ShakeCamera.CallShake. An entry either shakes without limit at frequency shakes per second or,
 * with m_IsCountShake set, shakes m_ShakeCount times at one shake per waveLength.
 */
using UnityEngine;

using NORROVIO;
using Sirenix.OdinInspector;

namespace NORROVIO.AnimationSupport.Function
{
	/// <summary>
	/// Animationイベントからカメラ振動を呼ぶクラス
	/// </summary>
	public class CameraShaker : MonoBehaviour
	{
		[System.Serializable]
		public class Data
		{
			[LabelText ("イベント名")]
			public string	label;

			[LabelText("揺れレイヤー")]
			public ShakeCamera.TypeShake	typeShake;

			[LabelText("回数指定")]
			public bool m_IsCountShake;

			[LabelText("毎秒何回震えるか"), HideIf("m_IsCountShake", true)]
			public float	frequency = 4f;

			[LabelText("振動1回にかかる時間"), ShowIf("m_IsCountShake", true)]
			public float	waveLength = 0.25f;

			[LabelText("震える回数"), ShowIf("m_IsCountShake", true)]
			public int		m_ShakeCount = 1;

			/// <summary>
			/// Divided by 100 when sent, so the default 10 becomes 0.1 units.
			/// </summary>
			[LabelText("震えの強度(/100unit)")]
			public float	magnitude = 10f;
		}

		public Data[] dataArray;
		public ShakeCamera shakeCamera {get; private set;}

		void Awake()
		{
			// The MainCamera-tagged object must carry a ShakeCamera, because both shake methods
			// call it without a null check.
			shakeCamera = GameObject.FindWithTag("MainCamera").GetComponent<ShakeCamera>();
		}

		/// <summary>
		/// Always shakes without limit at frequency, even for entries set to count mode.
		/// </summary>
		public void CameraShaker_ShakeNoLimit(string label)
		{
			int index = System.Array.FindIndex(dataArray,
				data => data.label == label);
			// Labels with no matching entry are ignored.
			if (index < 0) {
				return;
			}
			var tmpData = dataArray[index];

			shakeCamera.CallShake(tmpData.typeShake,
				new ShakeCameraParam
				{
					isNoLimit = true,
					frequency = tmpData.frequency,
					magnitude = tmpData.magnitude / 100f
				});
		}

		public void CameraShaker_Shake(string label)
		{
			int index = System.Array.FindIndex(dataArray,
				data => data.label == label);
			if (index < 0) {
				return;
			}
			var tmpData = dataArray[index];

			// Guards the 1/waveLength below. For example, a waveLength of 0.25 gives a frequency
			// of 4.
			if(tmpData.waveLength <= 0f && tmpData.m_IsCountShake) {
				return;
			}

			shakeCamera.CallShake(tmpData.typeShake,
				new ShakeCameraParam
				{
					isNoLimit = !tmpData.m_IsCountShake,
					frequency = tmpData.m_IsCountShake ? 1f / tmpData.waveLength : tmpData.frequency,
					magnitude = tmpData.magnitude / 100f,
					count = tmpData.m_ShakeCount,
				});
		}
	}
}
