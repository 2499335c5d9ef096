/*
 * Hands a sprite to an Eat_Status found by label. OnStart resolves the component. Each update
 * writes data.sprite into eatSprite, sets isEat to true and returns Success at once.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// 1に入れた情報を、2のスクリプトへ反映
	/// </summary>
	public class ActEat : Action
	{
		[Serializable]
		public struct Data
		{
			// 最初に指定する
			public string label;

			public Sprite sprite;
		}
		public Data data;
		public Eat_Status eatStatus { get; private set; }

		public ActEat()
		{
			data = new Data();
		}

		protected override void OnStart()
		{
			eatStatus = paramsControler.GetObject<Eat_Status>(data.label);
		}

		protected override TypeStatus OnUpdate()
		{
			eatStatus.eatSprite = data.sprite;
			eatStatus.isEat = true;
			
			return TypeStatus.Success;
		}
	}
}
