/*
 * Waits while the player is bound, feeding a GachaGachaSystem that decides when the binding is
 * broken. OnStart builds that system once from the float values behind the threshold, decrease and
 * limitTime labels, and OnUpdate_Init resets it. Each update fails as soon as the player manager
 * reports the player no longer bound. Otherwise it forwards the system's Success or Running
 * result.
 */
using System;
using UnityEngine;

namespace NORROVIO.BehaviourTree
{

	/// <summary>
	/// プレイヤーのバインドが解除されるのを待つ
	/// 指定時間押しっぱなしにするとバインドを解除
	/// </summary>
	public class ActInputForBind : Action
	{
		[Serializable]
		public struct Data
		{
			public string threshold;			// バインドを取ったとみなす値
			public string decrease;				// 時間での加速
			public string limitTime;			// バインドを解除するかの時間
		}
		public Data data;

		GachaGachaSystem _gachaGachaSystem;

		public PlayerManager playerManger { get; private set; }
		/// <summary>
		/// 初回になる
		/// </summary>
		protected override void OnStart()
		{
			// プレイヤーのマネージャの取得
			playerManger = Finder.GetManager<PlayerManager>();

			// ガチャガチャのシステムに登録
			_gachaGachaSystem = new GachaGachaSystem(
				new GachaGachaSystem.Data
				{
					threshold = paramsControler.GetObject<float>(data.threshold),
					decrease = paramsControler.GetObject<float>(data.decrease),
					limitTime = paramsControler.GetObject<float>(data.limitTime)
				}
			);
		}

		protected override void OnSetReady()
		{
		}

		protected override void OnUpdate_Init()
		{
			_gachaGachaSystem.Reset();
		}

		/// <summary>
		/// 毎フレーム呼ばれる
		/// </summary>
		protected override TypeStatus OnUpdate()
		{
			if (!playerManger.isBinded)
			{
				// 他の処理によって解除されている場合
				return TypeStatus.Failure;
			}
			switch(_gachaGachaSystem.Update())
			{
				case GachaGachaSystem.TypeStatus.Success:
					return TypeStatus.Success;
				case GachaGachaSystem.TypeStatus.Running:
					return TypeStatus.Running;
			}
			// Any other result from the system is reported as Failure.
			return TypeStatus.Failure;
		}
	}
}
