/*
 * Activates or deactivates the labelled GameObject with SetActive(data.enabled). The object is
 * resolved once at start and the node succeeds in a single tick.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActSetActive : Action
	{
		[System.Serializable]
		public struct Data
		{
			public string label;
			public bool enabled;
		}
		public Data data;


		GameObject _target;


		protected override void OnStart()
		{
			_target = paramsControler.GetGameObject(data.label);
		}


		protected override TypeStatus OnUpdate()
		{
			_target.SetActive(data.enabled);

			return TypeStatus.Success;
		}
	}
}
