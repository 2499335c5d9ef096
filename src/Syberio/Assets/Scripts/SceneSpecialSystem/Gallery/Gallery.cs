/*
 * Scene controller for the gallery: once managers are ready it builds a nested stage, enemy and
 * animation menu from the filtered gallery data. A chosen entry is played by loading its scene
 * behind a transition image and handing the entry to that scene's GalleryScene. A state machine
 * (Idle, Menu, Camera) routes input each frame: Idle opens the menu, cycles the standing sprite or
 * steps through entries, and Camera pans and zooms. m_HandleLock blocks input and menu decisions
 * while an entry loads. LateUpdate applies the zoom and the clamped pan offset to the camera every
 * frame.
 */
using Manager;
using Manager.Costume;
using Menu;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// ファイル説明：ギャラリーを管理するためのスクリプト
/// 
/// </summary>
public class Gallery : SceneBehaviour, ISequenceObserver
{
    /// <summary>
    /// プロパティ宣言
    /// </summary>
    public override SceneType GetSceneType()
    {
        return SceneType.Gallery;
    }

    public enum State
    {
        BeforeSetup,
        Idle,
        Menu,
        Camera,
    }

    private State m_State = State.BeforeSetup;
    #region 参照系
    [LabelText("デフォルトキャラ")]
    public GameObject m_Labian;
    [LabelText("データベース")]
    public GalleryDB.GalleryData m_GalleryData;
    [LabelText("ガイド")]
    public Animator m_GuideAnimator;
    [LabelText("ステージセレクト")]
    public SelectMenu m_StageSelect;
    [LabelText("敵セレクト")]
    public SelectMenu m_EnemySelect;
    [LabelText("アニメセレクト")]
    public SelectMenu m_AnimSelect;
    [LabelText("最大ズームスケール")]
    public int m_MaxZoomScale;
    [LabelText("移動スピード")]
    public float m_MoveSpeed;
    [LabelText("トランジションアニメ")]
    public Animator m_Transition;
    [LabelText("トランジションImage")]
    public RawImage m_TransitionRawImage;
    [LabelText("モード変更SE")]
    public AudioClip m_ModeSE;
    private GalleryDataFilterList m_GalleryDataFilterList;
    public ClipArea m_ClipArea;
    private GalleryScene m_GalleryScene;
    private RenderTexture m_TransitionTex;
    private float m_DefaultOrthographicSize;
    private Coroutine m_AnimationCoroutine;
    #endregion
    #region マネージャー
    private InputManager m_InputManager;
    private SequenceManager m_SequenceManager;
    private CostumeManager m_CostumeManager;
    private UIManager m_UIManager;
    private TimeManager m_TimeManager;
    private SoundManager m_SoundManager;
    private AssetBundleManager m_AssetBundleManager;
    private DataManager m_DataManager;
    #endregion

    /// <summary>
    /// Entry point once managers finish setup; before it runs, m_HandleLock is true and m_State is
    /// BeforeSetup, so Update does nothing.
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        m_InputManager = Finder.GetManager<InputManager>();
        m_SequenceManager = Finder.GetManager<SequenceManager>();
        m_UIManager = Finder.GetManager<UIManager>();
        m_TimeManager = Finder.GetManager<TimeManager>();
        m_SoundManager = Finder.GetManager<SoundManager>();
        m_AssetBundleManager = Finder.GetManager<AssetBundleManager>();
        m_CostumeManager = Finder.GetManager<CostumeManager>();
        m_MainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        m_DataManager = Finder.GetManager<DataManager>();
        m_GalleryDataFilterList = new GalleryDataFilterList(m_GalleryData, m_DataManager);

        m_DataManager.saveData.SetFlag(FlagID.MentionGallery, false);

        // 立ち絵ははタイトル画面にてアップデートされているため、AllDataArrayの初期化のため呼び出しておく
        UpdateAllDataArray();

