/*
 * Brings a labelled renderer to the front of its sorting layer. It gives the renderer an order one
 * above the highest order among renderers under the object tagged Root that share its layer.
 */
using System.Linq;
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActSortingLayer : Action
	{
		[System.Serializable]
		public struct Data
		{
			public string label;

			public SettingType settingType;
		}

		public enum SettingType
		{
			Highest,
		}

		public Data data;

		Renderer _renderer;   // Rendererコンポーネント
		GameObject _root;


		protected override void OnStart()
		{
			_renderer = paramsControler.GetObject<Renderer>(data.label);
			_root = GameObject.FindGameObjectWithTag("Root");
		}

		protected override TypeStatus OnUpdate()
		{
			//最も手前の順番に設定する
			int maxOrder = int.MinValue;
			// For example, orders 3 and 5 in the same layer give 6. If no renderer under Root
			// shares the layer, the order stays int.MinValue.
			var arrayRenderer = _root.GetComponentsInChildren<Renderer>().ToArray();
			foreach (var renderer in arrayRenderer)
			{
				if (renderer.sortingLayerID == _renderer.sortingLayerID && renderer.sortingOrder >= maxOrder)
				{
					maxOrder = renderer.sortingOrder + 1;
				}
			}

			_renderer.sortingOrder = maxOrder;

			return TypeStatus.Success;
		}
	}
}
