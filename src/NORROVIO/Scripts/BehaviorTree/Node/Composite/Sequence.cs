/*
 * Runs children left to right, moving to the next child as soon as the current one succeeds, all
 * within one tick while they keep succeeding. _indexCurrent, reset to 0 by OnSetReady, lets a
 * Running child resume on the next tick. Any Failure ends the node with Failure, and success of
 * the last child ends it with Success. The last child's retGameObject becomes this node's
 * retGameObject.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class Sequence : Composite
	{
		public override bool isHiddenChildren		{			get			{
				return data.isHiddenChildren;
			}
		}

		public override bool isValid		{			get			{
				return children.Count > 0;
			}
		}

		int _indexCurrent;

		public Sequence()
		{
		}

		public override string GetDispText()
		{
			var s = base.GetDispText();

			// Appends the power and nameAnime values as extra display lines.
			s += ("power: " + data.power + "\n");
			s += ("nameAnime: " + data.nameAnime + "\n");

			return s;
		}
		protected override void OnInitialize()
		{
			//----------
			// XでGUIノードをソートする。左から順に
			children.Sort((Node nodeA, Node nodeB) => (int)((nodeA.dataGUI.rect.x - nodeB.dataGUI.rect.x) * 1000f));
		}


		// 子ノード判定係数を更新する
		protected override TypeStatus OnUpdate()
		{
			// An index outside the children gives Failure, and so does having no children at all.
			if (_indexCurrent < 0)
			{
				return TypeStatus.Failure;
			}

			if (_indexCurrent >= children.Count)
			{
				return TypeStatus.Failure;
			}

			// ある程度処理を進んでから次のノードをチェック
			// 無限hループでバグを引き起こす可能性がある
			for (int i = 0; i < 100; i++)
			{
				//----------
				// 子ノードの実行
				var node = children[_indexCurrent];
				node.argGameObject = argGameObject_Comp;
				node.retGameObject = null;
				var result = node.Update();
				argGameObject_Comp = node.retGameObject;

				switch (result)
				{
					//----------
					// 実行中の場合はそのまま待機
					case TypeStatus.Running:
						return TypeStatus.Running;

					//----------
					// 失敗した場合はすぐに終了
					case TypeStatus.Failure:
						retGameObject = argGameObject_Comp;
						argGameObject_Comp = null;
						return TypeStatus.Failure;

					//----------
					// 全ての子ノードが成功してたら終了ステータス
					default:
						if (_indexCurrent + 1 < children.Count)
						{
							// 次のノード
							++_indexCurrent;
						}
						else
						{
							retGameObject = argGameObject_Comp;
							argGameObject_Comp = null;
							return TypeStatus.Success;
						}
						break;
				}
			}


			// Reached only when one tick would need more than 100 successive child updates. For
			// example, 101 children that all succeed at once throw here.
			throw new System.Exception("子ノードの実行チェックが100回も行われました");
		}

		protected override void OnSetReady()
		{
			_indexCurrent = 0;
		}

		[System.Serializable]
		public struct Data
		{
			public int power;
			public string nameAnime;    // 強制終了するアニメーション名
			public bool isHiddenChildren;
			public string message;
		}
		public Data data;
	}
}