        // ※カメラ調節
        m_DefaultOrthographicSize = m_MainCamera.orthographicSize;
        // Default size and position become the base that LateUpdate divides by the zoom scale and
        // adds the pan offset to.
        m_OriginPosition = m_MainCamera.transform.position;
        // This texture is the render target PlayAnimation draws one frame into for the transition.
        m_TransitionTex = (RenderTexture)m_TransitionRawImage.mainTexture;
        m_TransitionRawImage.enabled = false;

        // セーブを踏まえたギャラリーのビジュアルリセット
        foreach (var oneStageData in m_GalleryDataFilterList.StageDataList)
        {
            foreach (var oneEnemyData in oneStageData.m_EnemyArray)
            {
                foreach (var oneData in oneEnemyData.m_DataArray)
                {
                    oneData.ResetSelectState();
                }
                oneEnemyData.ResetSelectState();
            }
            oneStageData.ResetSelectState();
        }

        m_UIManager.SetDeadUI(true);

        StandSprite(0);
        // 発見したステージを選択できるメニューとしてステージセレクトをセットアップ
        m_StageSelect.Setup(m_GalleryDataFilterList.StageDataList.Cast<MenuItemDataBase>().ToArray(),
            null,
            _ =>
            {
                // Cancelling the stage menu returns to Idle so Update handles input again.
                SetState(State.Idle);
            },
            stageItem =>
            {
                // Marks only the chosen stage as selected so AnimationIncrement can find it later.
                var stageData = (GalleryDB.OneStage)stageItem.ItemData;
                // ステージを選択状態にする
                foreach (var oneStageData in m_GalleryDataFilterList.StageDataList) oneStageData.m_IsSelected.Value = (oneStageData == stageData);
                m_EnemySelect.Setup(stageData.m_EnemyArray, null, _ =>
                {
                    // ステージ選択の目を起こしておく
                    m_StageSelect.SetIsActive(true);
                }, enemyItem =>
                {
                    var enemyData = (GalleryDB.OneEnemy)enemyItem.ItemData;
                    // Decisions in the animation menu are accepted only while no entry is loading,
                    // through the !m_HandleLock predicate.
                    m_AnimSelect.Setup(enemyData.m_DataArray, null,
                        _ =>
                        {
                            // 敵選択の目を起こしておく
                            m_EnemySelect.SetIsActive(true);
                        }, AnimationDecided,
                        () => !m_HandleLock);
                    m_AnimSelect.In();
                }, null);
                m_EnemySelect.In();
            }, null, null);
        // Input is unlocked only after every menu callback is wired.
        m_HandleLock = false;
        SetState(State.Idle);
    }

    /// <summary>
    /// ギャラリー演出決定ハンドル
    /// メニューアイテムから呼び出されたものに関しては演出選択状態をTrueにする
    /// </summary>
    /// <param name="menuItem"></param>
    private void AnimationDecided(MenuItem menuItem)
    {
        AnimationDecided((GalleryDB.OneData)menuItem.ItemData);
    }

    /// <summary>
    /// ギャラリー演出決定ハンドル
    /// </summary>
    /// <param name="oneData"></param>
	private void AnimationDecided(GalleryDB.OneData oneData)
    {
        // Any explicit choice ends first-animation mode, so Right in AnimationIncrement then steps
        // to the next entry.
        m_IsFirstAnimation = false;
        // 他の演出は停止する
        if (m_AnimationCoroutine != null) StopCoroutine(m_AnimationCoroutine);
        // ギャラリー演出の再生開始
        m_AnimationCoroutine = StartCoroutine(PlayAnimation(oneData));
    }

    IEnumerator PlayAnimation(GalleryDB.OneData inOneData)
    {
        bool fFromGameSceneChanged = false;

        // Held until the end of this coroutine; Update and the animation menu ignore input
        // meanwhile.
        m_HandleLock = true;
        // シーン違いなら、シーンロードから入る
        if (inOneData.m_StartSceneName != m_CurrentSceneName)
        {

            // トランジション
            m_MainCamera.targetTexture = m_TransitionTex;
            // Renders one frame into the transition texture, then shows it as a still image while
            // the scene underneath is swapped.
            yield return null;
            m_MainCamera.targetTexture = null;
            m_TransitionRawImage.enabled = true;
            m_Transition.Play("wait", 0, 0f);
            yield return null;

            AsyncOperation unload = null;
            if (!string.IsNullOrEmpty(m_CurrentSceneName))
            {
                // Unloading the old scene runs alongside registering the new one; the wait below
                // passes only when both are done, and on the first load there is nothing to
                // unload.
                unload = m_SequenceManager.UnloadSceneAsync(m_CurrentSceneName);
            }
            yield return StartCoroutine(m_SequenceManager.ResisterGallareyScene(inOneData.m_StartSceneName));
            yield return new WaitUntil(() => unload == null || unload.isDone);
            m_CurrentSceneName = inOneData.m_StartSceneName;
            m_GalleryScene = null;

            // ※カメラをリセット
            var sceneBase = m_SequenceManager.GetSceneRoot(m_CurrentSceneName);
            if (sceneBase != null)
            {
                // The loaded scene's own NormalCamera, if present, gives the new camera origin and
                // clip-area position and is then deactivated.
                var mainCamera = sceneBase.transform.Find("NormalCamera");
                if (mainCamera != null)
                {
                    // カメラ状態をリセット
                    m_OriginPosition = mainCamera.transform.position;
                    m_ClipArea.transform.position = mainCamera.transform.position;
                    mainCamera.gameObject.SetActive(false);
                }
                m_GalleryScene = sceneBase.GetComponent<GalleryScene>();

            }


            if (m_GalleryScene != null)
            {
                // Passes the damaged voice clips to the scene before signalling it that managers
                // are ready.
                m_GalleryScene.BeforeInitializeParam(new GalleryScene.Param() { m_DamagedClipArray = m_GalleryDataFilterList.DamagedVoiceClipList.ToArray() });
                m_GalleryScene.NotifyManagerSetupEnded();
            }
            yield return StartCoroutine(m_CostumeManager.Setup());
            m_CostumeManager.CacheClear();
            // ※アセットバンドル
            m_AssetBundleManager.ReleaseUnUseAssetBundle();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            yield return null;

            m_Transition.Play("out", 0, 0f);
            fFromGameSceneChanged = true;
        }

        m_Labian.SetActive(false);
        // ギャラリー再生
        if (m_GalleryScene != null)
        {
            m_GalleryScene.Play(inOneData);
            // If the scene did not change the standing sprite, the current sprite index is
            // reapplied (increment 0).
            if (!m_GalleryScene.isChangedSprite) StandSprite(0);
        }

        if (fFromGameSceneChanged)
        {
            yield return null;
            // Waits one frame so the out state is active, then until its normalizedTime reaches 1
            // before hiding the transition image.
            yield return new WaitWhile(() => m_Transition.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            m_TransitionRawImage.enabled = false;
        }
        m_HandleLock = false;
        yield return null;
    }

    /// <summary>
    /// 状態を設定
    /// </summary>
    /// <param name="inState"></param>
	private void SetState(State inState)
    {
        switch (inState)
        {
            case State.Idle:
                // Menu and BeforeSetup leave the guide animation as it is; only the stored state
                // changes.
                m_GuideAnimator.Play("default_mode", 0, 0f);
                break;
            case State.Camera:
                m_GuideAnimator.Play("zoom_mode", 0, 0f);
                break;
        }
        m_State = inState;
    }

    private int m_StandSpriteIndex = 0;
    private void StandSprite(int incrementCount)
    {
        // Wraps at both ends: with 3 sprites, index 2 plus 1 becomes 0 and index 0 minus 1 becomes
        // 2.
        var arr = m_StandSpriteArray;
        m_StandSpriteIndex += incrementCount;
        if (m_StandSpriteIndex >= arr.Length) m_StandSpriteIndex = 0;
        else if (m_StandSpriteIndex < 0) m_StandSpriteIndex = arr.Length - 1;
        // デフォルトの見た目にセット
        m_UIManager.UiLabine.SetDeadSprite(arr[m_StandSpriteIndex]);

        // Index 0 restores the full default look; any other index turns blinking off instead.
        if (m_StandSpriteIndex == 0)
        // 点滅することなく完全な姿に
        {
            m_UIManager.UiLabine.ResumeSprite();
            m_UIManager.UiLabine.mainAnimator.Play("default");
        }
        else
        // 消えるようなアニメになるのを防ぐ：どうせ、Updateでアニメの位置を管理してるし。。。
        {
            m_UIManager.UiLabine.uiBlink.SetBlinkMode(false);
        }
    }

    /// <summary>
    /// One flattened stage, enemy and data triple; m_AllDataArray lists them in menu order so Right
    /// and Left can cross enemy and stage boundaries.
    /// </summary>
    public class AllData
    {
        public GalleryDB.OneStage m_OneStage;
        public GalleryDB.OneEnemy m_OneEnemy;
        public GalleryDB.OneData m_OneData;
    }

    AllData[] m_AllDataArray;
    /// <summary>
    /// Finds the selected stage, enemy and data (index 0 at a level where none is selected), clears
    /// their flags, locates that triple in m_AllDataArray, then selects and plays its neighbour.
    /// </summary>
    private void AnimationIncrement(int incrementCount)
    {
        // 現在選択しているアイテムを取得する
        var oldOneStageData = m_GalleryDataFilterList.StageDataList.ToArray()[Mathf.Max(0, Array.FindIndex(m_GalleryDataFilterList.StageDataList.ToArray(), (item => item.m_IsSelected.Value)))];
        // 非選択状態にする
        oldOneStageData.m_IsSelected.Value = false;
        var oldOneEnemyData = oldOneStageData.m_EnemyArray[Mathf.Max(0, Array.FindIndex(oldOneStageData.m_EnemyArray, (item => item.m_IsSelected.Value)))];
        oldOneEnemyData.m_IsSelected.Value = false;
        var oldOneData = oldOneEnemyData.m_DataArray[Mathf.Max(0, Array.FindIndex(oldOneEnemyData.m_DataArray, (item => item.m_IsSelected.Value)))];
        oldOneData.m_IsSelected.Value = false;

        // Example: with 5 entries and the current one at index 4, Right gives 5 which wraps to 0;
        // Left from 0 gives -1 which wraps to 4.
        var index = Mathf.Max(0, Array.FindIndex(m_AllDataArray, (item => item.m_OneStage == oldOneStageData && item.m_OneEnemy == oldOneEnemyData && item.m_OneData == oldOneData)));
        // Before any entry has played, Right plays the current entry instead of the next; Left
        // always moves.
        if (!m_IsFirstAnimation || incrementCount <= 0) index += incrementCount;
        if (index < 0)
        {
            index = m_AllDataArray.Length - 1;
        }
        else if (index >= m_AllDataArray.Length)
        {
            index = 0;
        }

        // 次の演出状態を選択状態にする
        var newAllData = m_AllDataArray[index];
        newAllData.m_OneStage.m_IsSelected.Value = true;
        newAllData.m_OneData.m_IsSelected.Value = true;
        newAllData.m_OneEnemy.m_IsSelected.Value = true;
        AnimationDecided(newAllData.m_OneData);
    }

    Sprite[] m_StandSpriteArray;

    /// <summary>
    /// 重要
    /// 演目の参照データを更新する
    /// </summary>
    private void UpdateAllDataArray()
    {
        // Builds the sprite list and the flattened entry list; must run before StandSprite or
        // AnimationIncrement use them.
        m_StandSpriteArray = m_GalleryDataFilterList.StandSpriteDataList.Select(spriteData => spriteData.m_Sprite).ToArray();
        var allDataArray = new System.Collections.Generic.List<AllData>();
        // Stage => Enemy => Betu
        foreach (var oneStage in m_GalleryDataFilterList.StageDataList)
        {
            foreach (var oneEnemy in oneStage.m_EnemyArray)
            {
                foreach (var oneData in oneEnemy.m_DataArray)
                {
                    allDataArray.Add(new AllData { m_OneStage = oneStage, m_OneEnemy = oneEnemy, m_OneData = oneData });
                }
            }
        }
        // 演出のDBからAllDataArrayを生成
        m_AllDataArray = allDataArray.ToArray();
    }

    Vector3 m_OriginPosition, m_OffsetPosition;
    Camera m_MainCamera;
    int m_CurrentScale = 1;

    /// <summary>
    /// Starts true so Update ignores input until NotifyManagerSetupEnded finishes.
    /// </summary>
    bool m_HandleLock = true;

    private bool m_IsFirstAnimation = true;

    [ShowInInspector]
    private string m_CurrentSceneName;

    private void Update()
    {
        // ギャラリー演出再生中は参照とることはできない
        if (m_HandleLock) return;
        // ポーズ中にもギャラリーが参照されることを防ぐ
        if (m_TimeManager.isPause) return;

        switch (m_State)
        {
            case State.Idle:
                // At most one press is handled per frame, checked in this order.
                if (m_InputManager.GetButtonDown(InputValue.Attack))
                {
                    m_StageSelect.In();
                    SetState(State.Menu);
                }
                else if (m_InputManager.GetButtonDown(InputValue.Shoot))
                {
                    m_SoundManager.PlaySE(SOUND_TYPE.SE, m_ModeSE);

                    SetState(State.Camera);
                }
                else if (m_InputManager.GetButtonDown(InputValue.Down)) StandSprite(1);
                else if (m_InputManager.GetButtonDown(InputValue.Up)) StandSprite(-1);
                else if (m_InputManager.GetButtonDown(InputValue.Right)) AnimationIncrement(1);
                else if (m_InputManager.GetButtonDown(InputValue.Left)) AnimationIncrement(-1);
                return;
            case State.Menu:
                // Nothing here; the select menus take input until a stage-menu cancel returns to
                // Idle.
                return;
            case State.Camera:
                if (m_InputManager.GetButtonDown(InputValue.Shoot))
                {
                    m_SoundManager.PlaySE(SOUND_TYPE.SE, m_ModeSE);

                    SetState(State.Idle);
                }
                else
                {
                    var fVector2 = m_InputManager.GetAxisRawVec();
                    if (m_InputManager.GetButtonDown(InputValue.Attack))
                    {
                        // Attack zooms in and Jump zooms out, clamped to the range 1 through
                        // m_MaxZoomScale.
                        m_CurrentScale++;
                    }
                    else if (m_InputManager.GetButtonDown(InputValue.Jump))
                    {
                        m_CurrentScale--;
                    }
                    m_CurrentScale = Mathf.Clamp(m_CurrentScale, 1, m_MaxZoomScale);
                    if (fVector2.sqrMagnitude > 0f)
                    {
                        // Pan speed is divided by the zoom scale: at scale 2 the offset grows half
                        // as fast as at scale 1.
                        m_OffsetPosition += (Vector3)(Time.deltaTime * fVector2 * m_MoveSpeed / (float)m_CurrentScale);
                    }
                }
                return;
        }
    }
    private void LateUpdate()
    {
        // カメラの実体があるか
        if (m_MainCamera == null) return;
        var defaultOrthographicSize = m_DefaultOrthographicSize;

        // ズーム倍率
        float fScale = m_CurrentScale;

        Vector3 p;
        // カメラ移動に制約がある場合
        if (m_ClipArea != null)
        {
            // Clamps the target to the clip area's limits for the current zoom and writes the
            // result back into the offset, so panning past an edge builds up no hidden offset.
            var pwh = m_OriginPosition + m_OffsetPosition;
            m_ClipArea.m_ZoomScale = fScale;
            pwh.x = Mathf.Clamp(pwh.x, m_ClipArea.xCameraMin, m_ClipArea.xCameraMax);
            pwh.y = Mathf.Clamp(pwh.y, m_ClipArea.yCameraMin, m_ClipArea.yCameraMax);
            m_OffsetPosition = pwh - m_OriginPosition;
        }

        p = m_OriginPosition + m_OffsetPosition;

        // Example: default size 5 at scale 2 gives 2.5, halving the visible height.
        m_MainCamera.orthographicSize = defaultOrthographicSize / fScale;

        m_MainCamera.transform.position = p;
    }
}
