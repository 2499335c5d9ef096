/*
 * Runs a game-over sequence once the managers report setup done. The coroutine binds the player to
 * this object and raises the stage death count, capped at 2. It picks the portrait sprite and
 * animation by the count as it was before that raise. It then waits for any running transition to
 * end, waits m_WaitInput seconds and then for a key press, and fades out using the inspector fade
 * time. Finally it restores the transition speed and changes scene. The stored count reaches at
 * most 2, so the arrays should have entries for indices 0 to 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Sirenix.OdinInspector;

/***************************************************
 * ゲームオーバー 司祭
 * ゲームオーバー時にシーケンス、演出をさせるクラス
 * 使いかた
 * ゲームオーバーシーケンス用の
 * プレハブ直下にアタッチして
 * インスペクタから設定
 ****************************************************/
public class GoPriest : MonoBehaviour, ISequenceObserver
{
	#region 定数

    /// <summary>
    /// Key in the stage hash for the game-over count that _GameOver reads and then raises.
    /// </summary>
    private const HashConst.StageIntConst.ID DeadCountID = HashConst.StageIntConst.ID.DEAD_COUNT;

    #endregion

    #region フィールド

	/********************************
	 * 立ち絵の格納場所
	 ********************************/
	[LabelText("立ち絵")]
	public Sprite[] m_ArraySprite;

	/********************************
	 * アニメーション名の格納場所
	 ********************************/
	[LabelText("アニメーション名")]
	public string[] m_ArrayAnimName;

	/********************************
	 * ラビアンのアニメーターの格納場所
	 ********************************/
	[LabelText("ラビアン")]
	public Animator m_Animator;

	/********************************
	 * ユーザによる入力を受け付けるまでの時間
	 ********************************/
	[LabelText("入力受付待機")]
	public float m_WaitInput = 3f;

	/********************************
	 * フェードアウト時に補正をかける時間
	 ********************************/
	[LabelText("フェードアウトの時間")]
	public float m_FadeOutTime = 2f;

    #endregion

    #region externメソッド

	/********************************
	 * 準備終了通知
	 ********************************/
	public void NotifyManagerSetupEnded()
	{
		// The whole sequence lives in this coroutine, so deactivating this GameObject or
		// destroying the component stops it part-way.
		StartCoroutine(_GameOver());
	}

    #endregion

    #region privateメソッド
    
	/********************************
	 * seq2：シーケンス全実行
	 ********************************/
	private IEnumerator _GameOver()
	{
		var stageHash = Finder.GetManager<DataManager>().StageHash;

		//観測開始
		var player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
		var uiManager = Finder.GetManager<UIManager>();
		var transitionManager = Finder.GetManager<TransitionManager>();
		var playerManager = Finder.GetManager<PlayerManager>();
		var sequenceManager = Finder.GetManager<SequenceManager>();
		var inputManager = Finder.GetManager<InputManager>();

		player.Bind(gameObject, false);
		// The old count selects this game over's visuals, and the stored value moves up by one but
		// never past 2. Successive game overs read 0, 1, 2, then 2 again, because stored 2 reads
		// index 2 and writes Mathf.Min(2, 3) = 2.
		var deadCount = stageHash.GetInt(DeadCountID);
		stageHash.SetInt(DeadCountID, Mathf.Min(2, deadCount + 1));

		//撃破者の命令順
		uiManager.UiLabine.SetDeadSprite(m_ArraySprite[deadCount]);
		// Layer 0 at normalized time 0 restarts the clip from its first frame even if the animator
		// is already in that state.
		m_Animator.Play(m_ArrayAnimName[deadCount], 0, 0f);

		//1フレ待たない限りisPlayingがtrueにならない
		yield return null;

		//遷移中
		yield return new WaitWhile(()=>{ 	return transitionManager.isPlayingAnimation;});

		//3秒経つ ∧ ユーザによる入力 を受け付ける
		yield return new WaitForSeconds(m_WaitInput);
		// Input is polled only after the full wait has passed, so m_WaitInput is a minimum delay
		// before a press can end the scene, not a timeout.
		yield return new WaitUntil(()=>{ 	return inputManager.anyKeyDown;});

		//フェードアウトの遷移速度を変更
		transitionManager.uiTrasition.fadeOutTime = m_FadeOutTime;

		//フェードアウト開始
		transitionManager.FadeOut();

		//1フレ待たない限りisPlayingがtrueにならない
		yield return null;

		//遷移中
		yield return new WaitWhile(()=>{ 	return transitionManager.isPlayingAnimation;});

		//補正してから遷移
		transitionManager.uiTrasition.ResetSpeed();
		// ResetSpeed runs before the scene change so the fade-out time set above does not carry
		// over into later transitions.
		sequenceManager.ChangeScene("cage1","left");
	}

    #endregion
}
