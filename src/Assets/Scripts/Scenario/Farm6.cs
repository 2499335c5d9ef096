/*
 * Runs the village boss fight scene. On the first entry, with stage flag END_BOSS_EVENT_2 unset,
 * ExecBossStartEvent plays an opening with camera and player locked, starts the battle and sets
 * the flag. On later entries the player goes to the replay position, the opening actors are
 * hidden, and the battle starts after landing and a 0.8-second pause. Both paths then wait for the
 * boss's IsDeadEnd. If the player has died the coroutine simply ends; otherwise a victory
 * animation plays, clear flags are saved and Home is loaded.
 */
using UnityEngine;
using System.Collections;
using Sirenix.OdinInspector;

/// <summary>
/// 村のボス戦とそのイベント
/// </summary>
public class Farm6 : MonoBehaviour,ISequenceObserver
{
    #region SettingField
    [LabelText("カメラ初期位置")] public Transform m_InitCameraTransform;
    [LabelText("プレイヤー初期位置")] public Transform m_InitPlayerTransform;
    /// <summary>
    /// Used only once the opening event has already been seen.
    /// </summary>
    [LabelText("プレイヤー初期位置(リプレイ後)")] public Transform m_EndEventInitPlayerTransform;

    private DataManager m_DataManager;
    private PlayerControler m_PlayerController;
    private SequenceManager m_SequenceManager;

    [LabelText("豚本体")] public Enemy.Farm.BigPigBody m_PigBody;
    [LabelText("豚腕(左)")] public Enemy.Farm.BigPigArm m_BigPigArmL;
    [LabelText("豚腕(右)")] public Enemy.Farm.BigPigArm m_BigPigArmR;
    [LabelText("村人")] public Animator m_AnimatorFat;
    [LabelText("op豚")] public Animator m_AnimatorOpPigs;
    [LabelText("本体アニメータ")] public Animator m_Animator;
    [LabelText("BGM")]public AudioClip m_BGM;
    #endregion
    #region PublicMethod

    /// <summary>
    /// Caches the player and managers that both coroutines read, then starts the sequence.
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        m_PlayerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_DataManager = Finder.GetManager<DataManager>();
        m_SequenceManager = Finder.GetManager<SequenceManager>();
        StartCoroutine(ExecCoroutine());
    }
    #endregion
    #region PrivateMethod

    private IEnumerator ExecCoroutine()
    {
        SoundManager soundManager = Finder.GetManager<SoundManager>();

        // Manual fade-in is set on both paths, so the scene stays dark until this code calls
        // FadeIn.
        m_SequenceManager.manualFadeIn = true;
        if (!m_DataManager.StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_2))
        {
            m_SequenceManager.manualFadeIn = true;
            yield return StartCoroutine(ExecBossStartEvent());
        }
        else
        {
            var plyDelegate = m_PlayerController.GetComponent<DelegatableControl>();
            plyDelegate.delegated = true;

            var plyTransform = m_PlayerController.transform;
            plyTransform.position = plyTransform.position.SetXY( m_EndEventInitPlayerTransform.position);

            var transitionManager = Finder.GetManager<TransitionManager>();
            var groundChecker = m_PlayerController.GetComponent<GroundChecker>();

            // The opening villager and pigs are hidden because the opening does not replay.
            m_AnimatorFat.gameObject.SetActive(false);
            m_AnimatorOpPigs.gameObject.SetActive(false);

            yield return null;

            // Waits one frame, then waits for landing before fading in and returning input.
            yield return new WaitUntil(() => groundChecker.isGround);

            transitionManager.FadeIn();
            plyDelegate.delegated = false;
            soundManager.PlaySE(SOUND_TYPE.BGM, m_BGM);

            m_PigBody.DisplayWait();
            // Short pause between the boss's wait display and the start of its attacks.
            yield return new WaitForSeconds(0.8f);
            m_PigBody.StartBattle();

        }
        // Both paths meet here and wait until the boss reports its death sequence finished.
        yield return new WaitUntil(() => m_PigBody.IsDeadEnd);

        // If the player died, nothing is saved and no scene change happens here.
        if (m_PlayerController.GetComponent<DeadAction>().isDied)
        {
            yield break;
        }
        var playerAnimator = m_PlayerController.GetComponent<Animator>();
        playerAnimator.Play("ra_victory");
        yield return null;
        // Waits one frame, then waits for the victory animation to finish one pass.
        yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

        //クリアフラグ チャイルドフラグリセット
        var saveData = Finder.GetManager<DataManager>().saveData;
        // ギャラリーアンロック演出
        if (!saveData.IsFlag(FlagID.ClearFarm))
        {
            // Checked before ClearFarm is set, so MentionGallery is raised only on the first
            // clear.
            saveData.SetFlag(FlagID.MentionGallery, true);
        }
        saveData.SetFlag(FlagID.ClearFarm, true);

        // Returns to the Home scene with no entry name.
        Finder.GetManager<SequenceManager>().ChangeScene("Home", null);
    }

    /// <summary>
    /// Opening for a first entry. It locks the player and camera, fades in, plays the title
    /// animation up to its midpoint when firstInStage is set, places the player, and runs the three
    /// "op" animations. Then it starts the battle, plays the BGM, frees control and sets
    /// END_BOSS_EVENT_2.
    /// </summary>
    private IEnumerator ExecBossStartEvent()
    {
        var sequenceManager = Finder.GetManager<SequenceManager>();

        var mainCameraObj = GameObject.FindGameObjectWithTag("MainCamera");
        var mainCamera = mainCameraObj.GetComponent<CameraTransform>();

        var plyDelegate = m_PlayerController.GetComponent<DelegatableControl>();
        var moveAction = m_PlayerController.GetComponent<MoveAction>();
        var dirHandler = m_PlayerController.GetComponent<DirectionHandler>();

        var cameraDelegateController = mainCamera.GetComponent<DelegatableControl>();

        var transitionManager = Finder.GetManager<TransitionManager>();
        var uiManager = Finder.GetManager<UIManager>();
        var soundManager = Finder.GetManager<SoundManager>();
        sequenceManager.manualFadeIn = true;
        plyDelegate.delegated = true;
        cameraDelegateController.delegated = true;

        mainCamera.position = m_InitCameraTransform.position;
        transitionManager.FadeIn();

        // タイトルからならタイトル演出
        if (sequenceManager.firstInStage)
        {
            uiManager.AnimatorBg.Play("title",0, 0f);
            yield return new WaitWhile(() =>
                uiManager.AnimatorBg.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f);
        }
        // カメラとキャラの初期位置
        m_PlayerController.transform.position = m_InitPlayerTransform.transform.position;
        m_Animator.Play("op", 0, 0f);
        m_AnimatorFat.Play("op", 0, 0f);
        m_AnimatorOpPigs.Play("op", 0, 0f);

        yield return null;

        // Only the main animator's op state is awaited; the villager and pig animations are not
        // checked.
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

        // 豚突進開始
        m_PigBody.StartBattle();

        soundManager.PlaySE(SOUND_TYPE.BGM,m_BGM);
        // 操作解放
        plyDelegate.delegated = false;
        cameraDelegateController.delegated = false;
        // The flag is set only after the opening finishes, so a death after this point replays
        // through the shorter branch.
        Finder.GetManager<DataManager>().StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_2,true);
    }

    #endregion
}
