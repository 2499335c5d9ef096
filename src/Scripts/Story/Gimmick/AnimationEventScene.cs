/*
 * Once NotifyManagerSetupEnded is called, this binds the player to this object, disables the
 * player's DamageWaitVoice, ignores input and sets manual fade-in. It then plays m_StateName from
 * the start and waits for it to reach normalized time 1.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

public class AnimationEventScene : MonoBehaviour, ISequenceObserver
{
	[LabelText("アニメーター")]
	public Animator m_Animator;

	[LabelText("アニメーション名")]
	public string m_StateName;

	InputManager m_InputManager;

	public void NotifyManagerSetupEnded()
	{
		m_InputManager = Finder.GetManager<InputManager>();
		// The coroutine starts only if this component is active and enabled when notified.
		if (isActiveAndEnabled)
			StartCoroutine(_GameOver());
	}

	IEnumerator _GameOver()
	{
		var playerObj = GameObject.FindGameObjectWithTag("Player");
		playerObj.GetComponent<PlayerControler>().Bind(gameObject, false);
		Finder.GetManager<SequenceManager>().manualFadeIn = true;
		playerObj.GetComponent<DamageWaitVoice>().enabled = false;
		m_InputManager.ignoreInput = true;

		if (m_Animator != null)
		{
			m_Animator.Play(m_StateName, 0, 0);
			yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
		}
	}
}
