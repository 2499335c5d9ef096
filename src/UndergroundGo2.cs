/*
 * Shows a two-stage defeat screen. A first portrait and animation appear, and after a minimum
 * display time the routine waits for any key. The screen then fades out at a custom speed, swaps
 * to the second portrait, waits, and plays the second animation while fading back in. Finally it
 * raises game over. Fade times are written to the UI transition before each fade and reset
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// シークエンス管理クラス
/// </summary>
public class UndergroundGo2 : MonoBehaviour, ISequenceObserver
{
    [LabelText("アニメータ")]
    public Animator m_Animator;

    [LabelText("最初アニメーション名")]
    public string m_AnimNameFirst;

    [LabelText("最初の立ち絵")]
    public Sprite m_SpriteFirst;

    [LabelText("アニメーションを見せる時間")]
    public float m_TimeShowFirst;

    [LabelText("次のアニメーション名")]
    public string m_AnimNameNext;

    [LabelText("次の立ち絵")]
    public Sprite m_SpriteNext;
    [LabelText("フェードアウトの時間")]
    public float m_FadeOutTime = 4.0f;
    [LabelText("フェード後の待ち時間")]
    public float m_AfterFadeOutWait = 2.0f;
    [LabelText("フェードインの時間")]
    public float m_FadeInTime = 4.0f;  
    [LabelText("ゲームオーバー表示待機")]
    public float m_DispGameOverWait = 1.0f;

    public void NotifyManagerSetupEnded()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>().Bind(gameObject);
        StartCoroutine(_GameOver());
    }

    IEnumerator _GameOver()
    {
        TransitionManager m_TransitionManager = Finder.GetManager<TransitionManager>();
        UIManager m_UIManager = Finder.GetManager<UIManager>();
        PlayerManager m_PlayerManager = Finder.GetManager<PlayerManager>();
        InputManager m_InputManager = Finder.GetManager<InputManager>();

        NORROVIO.Camera.PostProcess.Glid glid = GameObject.FindWithTag("UICamera").GetComponent<NORROVIO.Camera.PostProcess.Glid>();
        SequenceManager sequenceManager = Finder.GetManager<SequenceManager>();

        glid.FadeIn();
        m_UIManager.UiLabine.SetDeadSprite(m_SpriteFirst);
        m_Animator.Play(m_AnimNameFirst, 0, 0);
        // Key presses during m_TimeShowFirst do not count, because the input check only begins
        // after this wait.
        yield return new WaitForSeconds(m_TimeShowFirst);

        yield return new WaitUntil(()=>m_InputManager.anyKeyDown); 

        m_TransitionManager.uiTrasition.fadeOutTime = m_FadeOutTime;
        m_TransitionManager.FadeOut();
        yield return null;
        // The extra frame lets the fade begin before isPlayingAnimation is polled. The speed reset
        // after the wait keeps the custom time from carrying into later fades.
        yield return new WaitWhile(()=>m_TransitionManager.isPlayingAnimation);
        m_TransitionManager.uiTrasition.ResetSpeed();
        
        m_UIManager.UiLabine.SetDeadSprite(m_SpriteNext);

        yield return new WaitForSeconds(m_AfterFadeOutWait);

        m_Animator.Play(m_AnimNameNext, 0, 0);
        m_TransitionManager.uiTrasition.fadeInTime = m_FadeInTime;
        m_TransitionManager.FadeIn();

        yield return null;
        yield return new WaitWhile(()=>m_TransitionManager.isPlayingAnimation);
        m_TransitionManager.uiTrasition.ResetSpeed();

        yield return new WaitForSeconds(m_DispGameOverWait);
        
        m_PlayerManager.RiseGameOver();
    }
}
