/*
 * Tries children left to right until one does not fail. A Running child's index is kept in
 * _indexCurrent, so the next tick resumes there without rerunning earlier children, and OnSetReady
 * sets it back to 0. Each child receives the previous child's retGameObject as its argGameObject.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class Selector : Composite
	{
		[System.Serializable]
		public struct Data
		{
			public string message;
			public bool isHiddenChildren;
		}
		public Data data;


		public override bool isHiddenChildren		{			get			{
				return data.isHiddenChildren;
			}
		}


		int _indexCurrent;


		public Selector()
		{
			data = new Data
			{
				isHiddenChildren = false
			};
		}

		protected override void OnInitialize()
		{
			//----------
			// XでGUIノードをソートする。左から順に
			children.Sort((Node nodeA, Node nodeB) => (int)((nodeA.dataGUI.rect.x - nodeB.dataGUI.rect.x) * 1000f));
		}
		protected override void OnSetReady()
		{
			_indexCurrent = 0;
		}


		protected override TypeStatus OnUpdate()
		{
			// ある程度処理を進んでから次のノードをチェック
			// 無限hループでバグを引き起こす可能性がある
			for (int i = _indexCurrent; i < children.Count; i++)
			{
				var node = children[i];
				node.argGameObject = argGameObject_Comp;
				node.retGameObject = null;
				var result = node.Update();
				argGameObject_Comp = node.retGameObject;

				switch (result)
				{
					//----------
					// 失敗した場合、次の行動を起こしてみる
					case TypeStatus.Failure:
						// A failure moves on to the next child within the same tick.
						continue;

					//----------
					// 子ノードの実行中しているのでset保持する
					case TypeStatus.Running:

						_indexCurrent = i;
						return TypeStatus.Running;
					//----------
					// いずれかの処理に成功したらなにもしない
					// -> 終了ステータス
					case TypeStatus.Success:
						// When the node finishes, the last object passed along becomes its
						// retGameObject and the internal value is cleared. A Failure after all
						// children have failed does the same.
						retGameObject = argGameObject_Comp;
						argGameObject_Comp = null;
						return TypeStatus.Success;
				}
			}
			
			// With no children, the loop does not run and the node fails at once.
			retGameObject = argGameObject_Comp;
			argGameObject_Comp = null;
			return TypeStatus.Failure;
		}

		public override string GetDispText()
		{
			var s = base.GetDispText();

			return s;
		}
	}
}
