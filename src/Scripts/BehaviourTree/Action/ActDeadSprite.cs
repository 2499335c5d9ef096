/*
 * Passes a sprite, found by label in OnStart, to the UI manager's UiLabine through SetDeadSprite,
 * and succeeds at once. The UI manager is looked up on every update.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{

	/// <summary>
	///  ゲームオーバー
	/// </summary>
	public class ActDeadSprite : Action
	{
		[Serializable]
		public struct Data
		{
			public string label;
		};

		public Data data;

		Sprite _sprite;

		/// <summary>
		/// Startのオーバーライド実装用
		/// </summary>
		protected override void OnStart()
		{
			_sprite = paramsControler.GetObject<Sprite>(data.label);
		}

		protected override TypeStatus OnUpdate()
		{
			Finder.GetManager<UIManager>().UiLabine.SetDeadSprite(_sprite);
			return TypeStatus.Success;
		}


	}

}
