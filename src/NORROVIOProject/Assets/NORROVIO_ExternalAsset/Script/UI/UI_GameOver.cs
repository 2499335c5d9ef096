/*
 * Plays the "Start" state of the sibling Animator once; isRunning stays true from Run until that
 * state's normalized time reaches 1, and then the Animator is disabled again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NORROVIO_UI
{
	public class UI_GameOver : MonoBehaviour
	{
		public bool isRunning = false;

		public void Run ()
		{
			isRunning = true;
			StartCoroutine (_Run ());
		}

		IEnumerator _Run ()
		{
			Animator animator = GetComponent<Animator> ();
			animator.enabled = true;
			animator.Play ("Start" );
			while (animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1f)
				yield return null;

			animator.enabled = false;
			isRunning = false;
		}
	}
}
