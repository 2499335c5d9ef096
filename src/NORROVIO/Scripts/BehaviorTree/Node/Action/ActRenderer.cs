/*
 * Shows or hides sprites. On each run it sets enabled on the labelled object's SpriteRenderer and
 * on every SpriteRenderer found among its children, then succeeds at once.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActRenderer : Action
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
			var ren = _target.GetComponent<SpriteRenderer>();
			if(ren != null)
			{
				ren.enabled = data.enabled;
			}

			//子オブジェクト検索
			var childRenderers = _target.GetComponentsInChildren<SpriteRenderer>();
			// Unity's GetComponentsInChildren skips inactive children by default, so sprites under
			// inactive objects keep their state.
			foreach(var child in childRenderers)
			{
				child.enabled = data.enabled;
			}

			return TypeStatus.Success;
		}
	}
}
