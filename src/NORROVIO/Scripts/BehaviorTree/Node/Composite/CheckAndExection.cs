/*
 * Runs two children side by side: the left one, after sorting by editor x, is a condition and the
 * right one an action. The left child is updated each tick until it first succeeds. That success
 * is latched in _endJudgeNode, and the left child is not updated again until SetReady clears the
 * latch. The result, Success or Failure as chosen by resultType, is returned only once the latch
 * is set. RightWait also waits for the right child to stop Running, while NoRightWait stops at
 * once and calls SetReady(true) on the right child.
 */
using UnityEngine;
using System;



namespace NORROVIO.BehaviourTree
{
	public class CheckAndExection : Composite
	{
		public static readonly string[] arrayDescription = new string[]
		{
			"右Running中は待つ",
			"左終了で即終了"
		};

		public static readonly string[] arrayResutDescription = new string[]
		{
			"左の条件を満たしたらSuccess",
			"左の条件を満たしたらFailure"
		};


		public enum MultiType
		{
			RightWait,
			NoRightWait,
		}

		public enum ResultType
		{
			OK_Sucess,
			OK_Failuer,
		}

		[System.Serializable]
		public struct Data
		{
			public MultiType multiType;
			public bool isHiddenChildren;
			public string message;
			public ResultType resultType;
		}

		public Data data;

		private bool _endJudgeNode;

		public override bool isHiddenChildren
		{
			get
			{
				return data.isHiddenChildren;
			}
		}

		public override bool isValid
		{
			get
			{
				return children.Count == 2;
			}
		}

		/// <summary>
		/// The comparison scales x differences by 1000 and truncates, so children closer than 0.001
		/// in x compare as equal.
		/// </summary>
		protected override void OnInitialize()
		{
			//----------
			// XでGUIノードをソートする。左から順に
			children.Sort((Node nodeA, Node nodeB) => (int)((nodeA.dataGUI.rect.x - nodeB.dataGUI.rect.x) * 1000f));
		}

		protected override void OnSetReady()
		{
			_endJudgeNode = false;
		}

		protected override TypeStatus OnUpdate()
		{
			var nodeJudge = children[0];
			var nodeExection = children[1];
			var resultStatus = data.resultType == ResultType.OK_Sucess ? TypeStatus.Success : TypeStatus.Failure;

			// Under NoRightWait, the right child is not updated on the tick the latch is set.
			if (!_endJudgeNode && nodeJudge.Update() == TypeStatus.Success)
			{
				_endJudgeNode = true;
			}

			switch (data.multiType)
			{
				case MultiType.RightWait:
					if (nodeExection.Update() != TypeStatus.Running)
					{
						if (_endJudgeNode)
						{
							return resultStatus;
						}
					}
					break;
				case MultiType.NoRightWait:
					if (_endJudgeNode)
					{
						nodeExection.SetReady(true);
						return resultStatus;
					}
					else
					{
						nodeExection.Update();
					}
					break;
			}

			return TypeStatus.Running;
		}
	}
}
