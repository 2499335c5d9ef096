/*
 * Plays a farm-stage death cutscene as a coroutine that starts once the scene's managers finish
 * setup. A stage-wide death counter picks the DeadAnim entry to play. The counter advances on each
 * run and wraps to zero after the final entry, and the final entry ends by raising game over. On
 * any other entry the player restarts at a set point with a slowing status, then walks into a
 * trigger that spawns a pig villager and starts pinch music. Touching the weapon collider first
 * runs HortenseEvent, which stops the main coroutine and restores the player. Touching the pig's
 * game-over collider first fades out and reloads the current scene.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using Sirenix.OdinInspector;
using EasingCore;
using Enemy.Farm;

/// <summary>
/// 村の後半死んでから再開イベント
/// </summary>
public class Farm3Go : MonoBehaviour,ISequenceObserver
{
    #region Enum,Const
    /// <summary>
    /// Stage integer key holding how many deaths this event has counted. _GameOver reads it and
    /// rewrites it at the start of every run.
    /// </summary>
    const HashConst.StageIntConst.ID DeadCountID = HashConst.StageIntConst.ID.DEAD_COUNT;
    #endregion

    #region SettingField

    [LabelText("再生アニメータ")] public Animator m_Animator;
    /// <summary>
    /// One entry per death, indexed by the stored death count clamped to the array range. The last
    /// entry ends in game over instead of a restart.
    /// </summary>
    [LabelText("GameOverアニメ")] public DeadAnim[] m_DeadAnims;
    [LabelText("プレイヤー開始位置")] public Transform m_RestartTransform;
    [LabelText("イベント中カメラ位置")] public Transform m_EventCameraTransform;
    [LabelText("イベント後剣を見せるカメラ位置")] public Transform m_SwordCameraTransform;
    [LabelText("剣を見せる時間")] public float m_SwordShowTime =1.5f;
    /// <summary>
    /// Seconds between handing the camera back and handing player input back.
    /// </summary>
    [LabelText("カメラ自由になってからキーフリーまで")] public float m_BeforeKeyFreeTime = 2.5f;

    [BoxGroup("豚村人")]
    [LabelText("ピンチBGM")] public AudioClip m_PinchBGM;
    [BoxGroup("豚村人")]
    [LabelText("豚村人発生コリジョン")] public Collider2D[] m_PigAwakeCollider2Ds;
    [BoxGroup("豚村人")]
    [LabelText("豚村人を見せるカメラ位置")] public Transform m_ShowPigPosition;
    [BoxGroup("豚村人")]
    [LabelText("豚村人を見せるカメラ移動時間")] public float m_PigShowMoveTime;
    [BoxGroup("豚村人")]
    [LabelText("豚村人を見せる時間")] public float m_PigShowTime;
    [BoxGroup("豚村人")]
    [LabelText("豚村人登場位置")]public Transform m_VillagerPigGoPoint;
    [BoxGroup("豚村人")]
    [LabelText("豚村人参照")] public VillagerPig m_VillagerPigGoOriginal;
    /// <summary>
    /// Each of these gets EndAttack once the weapon pickup finishes.
    /// </summary>
    [LabelText("背景豚")] public PigBgEnemy[] m_PigBgEnemyArray;

    [BoxGroup("武器獲得")]
    [LabelText("獲得範囲")] public Collider2D m_HortenseCollider;
    [BoxGroup("武器獲得")]
    [LabelText("武器アニメ")] public Animator m_HortenseAnimator;


    #endregion
    #region PrivateField
    #region Component
    /// <summary>
    /// These components are cached by _GameOver and reused by HortenseEvent, so HortenseEvent
    /// relies on _GameOver having filled them first.
    /// </summary>
    private Collider2D m_PlayerBody;
    private DelegatableControl m_PlayerDelegate;
    private PlayerControler m_PlayerController;
    private GroundChecker m_PlayerGroundChecker;
    private Animator m_AnimatorPig;
    private VillagerPig m_VillagerPigInst;
    #endregion
    #region DynamicField
    /// <summary>
    /// Kept so HortenseEvent can stop the main sequence partway through.
    /// </summary>
    private Coroutine m_MainEventCoroutine;
    private MoveAction m_PlayerMoveAction;
    /// <summary>
    /// The weapon-trigger subscription, disposed by whichever comes first: HortenseEvent or the
    /// pig's game-over contact.
    /// </summary>
    private System.IDisposable m_DisposableHortenseEvent;
    #endregion
    #endregion

    #region PublicMethod
    /// <summary>
    /// Checks activeSelf, not activeInHierarchy, so an inactive parent does not stop the cutscene
    /// from starting.
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        if(gameObject.activeSelf)
        {
            m_MainEventCoroutine = StartCoroutine(_GameOver());
        }
    }
    #endregion

    #region SubRoutine
    private IEnumerator _GameOver()
    {
        StageHash hash = Finder.GetManager<DataManager>().StageHash;
        int deadCount = hash.GetInt(DeadCountID);
        // Example with three DeadAnims: a stored count of 0 or 1 advances to 1 or 2 and leads to a
        // restart, while a count of 2 is the last event, resets to 0 and ends in game over.
        bool lastEvent = deadCount == m_DeadAnims.Length - 1;

        SequenceManager sequenceManager = Finder.GetManager<SequenceManager>();
        // Arrow sounds stay muted until player input is returned later in the restart branch; the
        // final branch leaves them muted here.
        sequenceManager.SetIgnoreArrowSound(true);

        if (lastEvent)
        {
            hash.SetInt(DeadCountID, 0 );
        }
        else
        {
            hash.SetInt(DeadCountID, deadCount + 1 );
        }

        GameObject cameraObj = GameObject.Find("NormalCamera");
        CameraTransform cameraTransform = cameraObj.GetComponent<CameraTransform>();
        DelegatableControl cameraDelegate = cameraTransform.GetComponent<DelegatableControl>();

        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");

        TransitionManager transitionManager = Finder.GetManager<TransitionManager>();
        UIManager uiManager = Finder.GetManager<UIManager>();
        InputManager inputManager = Finder.GetManager<InputManager>();
        // ゲームオーバーイベントまでにプレイヤー設定
        m_PlayerController = playerObj.GetComponent<PlayerControler>();
        // Binds the player to this object for the cutscene; Bind_Release frees it only in the
        // restart branch.
        m_PlayerController.Bind(this.gameObject, false);

        // Stamina stays at zero through the restart and is only restored by ResumeStamina in
        // HortenseEvent.
        m_PlayerController.SetStamina(0);
        m_PlayerBody = m_PlayerController.transform.Find("body").GetComponent<Collider2D>();
        m_PlayerDelegate = m_PlayerController.GetComponent<DelegatableControl>();
        m_PlayerGroundChecker = m_PlayerController.GetComponent<GroundChecker>();
        // 行動そのものを取得しているので対象を変えても反映されてしまう。
        m_PlayerMoveAction = m_PlayerController.GetComponent<MoveAction>();
        SoundManager soundManager = Finder.GetManager<SoundManager>();

        // Takes the camera off its normal control so the direct position writes below stick.
        cameraDelegate.delegated = true;
        cameraTransform.position = m_EventCameraTransform.position;

        // The clamp keeps a stored count beyond the array from indexing out of range; it then
        // plays the last entry.
        DeadAnim deadAnim = m_DeadAnims[Mathf.Clamp(deadCount, 0, m_DeadAnims.Length - 1)];

        // アニメーターを有効にする
        m_Animator.gameObject.SetActive(true);
        m_Animator.Play(deadAnim.m_Name01,0, 0f);
        // イベント終了までにプレイヤー設定
        uiManager.UiLabine.SetDeadSprite(deadAnim.m_Sprite01);

        // One frame lets the animator apply Play, so the state info read next belongs to the new
        // state.
        yield return null;

        // Waits for one full pass of the layer-0 state.
        yield return new WaitWhile(() =>  m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

        yield return new WaitForSeconds(deadAnim.m_KeyTime01);

        // 暗転してキー入力待ち
        yield return new WaitUntil(() => inputManager.anyKeyDown);

        // フェードアウトに時間をかける
        transitionManager.uiTrasition.fadeOutTime = 2.0f;
        // 暗転開始
        transitionManager.FadeOut();
        // Voice and SE fade over 1.7 seconds, a little faster than the 2-second screen fade, so
        // they are quiet before the screen is fully black.
        soundManager.FadeGroup(SOUND_TYPE.VOICE, SOUND_FADE.OUT, 1.7f);
        soundManager.FadeGroup(SOUND_TYPE.SE,SOUND_FADE.OUT,1.7f);

        yield return null;

        // 暗転終了待ち
        yield return new WaitWhile(() => transitionManager.isPlayingAnimation);

        // Each slowed fade is followed by ResetSpeed, so later fades use the default timing.
        transitionManager.uiTrasition.ResetSpeed();
        soundManager.StopAllSound(SOUND_TYPE.SE);
        soundManager.StopAllSound(SOUND_TYPE.VOICE);
        soundManager.ResumeFadeGroup(SOUND_TYPE.VOICE);
        soundManager.ResumeFadeGroup(SOUND_TYPE.SE);

        // 演出用のアニメーションに切り替える
        m_Animator.Play(deadAnim.m_Name02, 0, 0f);
        // イベント終了までにプレイヤー設定
        uiManager.UiLabine.SetDeadSprite(deadAnim.m_Sprite02);
        // フェードインに時間をかける
        transitionManager.uiTrasition.fadeInTime = 2f;
        // 暗転解除開始
        transitionManager.FadeIn();

        yield return null;

        // 暗転終了待ち
        yield return new WaitWhile(() => transitionManager.isPlayingAnimation);

        // フェードの速さ戻す
        transitionManager.uiTrasition.ResetSpeed();

        yield return new WaitForSeconds(deadAnim.m_KeyTime02);

        // 最後
        if (lastEvent)
        {
            // Final death: PlayerManager takes over from here and the coroutine ends.
            Finder.GetManager<PlayerManager>().RiseGameOver();
        }
        // 最後でない
        else
        {
            yield return new WaitUntil(() => inputManager.anyKeyDown);

            // フェードアウトに時間をかける
            transitionManager.uiTrasition.fadeOutTime = 2.0f;
            transitionManager.FadeOut();

            yield return null;

            yield return new WaitWhile(() => transitionManager.isPlayingAnimation);
            transitionManager.uiTrasition.ResetSpeed();
            // The player is moved while the screen is black, so the jump to the restart point is
            // not seen.
            m_PlayerController.SetPosition(m_RestartTransform.position);
            m_PlayerController.Bind_Release();
            // The binding is released, but input stays delegated, so the player cannot act until
            // after the sword shot.
            m_PlayerDelegate.delegated = true;
            m_PlayerController.ResumeHP();

            // Waits until the player has landed before applying the slowed status.
            yield return new WaitUntil(() => m_PlayerGroundChecker.isGround);

            // A new GameObject carries the weakened-sword status and is handed to the controller.
            // HortenseEvent later clears it with RemoveStatus.
            FarmStatus farmStatus = new GameObject("FarmStatus").AddComponent<FarmStatus>();
            // 剣が壊れている時の状態
            var badStatus = deadAnim.m_BadStatus;
            // The fields copy one to one from the current DeadAnim's BadStatus; m_SpeedScale
            // becomes the movement slow scale.
            farmStatus.m_Sprite = badStatus.m_Sprite;
            farmStatus.m_SlowScaleMove = badStatus.m_SpeedScale;
            farmStatus.m_WaitAnimStateName = badStatus.m_WaitAnimStateName;
            farmStatus.m_MoveAnimStateName = badStatus.m_WalkAnimStateName;
            farmStatus.m_DamagedAnimStateName = badStatus.m_DamageAnimStateName;
            m_PlayerController.SetAdditiveStatusInstance(farmStatus, null);

            // カメラフリー
            cameraTransform.position = m_SwordCameraTransform.position;
            // 3Go以外のエリアの状態にしておく
            m_Animator.gameObject.SetActive(false);

            transitionManager.FadeIn();
            yield return null;
            yield return new WaitWhile(() => transitionManager.isPlayingAnimation);
            transitionManager.uiTrasition.ResetSpeed();

            yield return new WaitForSeconds(m_SwordShowTime);

            // The camera is freed first; player input follows after m_BeforeKeyFreeTime more
            // seconds.
            cameraDelegate.delegated = false;

            yield return new WaitForSeconds(m_BeforeKeyFreeTime);

            // キー入力フリー
            m_PlayerDelegate.delegated = false;
            //矢印移動音基地
            sequenceManager.SetIgnoreArrowSound(false);

            // Polls every frame until any awake collider touches the player body. With an empty
            // array this never completes.
            yield return new WaitUntil(() =>
            {
                foreach(var awakeCol in m_PigAwakeCollider2Ds)
                {
                    if (awakeCol.IsTouching(m_PlayerBody))
                    {
                        return true;
                    }
                }
                return false;
            });

            // 操作の権限を剥奪
            m_PlayerDelegate.delegated = true;
            cameraDelegate.delegated = true;
            // Clears the movement held from the player's last input, so the player stops while
            // delegated.
            m_PlayerMoveAction.Move(0f);

            // The spawned pig is parented like the spawn point, faces right, and is set up before
            // its animator is used.
            m_VillagerPigInst = Instantiate(m_VillagerPigGoOriginal, m_VillagerPigGoPoint.parent);
            m_VillagerPigInst.transform.position = m_VillagerPigGoPoint.position;
            m_VillagerPigInst.GetComponent<DirectionHandler>().Right();
            m_VillagerPigInst.Setup();

            // 死んだら音小さくしたい
            m_VillagerPigInst.
                GetComponent<DeadAction>().
                isDiedUxProp.
                Where(isDead => isDead).
                Subscribe(_ => {
                    // When the pig's death flag turns true, the BGM fades over 2 seconds. The
                    // subscription lives as long as this GameObject.
                    soundManager.FadeOutBGM(2f);
                }).
                AddTo(this.gameObject);

            // Waits one frame after Setup before fetching the pig's Animator and playing its walk
            // state.
            yield return null;

            m_AnimatorPig = m_VillagerPigInst.GetComponent<Animator>();
            m_AnimatorPig.Play(m_VillagerPigInst.m_WalkStateName, 0, 0f);

            // カメラ移動して
            cameraTransform.LerpMovePosX(m_ShowPigPosition.position.x,m_PigShowMoveTime,CameraTransform.LerpLogic.Sin);
            // The camera pans sinusoidally to the pig's x position over m_PigShowMoveTime, and the
            // coroutine waits for the pan to finish.
            yield return new WaitWhile(() => cameraTransform.IsLerpMoving);
            // 待つ
            yield return new WaitForSeconds(m_PigShowTime);
            // The pinch BGM is played through PlaySE on the BGM channel.
            soundManager.PlaySE(SOUND_TYPE.BGM, m_PinchBGM);

            // 操作復帰
            cameraDelegate.delegated = false;
            m_PlayerDelegate.delegated = false;

            int playerLayer = LayerMask.NameToLayer("PlayerBody");
            // Compares against the PlayerBody layer index, looked up once. If the player reaches
            // the weapon first, HortenseEvent runs and stops this coroutine, so the pig-contact
            // wait below never finishes.
            m_DisposableHortenseEvent = m_HortenseCollider.OnTriggerEnter2DAsObservable().Where(
                collider =>collider.gameObject.layer == playerLayer).
                Subscribe(_ =>
            {
                // 接触したらイベントへイベントへ
                StartCoroutine(HortenseEvent());
            }).
            AddTo(this.gameObject);
            // 死にイベントまで待つ
            yield return new WaitUntil(() => { return m_VillagerPigInst.m_GameOverCol.IsTouching(m_PlayerBody); });

            // Reached only when the pig touches first, so the weapon trigger is disposed to keep
            // it from firing during the fade.
            m_DisposableHortenseEvent.Dispose();

            // The pig switches to its wait state while the player is frozen for the death fade.
            m_AnimatorPig.Play(m_VillagerPigInst.m_WaitStateName, 0, 0f);

            // 死にイベント開始 プレイヤーは動かさない
            m_PlayerDelegate.delegated = true;
            m_PlayerMoveAction.Move(0f);

            // フェードアウトに時間をかける
            transitionManager.uiTrasition.fadeOutTime = 2.0f;
            transitionManager.FadeOut();

            yield return null;

            yield return new WaitWhile(() =>transitionManager.isPlayingAnimation);
            // After the fade, the current scene is reloaded with an empty entry name. The death
            // count was already advanced, so the next run plays the next DeadAnim.
            transitionManager.uiTrasition.ResetSpeed();

            // 本格的に死に行く
            sequenceManager.ChangeScene(sequenceManager.GetCurrentSceneName(), "");
        }
    }

    /// <summary>
    /// Runs once on weapon contact. It disposes its own trigger subscription and stops the main
    /// coroutine, which stops the pig's game-over check. It plays the weapon get animation, then
    /// removes the slowed status, restores stamina and control, ends the background pigs' attacks
    /// and takes the pig out of event mode.
    /// </summary>
    private IEnumerator HortenseEvent()
    {
        m_DisposableHortenseEvent.Dispose();

        // (豚矢印戦闘ぐだぐだ防止 こんなん使わないほうがいいのマン)
        StopCoroutine(m_MainEventCoroutine);
        // Cleared so the field no longer refers to the stopped sequence.
        m_MainEventCoroutine = null;

        m_PlayerDelegate.delegated = true;
        m_PlayerMoveAction.Move(0);
        m_PlayerController.GetComponent<DirectionHandler>().Right();
        m_AnimatorPig.Play(m_VillagerPigInst.m_WaitStateName, 0, 0f);

        m_HortenseAnimator.Play("Hortense_get", 0, 0f);

        yield return null;
        // Waits one frame for Play to apply, then one full pass of the weapon animation.
        yield return new WaitWhile(() => m_HortenseAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

        m_PlayerController.RemoveStatus();
        m_PlayerController.ResumeStamina();

        // 操作解放
        m_PlayerDelegate.delegated = false;
        // Forces the player back to the standing animation in case a slowed-status state is still
        // playing.
        m_PlayerController.GetComponent<Animator>().Play("stand_normal",0, 0f);

        // 背景豚を倒す
        foreach (var bg in m_PigBgEnemyArray)
        {
            bg.EndAttack();
        }

        m_VillagerPigInst.UnSetEventMode();

    }

    #endregion
    /// <summary>
    /// Settings for the restart status; _GameOver copies them into a FarmStatus.
    /// </summary>
    [System.Serializable]
    public class BadStatus
    {
        [LabelText("立ち絵")] public Sprite m_Sprite;
        [LabelText("速度変化率")] public float m_SpeedScale;
        [LabelText("待機アニメ")] public string m_WaitAnimStateName;
        [LabelText("歩行アニメ")] public string m_WalkAnimStateName;
        [LabelText("ダメージアニメ")] public string m_DamageAnimStateName;
    }

    /// <summary>
    /// Per-death cutscene data: the first pair plays before the blackout, the second after it.
    /// </summary>
    [System.Serializable]
    public class DeadAnim
    {
        [Title("暗転前")]
        [LabelText("State名")] public string m_Name01;
        [LabelText("立ち絵")] public Sprite m_Sprite01;
        /// <summary>
        /// Seconds waited after the first animation completes before a key press is accepted.
        /// </summary>
        [LabelText("入力効くまで")] public float m_KeyTime01;
        [Title("暗転後")]
        [LabelText("State名")] public string m_Name02;
        [LabelText("立ち絵")] public Sprite m_Sprite02;
        /// <summary>
        /// Seconds waited after the fade-in before either game over (last entry) or the next key
        /// wait.
        /// </summary>
        [LabelText("入力効くまで")] public float m_KeyTime02;
        [Title("状態異常(最後は設定不要)")]
        [LabelText("状態異常設定")]public BadStatus m_BadStatus;

    }
}
