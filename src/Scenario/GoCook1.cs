/*
 * Plays the church cook's game-over cutscene once the scene's managers finish setup. The player is
 * bound to this object, then the cook's start animation runs until its loop state and a key press
 * is awaited. A slow fade-out, a portrait swap and a pause come next, followed by the end
 * animation under a slow fade-in and a final pause before game over. Fade durations come from the
 * fields, and ResetSpeed restores the default after each fade.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Collections;
using EasingCore;
using Sirenix.OdinInspector;

/// <summary>
/// 教会(主犯)のゲームオーバーイベント
/// </summary>
public class GoCook1 : MonoBehaviour ,ISequenceObserver
{
    // フェード設定
    [LabelText("フェードアウトの時間")]
    public float m_FadeOutTime = 4f;
    [LabelText("フェード後の待ち時間")]
    public float m_AfterFadeOutWait = 2f;
    [LabelText("フェードインの時間")]
    public float m_FadeInTime = 4f;

    // イベント設定
    [LabelText("立ち絵(開始時)")]
    public Sprite m_SpriteFirst;
    [LabelText("コックのアニメータ")]
    public Animator m_CookAnimator;
    [LabelText("立ち絵")]
    public Sprite m_Sprite;
    [LabelText("ゲームオーバー表示待機")]
    public float m_DispGameOverWait = 1f;

    InputManager m_InputManager;

    public void NotifyManagerSetupEnded() 
    {
        var playerObj = GameObject.FindGameObjectWithTag("Player");
        m_InputManager = Finder.GetManager<InputManager>();

        // プレイヤーのバインド
        var ply = playerObj.GetComponent<PlayerControler>();
        ply.Bind(this.gameObject, false);
        StartCoroutine(_GameOver());
    }

    // 教会イベント
    private IEnumerator _GameOver()
    {
        TransitionManager transitionManager = Finder.GetManager<TransitionManager>();
        UIManager uiManager = Finder.GetManager<UIManager>();

        // イベント終了までにプレイヤー設定
        uiManager.UiLabine.SetDeadSprite(m_SpriteFirst);

        var playerManager = Finder.GetManager<PlayerManager>();

        m_CookAnimator.Play("go_start", 0, 0f);

        yield return null;

        // The wait finishes only when the animator controller moves from go_start into a state
        // named go_loop.
        yield return new WaitUntil(() => m_CookAnimator.GetCurrentAnimatorStateInfo(0).IsName("go_loop"));

        yield return new WaitUntil(() => m_InputManager.anyKeyDown);

        // フェードアウトに時間をかける
        transitionManager.uiTrasition.fadeOutTime = m_FadeOutTime;

        transitionManager.FadeOut();

        yield return null;

        // Waits one frame after FadeOut so the transition has started, then waits until it ends.
        yield return new WaitWhile(() => transitionManager.isPlayingAnimation);
        transitionManager.uiTrasition.ResetSpeed();

        // ugui表示を元に戻す
        uiManager.UiLabine.SetDeadSprite(m_Sprite);

        yield return new WaitForSeconds(m_AfterFadeOutWait);

        // The end animation starts while the screen is still black, so it is already running as
        // the fade-in reveals it.
        m_CookAnimator.Play("go_end", 0, 0f);

        // フェードインに時間をかける
        transitionManager.uiTrasition.fadeInTime = m_FadeInTime;

        transitionManager.FadeIn();

        yield return null;

        yield return new WaitWhile(() => transitionManager.isPlayingAnimation);

        transitionManager.uiTrasition.ResetSpeed();


        yield return new WaitForSeconds(m_DispGameOverWait);

        // リスタート処理
        Finder.GetManager<PlayerManager>().RiseGameOver();

    }


}
