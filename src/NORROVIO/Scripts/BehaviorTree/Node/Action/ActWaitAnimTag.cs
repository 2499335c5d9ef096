/*
 * Waits until an AnimationTag component reports that the tag data.pastName has been passed,
 * returning Running until then. OnUpdate_Init calls Reset on the component before polling, so only
 * passes after that reset are counted.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActWaitAnimTag : Action
	{
		[System.Serializable]
		public struct Data
		{
			public string label;
			public string pastName;
		}

		public Data data;
		public AnimationTag _animationTag;


		protected override void OnStart()
		{
			// 主人公のアニメーションタグコンポーネント
			_animationTag = paramsControler.GetObject<AnimationTag>(data.label);
		}


		protected override void OnUpdate_Init()
		{
			// アニメーションタグコンポーネントの判定をリセット
			_animationTag.Reset();
		}


		protected override TypeStatus OnUpdate()
		{
			if(_animationTag.PastAnimationTag(data.pastName))
			{
				return TypeStatus.Success;
			}

			return TypeStatus.Running;
		}
	}
}
