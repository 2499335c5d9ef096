/*
 * Plays the eye boss's game-over cutscene. A stage integer counter picks the portrait and
 * animation for this death, advancing each time and wrapping to zero after the last entry. On a
 * non-final death, a key press starts this object's own fade animation and BGM fade, then
 * Sanctuary10 loads with entry "right". On the final death, the animation plays to its end and
 * game over is raised with Sanctuary9 as the restart scene.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;

/// <summary>
/// 目玉のボスゲームオーバーイベント
/// </summary>
public class GoEye1 : MonoBehaviour,ISequenceObserver
{
    #region Const
    const HashConst.StageIntConst.ID DeadCountID = HashConst.StageIntConst.ID.EYE_DEAD_COUNT;
    #endregion
    #region Setting
    [LabelText("立ち絵")]
    public Sprite[] m_ArraySprite;
    [LabelText("入力受付待機")]
    public float m_WaitInput = 3f;
    [LabelText("アニメーション名")]
    public string[] m_ArrayAnimName;
    [LabelText("ラビアン")]
    public Animator m_Animator;
    [LabelText("フェーダー")]
    public Animator m_FadeAnimator;
    #endregion
    #region PublicMethod
    public void NotifyManagerSetupEnded()
    {
        StartCoroutine(_GameOver());
    }
    #endregion
    #region Subroutine
    // 死亡イベント
    private IEnumerator _GameOver()
    {
        StageHash hash = Finder.GetManager<DataManager>().StageHash;
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        var player = playerObj.GetComponent<PlayerControler>();

        UIManager uiManager = Finder.GetManager<UIManager>();

        var transitionManager = Finder.GetManager<TransitionManager>();
        var playerManager = Finder.GetManager<PlayerManager>();
        var sequenceManager = Finder.GetManager<SequenceManager>();
        var inputManager = Finder.GetManager<InputManager>();

        player.Bind(this.gameObject, false);

        int deadCount = hash.GetInt(DeadCountID);

        // The last event is judged by the sprite count, but both arrays are indexed by deadCount
        // unclamped. Each needs at least deadCount + 1 entries: with three sprites, counts 0 to 2
        // are valid and count 2 is last.
        bool lastEvent = deadCount == m_ArraySprite.Length - 1;
        if (lastEvent)
        {
            hash.SetInt(DeadCountID, 0);
        }
        else
        {
            hash.SetInt(DeadCountID, deadCount + 1);
        }

        uiManager.UiLabine.SetDeadSprite(m_ArraySprite[deadCount]);


        m_Animator.Play(m_ArrayAnimName[deadCount], 0, 0f);

        yield return null;

        // Waits one frame, then waits for any screen transition still running.
        yield return new WaitWhile(() => transitionManager.isPlayingAnimation);

        // Input is ignored for m_WaitInput seconds after the animation starts.
        yield return new WaitForSeconds(m_WaitInput);

        if (!lastEvent)
        {
            yield return new WaitUntil(() => inputManager.anyKeyDown);
            m_FadeAnimator.gameObject.SetActive(true);
            // The fader object is activated before Play so its animator can run the fade state.
            m_FadeAnimator.Play("fade", 0, 0f);

            Finder.GetManager<SoundManager>().FadeOutBGM(2f);
            yield return null;
            // Waits one frame, then waits for one full pass of the fade before changing scene.
            yield return new WaitWhile(() => m_FadeAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

            // 暗闇から出る際の陣地
            sequenceManager.ChangeScene("Sanctuary10","right");
        }
        else
        {
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

            // リスタート処理
            sequenceManager.restartSceneName = "Sanctuary9";
            playerManager.RiseGameOver();
        }
    }
    #endregion
}
