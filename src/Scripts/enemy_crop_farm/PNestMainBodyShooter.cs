using UnityEngine;

namespace Enemy.Farm
{
	/// <summary>
	/// 本体部からの寄生体発射管理
	/// </summary>
	public class PNestMainBodyShooter : ParasiteShooterBase
	{

	}
}
