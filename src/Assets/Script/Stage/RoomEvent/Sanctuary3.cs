/*
 * Runs the iron maiden boss room. After manager setup it turns off the exit door collider and
 * starts one coroutine. If the stage flag END_BOSS_EVENT is unset, that coroutine plays the
 * opening event and then the battle. The opening event takes control from the player, closes the
 * door, shakes the camera, raises both spears and the chain with accelerating moves, plays the
 * boss opening and sets the flag. Otherwise the coroutine rebuilds the room as the event leaves it
 * and goes straight to the battle. The battle pauses new boss and spear actions while a chain
 * holds the player, and it opens the door after the boss dies.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

public class Sanctuary3 : MonoBehaviour, ISequenceObserver
{
    [LabelText("本体")]
    public Ironmaiden m_Ironmaiden;

    [LabelText("鎖マネージャー")]
    public IronmaidenChainManager m_ChainManager;

    [LabelText("槍左")]
    public IronmaidenSpear m_SpearL;
    [LabelText("槍右")]
    public IronmaidenSpear m_SpearR;

    [LabelText("イベント鎖")]
    public Animator m_EventChain;

    /// <summary>
    /// Where the player is placed at the start of the opening event.
    /// </summary>
    [LabelText("イベント初期座標")]
    public Transform m_TrsInitPosition;

    /// <summary>
    /// The opening event goes on only once the player's body touches this collider.
    /// </summary>
    [LabelText("イベント開始範囲")]
    public Collider2D m_EventStartCol;

    [LabelText("ドアのアニメ")]
    public Animator m_DoorAnim;


    #region イベント系
    [LabelText("カメラが揺れだすまでの時間")]
    public float m_BeforeShakeTime;
    [LabelText("カメラの揺れ")]
    public ShakeCameraParam m_ShakeCameraParam;


    [LabelText("槍開始時間")]
    public float m_SpearStartTime;
    [LabelText("槍上がり速度")]
    public float m_SpearSpeedInit;
    [LabelText("槍上がり加速度")]
    public float m_SpearAccInit;
    [LabelText("二つ目の槍待ち")]
    public float m_SpearNextTime;
    [LabelText("鎖待ち")]
    public float m_ChainStartTime;
    [LabelText("鎖アニメ開始後待ち")]
    public float m_ChainEndAnim;
    [LabelText("鎖上がり速度")]
    public float m_ChainSpeedInit;
    [LabelText("鎖上がり加速度")]
    public float m_ChainAccInit;
    #endregion イベント系


    #region  再開始
    /// <summary>
    /// Where the player is placed when the opening event is skipped.
    /// </summary>
    [LabelText("リスタート開始位置")]
    public Transform m_RestartTrs;
    #endregion 再開始

    #region ボス死亡後
    [LabelText("ボス死亡後扉開けまで時間")]
    public float m_TimeOpenDoor;
    [LabelText("ドアのコライダ")]
    public Collider2D m_DoorCollider;

    #endregion ボス死亡後

    [LabelText("ボスBGM")]
    public AudioClip m_BGM;
    [LabelText("地鳴りBGM")]
    public AudioClip m_GroundBGM;

    protected PlayerControler m_PlayerControler;
    protected Collider2D m_PlayerBody;
    private SoundManager m_SoundManager;

    public void NotifyManagerSetupEnded()
    {
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();
        m_SoundManager = Finder.GetManager<SoundManager>();

        // Off until the boss falls, so the player can't leave through the door during the fight.
        m_DoorCollider.enabled = false;


        StartCoroutine(ExecCoroutine());
    }

    private IEnumerator ExecCoroutine()
    {
        // The flag is set only at the end of ExecBossStartEvent, so any later entry takes the else
        // branch.
        if (!Finder.GetManager<DataManager>().StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT))
        {
            // Raised on both branches. ExecBossBattle clears it when it starts.
            Finder.GetManager<SequenceManager>().manualFadeIn = true;

            yield return StartCoroutine(ExecBossStartEvent());

            yield return StartCoroutine(ExecBossBattle());
        }
        else
        {
            Finder.GetManager<SequenceManager>().manualFadeIn = true;

            m_PlayerControler.transform.position = m_RestartTrs.position;

            // Reproduces the state after the opening event, which lifts the chain by 2 units and
            // closes the door.
            m_EventChain.transform.Translate(0.0f, 2.0f, 0.0f);
            m_DoorAnim.Play("door_close");


            GroundChecker checker = m_PlayerControler.GetComponent<GroundChecker>();
            yield return null;

            // The player is faced left and the fade-in starts only after the player has landed at
            // the restart point.
            yield return new WaitUntil(() => { return checker.isGround; });


            // Matches the facing the opening event gives the player before the spears rise.
            m_PlayerControler.GetComponent<DirectionHandler>().Left();
            Finder.GetManager<TransitionManager>().FadeIn();

            yield return StartCoroutine(ExecBossBattle());
        }
    }

    private IEnumerator ExecBossStartEvent()
    {
        Finder.GetManager<TransitionManager>().FadeIn();

        SequenceManager sequence = Finder.GetManager<SequenceManager>();
        UIManager uiManager = Finder.GetManager<UIManager>();


        PlayerControler plyControl = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        DirectionHandler plyDirectionHandler = m_PlayerControler.GetComponent<DirectionHandler>();
        DelegatableControl plyDelegate = m_PlayerControler.GetComponent<DelegatableControl>();
        MoveAction plyMoveAction = m_PlayerControler.GetComponent<MoveAction>();
        GroundChecker plyGroundCheck = m_PlayerControler.GetComponent<GroundChecker>();

        if (sequence.firstInStage)
        {
            // On the first entry into the stage, waits until layer 0 of the UI background animator
            // is halfway through its state.
            yield return new WaitWhile(()=> { return uiManager.AnimatorBg.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f; });
        }

        // Control stays delegated while the player is stopped and moved to the event start point.
        // It is released only after landing.
        plyDelegate.delegated = true;

        plyMoveAction.Move(0.0f);
        plyControl.transform.position = m_TrsInitPosition.position;

        yield return new WaitWhile(() => { return plyGroundCheck.isSky; });
        plyDelegate.delegated = false;



        // The player moves freely until its body reaches the event start collider, then control is
        // delegated again.
        yield return new WaitUntil(() =>
        {
            return m_EventStartCol.IsTouching(m_PlayerBody);
        });

        plyDelegate.delegated = true;

        plyMoveAction.Move(0.0f);

        m_DoorAnim.Play("door_close");

        yield return new WaitForSeconds(m_BeforeShakeTime);
        GameObject.FindWithTag("MainCamera").GetComponent<ShakeCamera>().CallShake(ShakeCamera.TypeShake.NORMAL, m_ShakeCameraParam);
        // The ground rumble clip goes through the BGM channel and is later faded out like music.
        m_SoundManager.PlaySE(SOUND_TYPE.BGM, m_GroundBGM);


        yield return new WaitForSeconds(m_SpearStartTime);

        plyDirectionHandler.Left();
        m_SpearR.GetComponent<Animator>().Play("attack");
        // AccMove carries the spear from where it stands to its m_GamePositionTransform. The
        // coroutine waits for the move before the spear switches to wait.
        yield return StartCoroutine(CommonUtillity.AccMove(m_SpearR.transform, m_SpearR.transform.position, m_SpearR.m_GamePositionTransform.position, m_SpearSpeedInit, m_SpearAccInit));
        m_SpearR.GetComponent<Animator>().Play("wait");
        yield return new WaitForSeconds(m_SpearNextTime);
        m_SpearL.GetComponent<Animator>().Play("attack");
        yield return StartCoroutine(CommonUtillity.AccMove(m_SpearL.transform, m_SpearL.transform.position, m_SpearL.m_GamePositionTransform.position, m_SpearSpeedInit, m_SpearAccInit));
        m_SpearL.GetComponent<Animator>().Play("wait");
        yield return new WaitForSeconds(m_ChainStartTime);
        m_EventChain.Play("hold_attack");
        yield return new WaitForSeconds(m_ChainEndAnim);

        Animator ironAnimator = m_Ironmaiden.GetComponent<Animator>();
        // Restarts op from time 0 on layer 0 so the finish check below measures this playback.
        ironAnimator.Play("op", 0, 0.0f);


        // Lifts the chain by 2 units, the same offset the restart branch applies.
        yield return StartCoroutine(CommonUtillity.AccMove(m_EventChain.transform, m_EventChain.transform.position, m_EventChain.transform.position + Vector3.up * 2.0f, m_ChainSpeedInit, m_ChainAccInit));
        // Waits until op has played once through, when normalizedTime reaches 1.
        yield return new WaitWhile(() => { return ironAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });


        // This second shake uses a default ShakeCameraParam rather than the inspector value.
        GameObject.FindWithTag("MainCamera").GetComponent<ShakeCamera>().CallShake(ShakeCamera.TypeShake.NORMAL, new ShakeCameraParam());
        m_SoundManager.FadeOutBGM(0.5f);

        DataManager dataMan = Finder.GetManager<DataManager>();
        // Marks the event as done, so a later entry skips straight to the battle.
        dataMan.StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT, true);

        plyDelegate.delegated = false;
    }

    private IEnumerator ExecBossBattle()
    {
        Finder.GetManager<SequenceManager>().manualFadeIn = false;

        m_SoundManager.PlaySE(SOUND_TYPE.BGM, m_BGM);

        // 管理するオブジェクトの参照取得
        DeadAction plyDeadAction = m_PlayerControler.GetComponent<DeadAction>();
        DeadAction ironmaidenDeadAction = m_Ironmaiden.GetComponent<DeadAction>();



        // 戦闘開始
        m_Ironmaiden.BattleStart();
        m_ChainManager.BattleStart();
        m_SpearL.BattleStart();
        m_SpearR.BattleStart();


        // プレイヤーか本体のどちらかが死ぬまで
        while (true)
        {
            // Recomputed every frame, so the boss and spears start new actions again as soon as no
            // chain holds the player. The loop ends only when the boss dies, and the player's
            // death only pauses new actions.
            bool stop = m_ChainManager.ContainHoldChain();
            if (plyDeadAction.isDied) stop = true;
            m_Ironmaiden.StopNewAction = stop;
            m_SpearL.StopNewAction = stop;
            m_SpearR.StopNewAction = stop;

            if (ironmaidenDeadAction.isDied)
            {
                break;
            }
            yield return null;
        }

        // BGM停止
        m_SoundManager.FadeOutBGM(2.0f);

        Animator ironAnimator = m_Ironmaiden.GetComponent<Animator>();
        
        // Once the boss is dead, both spears start dying and the chains are ended.
        m_SpearL.StartDead();
        m_SpearR.StartDead();

        m_ChainManager.ChainEnd();
        Finder.GetManager<SoundManager>().FadeOutBGM(2.0f);

        // Waits until the boss's current animator state has finished one pass.
        yield return new WaitWhile(() => { return ironAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });

        // 放置してから開けるまで
        yield return new WaitForSeconds(m_TimeOpenDoor);

        m_DoorAnim.Play("door_open");
        // The door animation and its collider are turned on together.
        m_DoorCollider.enabled = true;
    }
}
