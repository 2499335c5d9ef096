/*
 * Succeeds when the player's current additive status is named data.statusName and, if checkOwner
 * is set, its weaponOwner is the same WeaponOwner object as the labelled one. Otherwise it fails.
 * The status is read from PlayerManager on every tick.
 */
using UnityEngine;

namespace NORROVIO.BehaviourTree
{
	public class Conditional_AdditiveStatus : Conditional
	{
		[System.Serializable]
		public struct Data
		{
			public string statusName;
			public bool checkOwner;
			public string ownerLabel;
		}

		public Data data;

		public WeaponOwner _ownerCheck;

		public PlayerManager _playerManager;

		protected override void OnStart()
		{
			// WeaponOwner取得
			_ownerCheck = paramsControler.GetObject<WeaponOwner>(data.ownerLabel);

			_playerManager = Finder.GetManager<PlayerManager>();
		}

		protected override TypeStatus OnUpdate()
		{
			var additive = _playerManager.playerControler.additiveStatus;
			// nullならエラー
			if (additive == null)
			{
				return TypeStatus.Failure;
			}

			// ステータス名が一致しているか
			if (additive.statusName != data.statusName)
			{
				return TypeStatus.Failure;
			}

			// 持ち主が一緒か
			if (!data.checkOwner)
			{
				// With checkOwner off, the WeaponOwner fetched in OnStart is not consulted.
				return TypeStatus.Success;
			}
			else if (_ownerCheck == additive.weaponOwner)
			{
				return TypeStatus.Success;
			}

			return TypeStatus.Failure;
		}
	}
}
