/*
 * Sets up a three-part boss and starts its fight after scene setup. A stage flag decides the path.
 * On the first visit an intro plays with player input disabled, the fade-in is triggered manually,
 * the forward part's opening clip runs to its end, and the flag is stored. On later visits the
 * intro is skipped. Both paths finish in the battle routine, which plays the boss music and starts
 * each active part.
 */
using System.Collections;
using System.Collections.Generic;
using NORROVIO.Camera;
using UnityEngine;
using Sirenix.OdinInspector;
using NORROVIO.Effect;

/// <summary>
/// シークエンス管理クラス
/// </summary>
public class Underground5 : MonoBehaviour, ISequenceObserver
{
    [LabelText("本体")]
    public SlugBoss m_SlugBoss;

    [LabelText("右手")]
    public SlugBossForward m_SlugBossForward;
    
    [LabelText("左手")]
    public SlugBossBackward m_SlugBossBackward;
    
    [LabelText("テスト用の初期位置")]
    public Transform m_DebugPosition;

    [LabelText("BGM")]
    public AudioClip m_BGM;

    protected PlayerControler m_PlayerControler;
    protected Collider2D m_PlayerBody;

    public void NotifyManagerSetupEnded()
    {
        // The player and its body collider are cached before the coroutine starts, so both
        // routines can use them.
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();

        StartCoroutine(ExecCoroutine());
    }

    IEnumerator ExecCoroutine()
    {
        // Each part is set up only if it is active and enabled, and the same check gates starting
        // its battle.
        if(m_SlugBoss.isActiveAndEnabled)
        {
            m_SlugBoss.Setup();
        }
        if(m_SlugBossForward.isActiveAndEnabled)
        {
            m_SlugBossForward.Setup();
        }
        if(m_SlugBossBackward.isActiveAndEnabled)
        {
            m_SlugBossBackward.Setup();
        }

        if(!Finder.GetManager<DataManager>().StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT))
        {
            // This is set before the intro, which itself calls FadeIn one frame after the opening
            // clip starts.
            Finder.GetManager<SequenceManager>().manualFadeIn = true;
            yield return StartCoroutine(ExecBossStartEvent());
            yield return StartCoroutine(ExecBossBattle());
        }
        else
        {
            yield return StartCoroutine(ExecBossBattle());
        }
    }

    IEnumerator ExecBossStartEvent()
    {
        TransitionManager trasitionManager = Finder.GetManager<TransitionManager>();
        
        m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
        m_PlayerControler.GetComponent<DirectionHandler>().Left();
        m_SlugBoss.StartBossEvent();
        m_SlugBossForward.StartBossEvent();
        m_SlugBossBackward.StartBossEvent();
        
        var slugBossForwardAnimator = m_SlugBossForward.GetComponent<Animator>();
        slugBossForwardAnimator.Play("f_op", 0, 0);

        // One frame passes after Play, so the animator reports the opening clip's state before the
        // fade and the wait below.
        yield return null;

        trasitionManager.FadeIn();

        yield return new WaitWhile(()=> slugBossForwardAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
        
        if(m_SlugBoss.isActiveAndEnabled)
        {
            m_SlugBoss.StartBattle();
        }
        if(m_SlugBossForward.isActiveAndEnabled)
        {
            m_SlugBossForward.StartBattle();
        }
        if(m_SlugBossBackward.isActiveAndEnabled)
        {
            m_SlugBossBackward.StartBattle();
        }

        m_PlayerControler.GetComponent<DelegatableControl>().delegated = false;
        // Storing the flag after the intro makes later loads take the else branch and go straight
        // to battle.
        Finder.GetManager<DataManager>().StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT, true);
    }

    IEnumerator ExecBossBattle()
    {
        Finder.GetManager<SoundManager>().PlaySE(SOUND_TYPE.BGM, m_BGM);

        if(m_SlugBoss.isActiveAndEnabled)
        {
            m_SlugBoss.StartBattle();
        }
        if(m_SlugBossForward.isActiveAndEnabled)
        {
            m_SlugBossForward.StartBattle();
        }
        if(m_SlugBossBackward.isActiveAndEnabled)
        {
            m_SlugBossBackward.StartBattle();
        }
        yield break;
    }
}
