/*
 * Updates all children in parallel each tick and combines their statuses. arrayResult records each
 * child's status, and a child is updated only while its entry is still Running, so finished
 * children keep their result. With judgeEnd set, the node ends as soon as the outcome is decided.
 * Otherwise it returns data.resultStatus when the chosen condition holds.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class MultiExection : Composite
	{
		public static readonly string[] arrayDescription = new string[]
		{
			"全て成功時",
			"全て失敗時",
			"一つでも成功時",
			"一つでも失敗時",
		};


		public enum MultiType
		{
			AllSuccess,
			AllFailure,

			OneSuccess,
			OneFailure,
		}

		[System.Serializable]
		public struct Data
		{
			public bool isHiddenChildren;
			public string message;
			public MultiType multiType;
			public TypeStatus resultStatus;
			public bool judgeEnd;
		}
		public Data data;


		public override bool isHiddenChildren		{			get			{
				return data.isHiddenChildren;
			}
		}

		public override bool isValid		{			get			{
				return children.Count > 0;
			}
		}

		/// <summary>
		/// OnSetReady rebuilds this with one Running entry per child. It must have run before
		/// OnUpdate, and its length must match children.Count.
		/// </summary>
		public TypeStatus[] arrayResult;


		protected override void OnInitialize()
		{
			//----------
			// XでGUIノードをソートする。
			children.Sort((Node nodeA, Node nodeB) => (int)((nodeA.dataGUI.rect.x - nodeB.dataGUI.rect.x) * 1000f));
		}

		protected override void OnSetReady()
		{
			arrayResult = new TypeStatus[children.Count];
			for (int i = 0; i < arrayResult.Length; i++)
			{
				arrayResult[i] = TypeStatus.Running;
			}
		}

		protected override TypeStatus OnUpdate()
		{
			// 出てくる成果物を入力する
			for(int i=0;i<children.Count;i++)
			{
				if (arrayResult[i] == TypeStatus.Running)
				{
					var node = children[i];
					// Each child receives the composite's argGameObject_Comp with its
					// retGameObject cleared, and what the children return is not passed on.
					node.argGameObject = argGameObject_Comp;
					node.retGameObject = null;
					arrayResult[i] = children[i].Update();
				}
			}


			// AllSuccess fails on the first Failure and AllFailure fails on the first Success.
			// OneSuccess and OneFailure succeed on their first match. When no entry is Running any
			// more, All types return Success and One types return Failure. For example, OneSuccess
			// with {Failure, Failure} gives Failure.
			if (data.judgeEnd)
			{
				for (int i = 0; i < children.Count; i++)
				{
					var status = arrayResult[i];
					switch (data.multiType)
					{
						case MultiType.AllSuccess:
							if (status == TypeStatus.Failure)
							{
								return TypeStatus.Failure;
							}
							break;
						case MultiType.AllFailure:
							if (status == TypeStatus.Success)
							{
								return TypeStatus.Failure;
							}
							break;
						case MultiType.OneSuccess:
							if (status == TypeStatus.Success)
							{
								return TypeStatus.Success;
							}
							break;
						case MultiType.OneFailure:
							if (status == TypeStatus.Failure)
							{
								return TypeStatus.Success;
							}
							break;
					}
				}

				if (System.Array.IndexOf(arrayResult, TypeStatus.Running) < 0)
				{
					return (data.multiType == MultiType.AllSuccess || data.multiType == MultiType.AllFailure) ? TypeStatus.Success : TypeStatus.Failure;
				}
				return TypeStatus.Running;
			}
			else
			{

				// A Running entry clears both all-flags, so the All conditions only hold once
				// every child has finished. With {Success, Running}, OneSuccess returns
				// resultStatus while AllSuccess stays Running. If the condition never holds,
				// Running is returned even after all children have finished.
				bool allSuccess = true;
				bool allFailure = true;
				bool oneSuccess = false;
				bool oneFailure = false;
				for (int i = 0; i < children.Count; i++)
				{
					var status = arrayResult[i];
					switch (status)
					{
						case TypeStatus.Success:
							allFailure = false;
							oneSuccess = true;
							break;
						case TypeStatus.Failure:
							allSuccess = false;
							oneFailure = true;
							break;
						default:
							allSuccess = false;
							allFailure = false;
							break;
					}
				}


				switch (data.multiType)
				{
					case MultiType.AllSuccess:
						if (allSuccess)
						{
							return data.resultStatus;
						}
						break;
					case MultiType.AllFailure:
						if (allFailure)
						{
							return data.resultStatus;
						}
						break;
					case MultiType.OneSuccess:
						if (oneSuccess)
						{
							return data.resultStatus;
						}
						break;
					case MultiType.OneFailure:
						if (oneFailure)
						{
							return data.resultStatus;
						}
						break;
				}

				return TypeStatus.Running;
			}
		}
	}
}
