using UnityEngine;

namespace Enemy.Farm
{
	/// <summary>
	/// 地面部からの寄生体発射管理
	/// </summary>
	public class PNestGroundShooter : ParasiteShooterBase
	{
	}
}
