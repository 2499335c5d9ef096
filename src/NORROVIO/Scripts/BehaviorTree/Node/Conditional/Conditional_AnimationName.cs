/*
 * Tests the current state on layer 0 of a labelled Animator. ChangeState succeeds while that
 * state's name is animName. TimeOver also needs normalizedTime to have reached 1.0, that is, at
 * least one full play.
 */
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	public class Conditional_AnimationName : Conditional
	{
		[System.Serializable]
		public struct Data
		{
			public string label;
			public string animName;
			public CheckType checkType;
			public bool falseIsRunning;
		}

		public enum CheckType
		{
			ChangeState,
			TimeOver,
		}

		public Data data;

		Animator _animator;

		protected override void OnStart()
		{
			_animator = paramsControler.GetObject<Animator>(data.label);
		}

		protected override TypeStatus OnUpdate()
		{
			TypeStatus hit = TypeStatus.Failure;

			switch (data.checkType)
			{
				case CheckType.ChangeState:
					if (_animator.GetCurrentAnimatorStateInfo(0).IsName(data.animName))
					{
						hit = TypeStatus.Success;
					}
					else
					{
						hit = TypeStatus.Failure;
					}
					break;

				case CheckType.TimeOver:
					// In Unity, normalizedTime keeps growing past 1 on looping states, so a
					// looping state stays over this threshold after its first loop.
					if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
					{
						if (_animator.GetCurrentAnimatorStateInfo(0).IsName(data.animName))
						{
							hit = TypeStatus.Success;
						}
						else
						{
							hit = TypeStatus.Failure;
						}
					}
					else
					{
						hit = TypeStatus.Failure;
					}
					break;
			}

			// Turns Failure into Running, so the node waits for a match instead of failing.
			// Success passes through unchanged.
			if (data.falseIsRunning)
			{
				if (hit == TypeStatus.Failure)
				{
					return TypeStatus.Running;
				}
			}

			return hit;
		}
	}
}
