/*
 * Configures a Catapult from a behaviour tree and succeeds in one update. In Setup mode it passes
 * one Catapult.Param built from this node's data to the catapult; in Reset mode it calls Reset.
 * OnStart resolves the catapult from targetCatapult when given, or else from the node's own
 * GetObject with an empty key. For Setup, OnStart also resolves the target and bullet objects, and
 * OnSetReady reads the float parameter on each run.
 */
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// カタパルトの設置
	/// </summary>
	public class ActCatapult : Action
	{
		/// <summary>
		/// 配列のアルファベット名と合わせるとよい
		/// </summary>
		public enum Mode
		{
			Setup = 0,
			Reset = 1,
		}
		[System.Serializable]
		public struct Data
		{
			/// <summary>
			/// ターゲットとなるカタパルトのスクリプト
			/// </summary>
			public string targetCatapult;
			// 動作
			public Mode mode;
			public Catapult.Mode catapultMode;
			public string bulletLabel;
			public string targetLabel;
			public Vector2 position;
			public string parameterLabel;
		}
		public Data data;

		// カタパルトのスクリプト
		private Catapult _catapult;
		// シリアライズ不用
		private GameObject _refsObjectBullet;
		private GameObject _objectTarget;
		private float _parameter;

		public ActCatapult()
		{
			data = new Data();
		}

		public override string GetDispText()
		{
			return base.GetDispText();
		}

		/// <summary>
		/// 初回更新前に呼ばれる
		/// </summary>
		protected override void OnStart()
		{
			// スクリプト取得
			if (string.IsNullOrEmpty(data.targetCatapult))
			{
				_catapult = GetObject<Catapult>("");
			}
			else
			{
				_catapult = paramsControler.GetObject<Catapult>(data.targetCatapult);
			}
			// 設置ならばオブジェクトを得る
			if (data.mode == Mode.Setup)
			{
				// The target label must resolve to a MonoBehaviour; its GameObject is what the
				// catapult receives as target.
				_objectTarget = paramsControler.GetObject<MonoBehaviour>(data.targetLabel).gameObject;
				_refsObjectBullet = paramsControler.GetObject<GameObject>(data.bulletLabel);
			}

			if (_catapult == null)
			{
				Debug.LogWarning("Catapult が 設定されていません");
			}
		}

		/// <summary>
		/// 初回更新時に呼ばれる
		/// </summary>
		protected override void OnSetReady()
		{
			if (data.mode == Mode.Setup)
			{
				// Re-read on every OnSetReady, so a change to the labelled value between runs
				// reaches the next Param. Bullet and target stay as resolved in OnStart.
				_parameter = paramsControler.GetObject<float>(data.parameterLabel);
			}
		}

		/// <summary>
		/// 毎フレーム呼ばれる
		/// </summary>
		protected override TypeStatus OnUpdate()
		{
			switch (data.mode)
			{
				case Mode.Setup:
					// Each Setup update passes a new Param to AddList, built from the current data
					// and the values resolved above.
					_catapult.AddList(
						new Catapult.Param()
						{
							mode = data.catapultMode,
							bullet = _refsObjectBullet,
							target = _objectTarget,
							position = data.position,
							parameter = _parameter
						}
					);
					break;
				case Mode.Reset:
					_catapult.Reset();
					break;
			}
			return TypeStatus.Success;
		}
	}
}
