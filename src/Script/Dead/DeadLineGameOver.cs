/*
 * Falling death: calls DeadAction.FallDead on the player and raises game over in the same call,
 * with no wait.
 */
using UnityEngine ;

namespace DeadProcess
{
    /// <summary>
    /// 奈落に落ちて死ぬ
    /// </summary>
	public class DeadLineGameOver  : ProcessBase
	{
        protected override void OnStartProcess()
        {
			this.playerControler.GetComponent<DeadAction>().FallDead();
            playerManager.RiseGameOver();
        }
	}
}
