/*
 * Game-over scene. It plays the baby's game_over animation at once, waits for UIManager setup and
 * then sets the dead sprite. It then waits for the transition animation to end, plus
 * m_WaitGameOver seconds (3 by default), and raises game over through PlayerManager.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Sirenix.OdinInspector;

// ゲームオーバーの時のビレッジ
public class VillageGo : MonoBehaviour
{
	[LabelText("赤ちゃんのAnimator")]
	public Animator m_Animator;
	[LabelText("ゲームオーバーが表示されるまで")]
	public float m_WaitGameOver = 3;
	[LabelText("立ち絵")]
	public Sprite m_Sprite;

	void Awake()
	{
		StartCoroutine(_GameOver());
	}

	IEnumerator _GameOver()
	{
		//  泣き開始
		m_Animator.Play("game_over");

		var managerManager = Finder.GetManager<UIManager>();

		//  シーンのセットアップが完了するのを待つ
		yield return new WaitUntil(() => { return managerManager.GetEndNewSceneSetup(); });

		// 立ち絵を設定
		managerManager.UiLabine.SetDeadSprite(m_Sprite);

		var trasitionManager = Finder.GetManager<TransitionManager>();

		//  アニメーションが終わるのを待つ
		yield return new WaitWhile(() => trasitionManager.isPlayingAnimation);

		yield return new WaitForSeconds(m_WaitGameOver);

		Finder.GetManager<PlayerManager>().RiseGameOver();
	}

}
