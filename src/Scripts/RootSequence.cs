/*
 * Drives the game's top-level flow as state functions that a HandlerStateFunc runs each frame.
 * Setup leads to NewSceneInit, which waits for the new scene's Root object and for manager setup
 * before moving to FirstInStage or Game. Game moves to GameOver when the player manager reports
 * game over, or to ChangeScene when a scene change is requested. GameOver passes on to
 * ChangeScene, which loads the next scene and returns to NewSceneInit. The longer states start
 * coroutines, and those coroutines switch the handler to the next state once their waits finish.
 * Managers are looked up in Start, after Awake has created the handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// ルートシーケンス
/// </summary>
public sealed class RootSequence : MonoBehaviour
{
    /// <summary>
    /// マネージャ
    /// </summary>
    private AllManager                      AllManager              { get; set; }
    private InputManager                    InputManager            { get; set; }
    private TransitionManager               TransitionManager       { get; set; }
    private PlayerManager                   PlayerManager           { get; set; }
    private UIManager                       UIManager               { get; set; }
    private SequenceManager                 SequenceManager         { get; set; }
    private SoundManager                    SoundManager            { get; set; }
    private AssetBundleManager              AssetBundleManager      { get; set; }

    /// <summary>
    /// シーケンスを管理するルーチン
    /// </summary>
    private HandlerStateFunc m_HandlerStatFunc;
    
    /// <summary>
    /// 何もボタンが押される事が無い時に、自動でシーンを
    /// 切り替えるまでの時間
    /// </summary>
    public float    KeyFreeTime;
    /// <summary>
    /// Filled from the loaded scene's SceneBehaviour during each NewSceneInit.
    /// </summary>
    public SceneType sceneType;

    /// <summary>
    /// ゲームの進行しているかどうか
    /// </summary>
    public bool isStateGame {
        get
        {
            if (m_HandlerStatFunc == null) return false;
            // True only while _ExecState_Game is the handler's current action, so FirstInStage,
            // GameOver and scene loading all read as not in game.
            return m_HandlerStatFunc.IsActionCurrent(_ExecState_Game);
        }
    }

    /// <summary>
    /// 初期化
    /// Awakeで初期化するのでScriptの実行順を設定する必要がある
    /// </summary>
    private void Awake()
    {
        m_HandlerStatFunc = new HandlerStateFunc();
    }
    
    /// <summary>
    /// 破棄してよいマネージャを取得し
    /// ゲームのセットアップを開始
    /// </summary>
    private void Start()
    {
        SequenceManager         = Finder.GetManager<SequenceManager>();
        AllManager              = Finder.GetManager<AllManager>();
        PlayerManager           = Finder.GetManager<PlayerManager>();
        UIManager               = Finder.GetManager<UIManager>();
        InputManager            = Finder.GetManager<InputManager>();
        TransitionManager       = Finder.GetManager<TransitionManager>();
        SoundManager            = Finder.GetManager<SoundManager>();
        AssetBundleManager      = Finder.GetManager<AssetBundleManager>();
        // Registers this sequence with the sequence manager before the first state runs.
        SequenceManager.SetSequence(this);

        // Setup only forwards to NewSceneInit, so the first scene goes through the same
        // initialisation as every later one.
        m_HandlerStatFunc.SetActionCurrent(_ExecState_Setup);
    }
    
    private void Update()
    {
        if(m_HandlerStatFunc != null)
        {
            m_HandlerStatFunc.Update();
        }
    }

    /// <summary>
    /// Setup状態のアップデート
    /// </summary>
    private void _ExecState_Setup()
    {
        m_HandlerStatFunc.SetActionCurrent(_ExecState_NewSceneInit);
    }

    /// <summary>
    /// ゲーム状態
    /// フェードインを走らせたり、シーン遷移命令が下ったり、プレイヤーが死んでゲームオーバーになると
    /// 次の状態の関数が呼ばれる
    /// </summary>
    private void _ExecState_Game()
    {
        // Phase 0 runs once to fade in, then phase 1 polls every frame. Game over is checked
        // first, so it wins when it and a scene change are both set in the same frame.
        switch (m_HandlerStatFunc.phase)
        {
            case 0:
                //セレクトシーンからの遷移を
                //挟んでいない場合
                if (!SequenceManager.manualFadeIn)
                {
                    TransitionManager.FadeIn();
                }
                // Cleared on each entry, so a manual fade applies to one scene only.
                SequenceManager.manualFadeIn = false;
                m_HandlerStatFunc.phase++;
                break;

            case 1:
                //ゲームオーバーになった場合
                if (PlayerManager.isGameOver)
                {
                    m_HandlerStatFunc.SetActionCurrent(_ExecState_GameOver);
                    return;
                }
                if (SequenceManager.changeSceneIsCalled)
                {
                    m_HandlerStatFunc.SetActionCurrent(_ExecState_ChangeScene);
                }
                break;
        }
    }

    /// <summary>
    /// 新しいシーンの初期化
    /// </summary>
    void _ExecState_NewSceneInit()
    {
        // The handler calls this every frame. Starting the coroutine only when isFirst is set
        // keeps it from being started again while it is still waiting.
        if (m_HandlerStatFunc.isFirst)
            
            StartCoroutine(_ExecCoroutine_NewSceneInit());
    }

    /// <summary>
    /// シーン切り替え時に実行
    /// </summary>
    private IEnumerator _ExecCoroutine_NewSceneInit()
    {
        SceneBehaviour world;
        GameObject root = null;

        while ((root = GameObject.FindGameObjectWithTag("Root")) == null) yield return null;
        while ((world = root.GetComponent<SceneBehaviour>()) == null) yield return null;
        
        //ゲームステージのフラグ初期化
        if (SequenceManager.firstInStage) {
            Finder.GetManager<DataManager>().StageFlagRefresh();
        }

        if (!SequenceManager.ignoreNextStageBgmClipSetting)
        {
            AudioClip clip = world.BgmClip;
            // CheckOverrideBGM can replace the clip by reference. A null result fades the BGM out
            // over 2 seconds instead of playing a clip.
            SequenceManager.CheckOverrideBGM(ref clip);
            if (clip != null)
                SoundManager.PlaySE(SOUND_TYPE.BGM, clip);
            else
                SoundManager.FadeOutBGM(2.0f);
        }

        // Cleared every time, so skipping the stage BGM applies to one scene initialisation only.
        SequenceManager.ignoreNextStageBgmClipSetting = false;

        //World情報の格納.
        sceneType = world.GetSceneType();
        
        var stage = world as Stage;
        if(stage != null && stage.isRestartScene)
        {
            SequenceManager.RegistRestartScene();
        }

        //すべてのシステムの初期化完了を通知
        AllManager.NotifyNewSceneStart();
        // Waits until the managers report setup done before observers are notified and unused
        // asset bundles are released.
        while (!AllManager.GetEndNewSceneSetup())
        {
            yield return null;
        }
        SequenceManager.NotifyAllObservers_ManagerSetupEnded();
        AssetBundleManager.ReleaseUnUseAssetBundle();

        // Unused assets are unloaded and a garbage collection runs before the scene's flow
        // continues.
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        //新しいシーンがゲーム画面だった場合
        if (world.inGame && SequenceManager.firstInStage)
        {
            Finder.GetManager<PlayerManager>().Resume();
            UIManager.AnimatorBg.gameObject.SetActive(true);

            if(stage.titleSprite != null)
                UIManager.UiMain.SetLcSpriteContainer(stage.m_TitleContainer);
        }
        else {
            if(UIManager.AnimatorBg != null)
                UIManager.AnimatorBg.gameObject.SetActive(false);
        }

        //初めてゲームに入った場合はタイトル表示を挟む
        if (!world.inGame || !SequenceManager.firstInStage)
        {
            m_HandlerStatFunc.SetActionCurrent(_ExecState_Game);
        }
        else
        {
            m_HandlerStatFunc.SetActionCurrent(_ExecState_FirstInStage);
        }
    }

    void _ExecState_FirstInStage()
    {
        // When manualFadeIn is set, neither the fade nor the title animation plays here. Game's
        // phase 0 clears the flag later.
        if (m_HandlerStatFunc.isFirst)
        {
            if (!SequenceManager.manualFadeIn)
            {
                TransitionManager.FadeIn();
                UIManager.AnimatorBg.Play("title");
            }
        }
        else {


            // After the first call, the title stays up until the handler's timer reaches
            // KeyFreeTime.
            if(m_HandlerStatFunc.timer >= KeyFreeTime) {
                    m_HandlerStatFunc.SetActionCurrent(_ExecState_Game);
                }
        }

    }

    /// <summary>
    /// ゲームオーバー状態
    /// ゲームオーバーの演出が実行される
    /// </summary>
    private void _ExecState_GameOver()
    {
        if (m_HandlerStatFunc.isFirst)
        {
            StartCoroutine(_ExecCoroutine_GameOver());
        }
    }
    /// <summary>
    /// ゲームオーバーのアニメーション終了と入力を待つルーチン
    /// </summary>
    private IEnumerator _ExecCoroutine_GameOver()
    {
        UIManager.RunGameOver();

        // Waits in order for the game-over animation to finish, then for any key, then for the
        // fade-out, before the restart is set up.
        while (UIManager.IsRunningGameOver()) { yield return null; }

        while (!InputManager.anyKeyDown) { yield return null; }
        
        TransitionManager.FadeOut();
        while (TransitionManager.isPlayingAnimation) { yield return null; }

        SequenceManager.SetupRestart();
        // ChangeScene then fades again and loads the scene that the sequence manager names as
        // next.
        m_HandlerStatFunc.SetActionCurrent(_ExecState_ChangeScene);
    }

    /// <summary>
    /// シーン切り替え
    /// </summary>
    private void _ExecState_ChangeScene()
    {
        if (m_HandlerStatFunc.isFirst)
            StartCoroutine(_ExecCoroutine_ChangeScene());
    }

    /// <summary>
    /// シーン切り替えコルーチン
    /// </summary>
    private IEnumerator _ExecCoroutine_ChangeScene()
    {
        TransitionManager.FadeOut();
        SoundManager.FadeOut(SOUND_TYPE.SE, 0.5f);
        // Lets one frame pass after starting the fade before isPlayingAnimation is polled.
        yield return null;

        while (TransitionManager.isPlayingAnimation) { yield return null; }

        TransitionManager.Loadding();

        //ロードする前に通知
        AllManager.NotifyBeforeLoadScene();

        string currentSceneName = SequenceManager.GetCurrentSceneName();
        string nextSceneName = SequenceManager.GetNextSceneName();

        // ギャラリーシーンが存在する場合
        if(!string.IsNullOrWhiteSpace(SequenceManager.gallareyScene))
        {
            AsyncOperation unloadGallery = null;
            unloadGallery = SequenceManager.UnloadSceneAsync(SequenceManager.gallareyScene);
            // The wait also ends when UnloadSceneAsync returns null. The gallery name is cleared
            // afterwards so the gallery is unloaded only once.
            yield return new WaitUntil(() => unloadGallery == null || unloadGallery.isDone);
            SequenceManager.gallareyScene = string.Empty;
        }

        LoadTimer.instance.Start("Unload Scene Time");
        // The current scene is fully unloaded before the next one is loaded. LoadTimer times both
        // steps under their labels.
        AsyncOperation asyncOpeOld = SequenceManager.UnloadSceneAsync(currentSceneName);
        while (!asyncOpeOld.isDone) { yield return null; }
        LoadTimer.instance.End("Unload Scene Time");

        LoadTimer.instance.Start("Load Scene Time");
        yield return StartCoroutine(SequenceManager.SceneLoader.LoadSceneAsync(nextSceneName));
        LoadTimer.instance.End("Load Scene Time");

        // Returning to NewSceneInit repeats the scene setup for the newly loaded scene.
        m_HandlerStatFunc.SetActionCurrent(_ExecState_NewSceneInit);
    }

}
