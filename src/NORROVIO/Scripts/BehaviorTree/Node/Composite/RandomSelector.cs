/*
 * Picks one child at random on each SetReady, weighted by a float array stored under data.label.
 * Every update is then forwarded to that child alone and its status is returned. The child's
 * retGameObject is kept in argGameObject_Comp.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class RandomSelector : Composite
	{
		public Data data;


		public override bool isHiddenChildren		{			get			{
				return data.isHiddenChildren;
			}
		}

		float[] _arrayRate;
		int _indexCurrent;


		public RandomSelector()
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
		protected override void OnStart()
		{
			// ラベルから確率配列を取得する
			_arrayRate = paramsControler.GetObject<float[]>(data.label);
		}

		protected override void OnSetReady()
		{
			_indexCurrent = _DecideIndex();
		}


		protected override TypeStatus OnUpdate()
		{
			var index = _indexCurrent;

			var node = children[index];
			node.argGameObject = argGameObject_Comp;
			node.retGameObject = null;
			var result = node.Update();
			argGameObject_Comp = node.retGameObject;

			return result;
		}

		/// <summary>
		/// The rates are read as percentages on a cumulative scale against r in [0,100]. With
		/// {30,70}, r 45 gives index 1 and r exactly 30 gives index 0. If the rates sum to less
		/// than r, index 0 is returned.
		/// </summary>
		int _DecideIndex()
		{
			float r = Random.value * 100.0f;
			float pastRate = 0f;
			float nowRate = 0f;
			for (int i = 0; i < _arrayRate.Length; i++)
			{
				float rate = _arrayRate[i];

				nowRate += rate;

				if (pastRate <= r && r <= nowRate)
				{
					return i;
				}

				pastRate = nowRate;
			}

			return 0;
		}

		public override string GetDispText()
		{
			var s = base.GetDispText();

			return s;
		}


		[System.Serializable]
		public struct Data
		{
			public string message;
			public string label;            // 参照する配列のラベル
			public bool isHiddenChildren;
		}
	}
}
