/*
 * Plays one configured animation after scene setup and waits for it to finish. It then fades out
 * through the UI camera's effect and, 0.7 seconds later, changes to the next scene. The player is
 * bound to this object before the coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// シークエンス管理クラス
/// </summary>
public class UndergroundGo1 : MonoBehaviour, ISequenceObserver
{

    [LabelText("アニメータ")]
    public Animator m_Animator;

    [LabelText("アニメーション名")]
    public string m_AnimName;

    [LabelText("次のシーン名")]
    public string m_NextSceneName;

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

        m_Animator.Play(m_AnimName, 0, 0);
        // Skipping a frame lets the animator enter the new state before normalizedTime is polled.
        yield return null;
        yield return new WaitWhile(()=>m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
        glid.FadeOut();
        yield return new WaitForSeconds(0.7f);
        sequenceManager.ChangeScene( m_NextSceneName, string.Empty);

    }
}
