/*
 * Death process for a bound player: after 0.3 s it shows the dead UI, and one second later it
 * raises game over through PlayerManager.
 */
using System.Collections;
using UnityEngine ;
using UnityEngine.UI ;
using System.Collections.Generic ;

namespace DeadProcess {
	
	public class BindDead : ProcessBase
	{
		protected override void OnStartProcess ()
		{
			StartCoroutine(this._ExecCoroutine_GameOver() );
		}

		IEnumerator _ExecCoroutine_GameOver ()
		{
			yield return new WaitForSeconds( 0.3f );;
			uiManager.SetDeadUI(true);
			yield return new WaitForSeconds( 1.0f );
			playerManager.RiseGameOver();
		}
	}
}
