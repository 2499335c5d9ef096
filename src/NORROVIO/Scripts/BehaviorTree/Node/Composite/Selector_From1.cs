/*
 * Works like a selector but restarts from the first child every tick. Children are updated in
 * order until one returns Running or Success. Each child after that one calls SetReady(true)
 * instead of being updated. The node returns Failure if every child fails.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public partial class Selector_From1 : Composite
	{
		int _indexCurrent;


		public Selector_From1()
		{
			data = new Data
			{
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
		}


		protected override TypeStatus OnUpdate()
		{
			TypeStatus result = TypeStatus.Failure;

			for (int i=0;i< children.Count;i++)
			{
				var node = children[i];
				node.argGameObject = argGameObject_Comp;
				node.retGameObject = null;
				if (result == TypeStatus.Failure)
				{
					var r = node.Update();
					argGameObject_Comp = node.retGameObject;
					switch(r)
					{
						case TypeStatus.Failure: break;//RunningかSuccessになったら抜ける
						case TypeStatus.Running:
							result = TypeStatus.Running;
							break;

						case TypeStatus.Success:
							result = TypeStatus.Success;
							break;
					}
				}
				else
				{
					// For example, with three children where the second returns Running, the first
					// and second are updated, the third gets SetReady(true), and the result is
					// Running.
					node.SetReady(true);
				}
			}

			retGameObject = argGameObject_Comp;
			argGameObject_Comp = null;
			return result;
		}

		public override string GetDispText()
		{
			var s = base.GetDispText();

			return s;
		}
	}
}
