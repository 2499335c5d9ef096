/*
 * Starts a camera shake. OnStart finds the object tagged MainCamera and its ShakeCamera. Each run
 * passes the configured type and parameters to CallShake, then succeeds.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActShakeCamera : Action
	{
		[System.Serializable]
		public struct Data
		{
			public ShakeCamera.TypeShake typeShake;
			public bool isNoLimit;
			public float frequency;
			public float count;
			public float magnitude;
		}
		public Data data;
		public ShakeCamera shakeCamera
		{
			get;
			private set;
		}


		protected override void OnStart()
		{
			shakeCamera = GameObject.FindWithTag("MainCamera").GetComponent<ShakeCamera>();
		}


		protected override TypeStatus OnUpdate()
		{
			// magnitude is entered in hundredths, so 50 in data becomes 0.5.
			shakeCamera.CallShake(data.typeShake, new ShakeCameraParam
			{
				isNoLimit = data.isNoLimit,
				frequency = data.frequency,
				count = data.count,
				magnitude = data.magnitude / 100f
			});

			return TypeStatus.Success;
		}
	}
}
