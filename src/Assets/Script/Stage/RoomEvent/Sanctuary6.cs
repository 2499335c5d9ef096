/*
 * Runs the room with two bosses, the mask and the priest. Setup places the player facing right
 * with control delegated, prepares both bosses, hides the mask and waits for the player to land.
 * The opening event then drops the mask from above and shakes the camera. It also plays the
 * priest's op2, whose "henshin" animation event triggers the mask's henshin. It then gives control
 * back, starts the boss BGM and the battle, and sets END_BOSS_EVENT_2. After both bosses are dead
 * it fades the BGM, plays the elevator end animation and changes scene.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

public class Sanctuary6 : MonoBehaviour, ISequenceObserver
{
    [LabelText("コックの落ちてくる場所")]
    public Transform m_FallTrs;
    [LabelText("コック戦闘初期位置")]
    public Transform m_MaskBattlePos;

    [LabelText("コック")]
    public CookMask m_Mask;
    [LabelText("神官")]
    public Priest m_Priest;

    #region イベント系

    [LabelText("落ち始める前の待機時間")]
    public float m_WaitBeforeFall;
    [LabelText("落ちてきた時の揺れ")]
    public ShakeCameraParam m_ShakeCameraParam;

    /// <summary>
    /// Seconds after both transformation animations finish before control returns to the player.
    /// </summary>
    [LabelText("キーフリー前待機")]
    public float m_WaitBeforeKeyFree;

    #endregion

    #region 撃破

    /// <summary>
    /// Seconds after the BGM fade starts before the elevator animation plays.
    /// </summary>
    [LabelText("撃破後待ち時間")]
    public float m_WaitBeforeSceneChange;
    [LabelText("次シーン名")]
    public string m_ChangeSceneName;

    #endregion

    [LabelText("ボスBGM")]
    public AudioClip m_BGM;
    [LabelText("プレイヤー初期座標")]
    public Transform m_PlayerInitPosition;
    [LabelText("エレベータアニメータ")]
    public Animator m_ElevatorAnimator;


    private SoundManager m_SoundManager;
    protected PlayerControler m_PlayerControler;
    protected Collider2D m_PlayerBody;

    public void NotifyManagerSetupEnded()
    {
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();
        m_SoundManager = Finder.GetManager<SoundManager>();


        
        StartCoroutine(ExecCoroutine());
    }

    private IEnumerator ExecCoroutine()
    {
        Finder.GetManager<SequenceManager>().manualFadeIn = true;

        m_PlayerControler.transform.position = m_PlayerInitPosition.position;
        m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
        m_PlayerControler.GetComponent<MoveAction>().Move(0.0f);
        m_PlayerControler.GetComponent<DirectionHandler>().Right();

        m_Mask.Setup();
        m_Priest.Setup();
        // The mask is set up and then hidden. The opening event activates it at m_FallTrs.
        m_Mask.gameObject.SetActive(false);

        GroundChecker groundChecker = m_PlayerControler.GetComponent<GroundChecker>();
        yield return new WaitUntil(() => { return groundChecker.isGround; });


        yield return StartCoroutine(ExecBossStartEvent());
        yield return StartCoroutine(ExecBossBattle());
    }

    private IEnumerator ExecBossStartEvent()
    {
        SequenceManager sequenceManager = Finder.GetManager<SequenceManager>();
        UIManager uiManager = Finder.GetManager<UIManager>();

        TransitionManager transitionManager = Finder.GetManager<TransitionManager>();
        DelegatableControl plyDelegate = m_PlayerControler.GetComponent<DelegatableControl>();
        // Control stays delegated for the whole opening event and is released only after the
        // transformation.
        plyDelegate.delegated = true;
        transitionManager.FadeIn();


        if (sequenceManager.firstInStage)
        {
            yield return new WaitWhile(() => { return uiManager.AnimatorBg.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f; });
        }

        yield return new WaitUntil(() => { return sequenceManager.isStateGame; });

        yield return new WaitForSeconds(m_WaitBeforeFall);

        m_Mask.transform.position = m_FallTrs.transform.position;
        m_Mask.gameObject.SetActive(true);

        GroundChecker groundChecker = m_Mask.GetComponent<GroundChecker>();
        // The camera shakes on the frame the mask reports it has landed.
        yield return new WaitUntil(() => { return groundChecker.isGround; });

        GameObject.FindWithTag("MainCamera").GetComponent<ShakeCamera>().CallShake(ShakeCamera.TypeShake.NORMAL, m_ShakeCameraParam);


        Animator priestAnimator = m_Priest.GetComponent<Animator>();
        priestAnimator.Play("op2", 0, 0.0f);
        Animator maskAnimator = m_Mask.GetComponent<Animator>();

        // Only the priest's "henshin" animation event string starts the mask's henshin, from time
        // 0.
        priestAnimator.GetComponent<VariousAnimEvent>().vaeStringFuncProp.Where((name) => { return name == "henshin"; }).Subscribe((_) => 
        {
            maskAnimator.Play("henshin", 0, 0.0f);
        });

        // Waiting a frame lets the animator enter op2 before normalizedTime is polled. Otherwise
        // the previous state's time could end the wait at once.
        yield return null;
        yield return new WaitWhile(() => { return priestAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });
        yield return new WaitWhile(() => { return maskAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });
        yield return new WaitForSeconds(m_WaitBeforeKeyFree);


        plyDelegate.delegated = false;

        m_SoundManager.PlaySE(SOUND_TYPE.BGM, m_BGM);

        m_Mask.SetEndEventMode();
        m_Priest.StartBattle();

        Finder.GetManager<DataManager>().StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_2, true);
    }

    private IEnumerator ExecBossBattle()
    {
        // 管理するオブジェクトの参照取得
        DeadAction maskDeadAction = m_Mask.GetComponent<DeadAction>();
        DeadAction priestDeadAction = m_Priest.GetComponent<DeadAction>();

        // Both deaths must have happened, so the order of the two waits does not change the
        // outcome.
        yield return new WaitUntil(() => { return maskDeadAction.isDied; });
        yield return new WaitUntil(() => { return priestDeadAction.isDied; });

        m_SoundManager.FadeOutBGM(2.0f);
        yield return new WaitForSeconds(m_WaitBeforeSceneChange);

        m_ElevatorAnimator.Play("elevator_boss_end", 0, 0.0f);
        // One frame lets the animator enter elevator_boss_end before its time is checked.
        yield return null;
        yield return new WaitWhile(() => { return m_ElevatorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });

        Finder.GetManager<SequenceManager>().ChangeScene(m_ChangeSceneName, null);
    }
}
