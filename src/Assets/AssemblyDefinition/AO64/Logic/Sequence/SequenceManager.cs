/*
 * Tracks which scene is current, records scene changes requested by gameplay, and prepares each
 * newly loaded in-game scene. ChangeScene stores the next, previous and spawn-position names.
 * After the load, OnNewSceneStart clears the request and, for in-game scenes, runs a coroutine
 * that places the player, waits for grounded objects and resets the camera before reporting setup
 * done. nowChanging stays true from ChangeScene until NotifyAllObservers_ManagerSetupEnded. The
 * current scene name skips the resident scene, registered UI scenes and the gallery scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Manager.Sequence;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;

public class SequenceManager : ManagerBase
{
    [LabelText("シーングループデータ")]
    public SceneGroupData m_SceneGroupData;

    private string _nextSceneName;
    private string _prevSceneName = "";
    private string _changePositionName;
    private RootSequence _sequence;
    private HashSet<string> _hashUiScene;

    public PlayerManager player { get; private set; }
    public string gallareyScene { get; set; }
    public bool nowChanging { get; private set; } = true;
    public SceneLoader SceneLoader { get; private set; }
    public bool endNewSceneSetup { get; set; }
    public bool changeSceneIsCalled{ get; private set; }
    public bool manualFadeIn { get; set; }
    public bool ignoreNextStageBgmClipSetting { get; set; }
    public bool IsIgnoreArrowSound{ get; private set; }
    /// <summary>
    /// True when there is no previous scene, when the previous scene was Home, Sanctuary9 or Title,
    /// or when the current scene is Home.
    /// </summary>
    public bool firstInStage
    {
        get
        {
            if (string.IsNullOrEmpty(_prevSceneName)) 
            { 
                return true; 
            }
            if(_prevSceneName == "Home") 
            { 
                return true; 
            }
            if(GetCurrentSceneName() == "Home") 
            { 
                return true; 
            }
            if (_prevSceneName == "Sanctuary9") 
            { 
                return true; 
            }
            if (_prevSceneName == "Title") 
            { 
                return true;
            }
            return false;
        }
    }

    // シーンのリスタートをした際にここに保存する
    public string restartSceneName{ get; set; }

    /// <summary>
    /// These three state queries return false until SetSequence has supplied a sequence.
    /// </summary>
    public bool isStateGame
    {
        get
        {
            if (_sequence == null)
            {
                return false;
            }
            return _sequence.isStateGame;
        }
    }
    public bool isGameScene
    {
        get
        {
            if(_sequence == null)
            {
                return false;
            }
            return _sequence.sceneType == SceneType.InGame;
        }
    }
    public bool isGallery
    {
        get
        {
            if (_sequence == null)
            {
                return false;
            }
            return _sequence.sceneType == SceneType.Gallery;
        }
    }
    public bool definiteDead { get; private set; }

    public void SetDefiniteDead()
    {
       definiteDead = true; 
    }

    /// <summary>
    /// Returns the first loaded scene, in SceneManager order, that is not Resident, a registered UI
    /// scene or the gallery scene, or an empty string if there is none. It relies on Awake having
    /// created _hashUiScene.
    /// </summary>
    public string GetCurrentSceneName()
    {
        Scene scene;
        for(int i = 0; i < SceneManager.sceneCount; i++) 
        {
            scene = SceneManager.GetSceneAt(i);

            if (scene.name == "Resident"){ continue; }
            if (_hashUiScene.Contains(scene.name)){ continue; }
            if (gallareyScene == scene.name){ continue; }
            
            return scene.name;
        }

        return string.Empty;
    }
    
    public SceneGroupType GetCurrentSceneGroupType()
    {
        string name = GetCurrentSceneName();
        return GetSceneNameToSceneGroupType(name);
    }
    
    /// <summary>
    /// The first group whose name list contains the scene wins; the result is None when no group
    /// lists it, including for an empty name.
    /// </summary>
    public SceneGroupType GetSceneNameToSceneGroupType(string sceneName)
    {
        foreach (var gatu in m_SceneGroupData.m_SceneGroupArray)
        {
            if (gatu.m_SceneNameArray.Contains(sceneName))
            {
                return gatu.m_GroupType;
            }
        }

        return SceneGroupType.None;
    }
    
	/// <summary>
	/// SceneLoader is created in Start, so the Resister coroutines can load only after Start has
	/// run.
	/// </summary>
	void Start()
	{
		player = Finder.GetManager<PlayerManager>();
        SceneLoader = new SceneLoader(Finder.GetManager<AssetBundleManager>());
	}

    void Awake()
    {
        _hashUiScene = new HashSet<string>();
    }
    
    public void RegistRestartScene()
    {
        restartSceneName = GetCurrentSceneName();
    }

    /// <summary>
    /// The name is registered before loading, so GetCurrentSceneName skips the UI scene as soon as
    /// it appears.
    /// </summary>
    public IEnumerator ResisterUIScene(string uiSceneName)
    {
        _hashUiScene.Add(uiSceneName);
        yield return StartCoroutine(SceneLoader.LoadSceneAsync(uiSceneName));
    }

    /// <summary>
    /// Only one gallery scene is tracked; a new call replaces the stored name.
    /// </summary>
    public IEnumerator ResisterGallareyScene(string uiSceneName)
    {
        gallareyScene = uiSceneName;
        yield return StartCoroutine(SceneLoader.LoadSceneAsync(uiSceneName));
    }
    
    public AsyncOperation LoadStageSceneAsync(string sceneName)
    {
        return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Returns null for a blank name, so callers must check the result before using it.
    /// </summary>
    public AsyncOperation UnloadSceneAsync(string sceneName)
    {
        if (string.IsNullOrWhiteSpace(sceneName))
        {
            return null;
        }

        return SceneManager.UnloadSceneAsync(sceneName);
    }

    /// <summary>
    /// Returns the first root object tagged Root, or null when there is none.
    /// </summary>
    public GameObject GetSceneRoot(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        GameObject[] arrayRoot = scene.GetRootGameObjects();
        for (int i = 0; i < arrayRoot.Length; i++)
        {
            if (arrayRoot[i].CompareTag("Root"))
            {
                return arrayRoot[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Falls back to the current scene when no change is pending, for example after OnNewSceneStart
    /// has cleared it.
    /// </summary>
    public string GetNextSceneName()
    {
        if (string.IsNullOrEmpty(_nextSceneName))
        { 
            return GetCurrentSceneName(); 
        }
        return _nextSceneName;
    }

    public void SetSequence(RootSequence seq)
    {
        _sequence = seq;
    }

    /// <summary>
    /// Records the request without loading anything here; the current scene becomes the previous
    /// one, which firstInStage reads.
    /// </summary>
    public void ChangeScene(string inSceneName, string changePositionName = "")
    {
        nowChanging = true;
        _nextSceneName = inSceneName;
        _prevSceneName = GetCurrentSceneName();
        _changePositionName = changePositionName;
        changeSceneIsCalled = true;
    }

    /// <summary>
    /// Does nothing unless RegistRestartScene has stored a name; the empty position name makes
    /// GetScenePosition use the default spawn point.
    /// </summary>
    public void SetupRestart()
    {
        if (!string.IsNullOrEmpty(restartSceneName))
        {
            _prevSceneName = GetCurrentSceneName();
            _nextSceneName = restartSceneName;
            _changePositionName = string.Empty;
        }
    }
    
    /// <summary>
    /// Clears the pending change. Scenes that are not in-game report setup done at once and leave
    /// definiteDead as it was.
    /// </summary>
    protected override void OnNewSceneStart()
    {
        _nextSceneName = string.Empty;
        changeSceneIsCalled = false;

        if (!sceneBehaviour.inGame)
        {
            endNewSceneSetup = true;
            return;
        }

        endNewSceneSetup = false;
        definiteDead = false;

        StartCoroutine(_ExecCoroutine_SetupNewScene());
    }

    IEnumerator _ExecCoroutine_SetupNewScene()
    {
        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();

        GameObject player = GameObject.FindGameObjectWithTag("Player");

        // ステージのシステムを渡したコンポーネントを取得
        Stage stage = Finder.GetScriptWithTag<Stage>("Root");

        // プレイヤーのコンポーネントを取得
        PlayerControler playerControler = null;
        if (player != null)
        {
            playerControler = player.GetComponent<PlayerControler>();
        }

        // Moves the player's transform to the chosen spawn point.
        ScenePosition scenePosiion = GetScenePosition();
        if (scenePosiion != null)
        {
            scenePosiion.SetupPosition(playerControler.transform);
        }

        GameObject root = GameObject.FindGameObjectWithTag("Root");

        Finder.GetManager<EnemyManager>().SortEnemyRenderer();

        GroundChecker[] arrayGround = Finder.GetAllObjectsInChidren<GroundChecker>(root).ToArray();

        // Waits up to 2 seconds of scaled time for every active GroundChecker that is not skyFixed
        // to report ground; at 60 fps that is about 120 frames. A stage with noWaitGround skips
        // the wait.
        var timer = 2f;
        var flag = true;
        string example = string.Empty;
        if (stage != null && stage.noWaitGround)
        {
            flag = false;
        }
        
        while (timer > 0 && flag)
        {
            // Yields before checking, so objects get at least one frame to settle.
            yield return null;
            flag = false;
            foreach (var ag in arrayGround)
            {
                if (ag.skyFixed)
                {
                    continue;
                }
                if (ag.isActiveAndEnabled && !ag.isGround)
                {
                    example = ag.name;
                    flag = true;
                }
            }
            timer -= Time.deltaTime;
        }

        // A timeout logs one of the checkers still in the air, but setup continues.
        if (timer <= 0f)
        {
            UnityEngine.Debug.LogWarning("完全接地状態でないシーンの開始です( 誰か落下中です ) exp : " + example);
        }

        Camera mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>(); ;
        if (mainCamera != null)
        {
            InterpolationCamera interpolationCamera = mainCamera.GetComponent<InterpolationCamera>();
            if (interpolationCamera != null)
            {
                interpolationCamera.Reset();
            }
        }

        // One more frame passes before endNewSceneSetup is set.
        yield return null;

        endNewSceneSetup = true;
    }

    public override bool GetEndNewSceneSetup()
    {
        return endNewSceneSetup;
    }

    /// <summary>
    /// Among the enabled IStageBGMOverRider components under Root, the lowest priority value wins;
    /// priorities 3 and 1 pick the one with 1. The clip is left unchanged when none is enabled.
    /// </summary>
    public void CheckOverrideBGM(ref AudioClip audioClip)
    {
        // 他のギミックに見えない横取り時のBGMを該当オブジェクトに応じて変更する
        var overRode = Finder.GetAllObjectsInChidren<IStageBGMOverRider>(GameObject.FindGameObjectWithTag("Root"))
            .Where(overRider => overRider.EnabledBGMOverRide())
            .OrderBy(overRider => overRider.GetOverrideStageBGMPriority()).FirstOrDefault();
        if (overRode == null)
        {
            return;
        }

        audioClip = overRode.GetOverrideStageBGM();
    }

    /// <summary>
    /// Informs every ISequenceObserver under Root, then ends the scene change by clearing
    /// nowChanging.
    /// </summary>
    public void NotifyAllObservers_ManagerSetupEnded()
    {
        ISequenceObserver[] arraySeqObs = Finder.GetAllObjectsInChidren<ISequenceObserver>(GameObject.FindGameObjectWithTag("Root")).ToArray();
        for (int i = 0; i < arraySeqObs.Length; i++)
        {
            arraySeqObs[i].NotifyManagerSetupEnded();
        }

        nowChanging = false;
    }

    /// <summary>
    /// Picks the spawn point among active ScenePositions under Root, in the order Finder returns
    /// them. With the DEBUG_SCENE_POSITION flag set, only a position named debug (in any letter
    /// case) is accepted. Otherwise, an empty change name takes the first default position and a
    /// set name takes the first exact match.
    /// </summary>
    public ScenePosition GetScenePosition()
    {
        ScenePosition[] arrayScenePos = Finder.GetAllObjectsInChidren<ScenePosition>(GameObject.FindGameObjectWithTag("Root")).ToArray();
        for (int i = 0; i < arrayScenePos.Length; i++)
        {
            ScenePosition scenePos = arrayScenePos[i];
            if (!scenePos.isActiveAndEnabled)
            {
                continue;
            }

            // プレイヤーデバッグモード
            if (Finder.GetManager<DataManager>().StageHash.GetBool(HashConst.StageBoolConst.ID.DEBUG_SCENE_POSITION))
            {
                if (scenePos.positionName.ToLower() == "debug")
                {
                    return scenePos;
                }
                continue;
            }

            if ( string.IsNullOrEmpty(_changePositionName) && scenePos.isDefault)
            {
                return scenePos;
            }

            if (_changePositionName == scenePos.positionName)
            {
                return scenePos;
            }
        }
        return null;
    }

    public void QuitGame()
    {
        StartCoroutine(QuitGameCoroutine());
    }

    /// <summary>
    /// UnPause comes first so that, when it succeeds, Time.timeScale is 1 and the scaled
    /// WaitForSeconds below can elapse. BGM fades over one second while the screen transition
    /// plays, then a further second passes before quitting.
    /// </summary>
    IEnumerator QuitGameCoroutine()
    {
        Finder.GetManager<TimeManager>().UnPause();
        var soundManager = Finder.GetManager<SoundManager>();
        soundManager.FadeOutBGM(1f);
        TransitionManager trasition = Finder.GetManager<TransitionManager>();
        trasition.FadeOut();
        while (trasition.isPlayingAnimation)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        UnityEngine.Application.Quit();
    }

    public void SetIgnoreArrowSound(bool isIgnoreArrowSound)
    {
        IsIgnoreArrowSound = isIgnoreArrowSound;
    }
}
