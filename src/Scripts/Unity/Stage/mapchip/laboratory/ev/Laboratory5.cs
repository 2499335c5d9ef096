/*
 * Runs the boss event in order: an optional start cutscene, the RatKingWreck battle, then the
 * DarkRabiane battle. Progress is tracked in m_State and in the END_BOSS_EVENT_3 and
 * END_BOSS_EVENT_4 stage flags. NotifyManagerSetupEnded caches the camera, player components and
 * managers that the coroutines use, and then it starts ExecCoroutine. With END_BOSS_EVENT_3 set,
 * the cutscene is skipped and everything is placed directly; with END_BOSS_EVENT_4 set, the rat
 * king part is skipped and play jumps into the DarkRabiane battle. The change to the second battle
 * comes from the rat king's subject, through a UniRx subscription that calls CreateDarkRabiane,
 * and the same flags decide whether m_BGM overrides the stage music.
 */
using AreaSearch;
using Enemy.Laboratory;
using Sirenix.OdinInspector;
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// 研究所 ラットキング
/// 
/// </summary>
public class Laboratory5 : MonoBehaviour, ISequenceObserver , Manager.Sequence.IStageBGMOverRider
{
    /// <summary>
    /// Touching the player's body collider starts the automatic walk; m_StopCollider ends it, and
    /// its X is also where the player is placed when the start event is skipped.
    /// </summary>
    [BoxGroup("開始イベント")]
    [LabelText("自動移動開始")]
    public Collider2D m_StartCollider;

    [BoxGroup("開始イベント")]
    [LabelText("自動移動終了")]
    public Collider2D m_StopCollider;

    [BoxGroup("開始イベント")]
    [LabelText("背景アニメータ")]
    public Animator m_BackFrontAnimator;

    [BoxGroup("開始イベント")]
    [LabelText("戦闘開始前待機")]
    public float m_BeforeBattleWait;

    /// <summary>
    /// Only its X is used, through SetPositionX, when END_BOSS_EVENT_3 is already set.
    /// </summary>
    [BoxGroup("開始イベント")]
    [LabelText("スキップ時のラットキング場所")]
    public Transform m_RatKingSkipPosition;

    /// <summary>
    /// Multiplies the player's moveSpeed for the automatic walk; for example, moveSpeed 5 × 0.8
    /// gives a walk speed of 4.
    /// </summary>
    [BoxGroup("開始イベント")]
    [LabelText("自動移動係数")]
    public float m_StartMoveRate = 0.8f;

    /// <summary>
    /// Passed to RatKingWreck.StartOpWalk; the start event then waits until the rat king reports
    /// IsIdle.
    /// </summary>
    [BoxGroup("開始イベント")]
    [LabelText("ラットキングの移動量")]
    public int m_RatKingOpWalkCount = 4;

    [BoxGroup("開始イベント")]
    [LabelText("BGMのFO時間")]
    public float m_AppearRatFadeOutTime = 0.5f;

    /// <summary>
    /// Only its X is used: the camera is lerped there in the start event and set there directly in
    /// both skip paths.
    /// </summary>
    [BoxGroup("開始イベント")]
    [LabelText("バトル中のカメラの位置")]
    public Transform m_BattleCameraPosition;

    [BoxGroup("開始イベント")]
    [LabelText("カメラの移動にかかる時間")]
    public float m_CameraMoveTime = 2.0f;

    /// <summary>
    /// Disabled at setup and enabled when either battle starts.
    /// </summary>
    [LabelText("通行禁止壁(左)")]
    public Collider2D m_BattleWallLeft;

    [LabelText("通行禁止壁(右)")]
    public Collider2D m_BattleWallRight;

    [LabelText("浮遊足場(左)")]
    public Collider2D m_FloatingStepLeft;

    [LabelText("浮遊足場(右)")]
    public Collider2D m_FloatingStepRight;

    [LabelText("腕無しラットキング")]
    public RatKingWreck m_RatKingWreck;

    [LabelText("偽ラビアン")]
    public DarkRabiane m_DarkRabiane;

    [BoxGroup("偽ラビアン登場")]
    [LabelText("登場後、開始前待機時間")]
    public float m_DarkRabianeBeforeBattleWait = 3.0f;

    /// <summary>
    /// Used only when END_BOSS_EVENT_4 is already set: the player's X goes to this position and the
    /// DarkRabiane goes to the full position below.
    /// </summary>
    [BoxGroup("偽ラビアン登場")]
    [LabelText("スキップ時ラビアン位置")]
    public Transform m_SkipDarkRabianeBattle_Rabiane;

    [BoxGroup("偽ラビアン登場")]
    [LabelText("スキップ時偽ラビアン位置")]
    public Transform m_SkipDarkRabianeBattle_DarkRabiane;

    [BoxGroup("偽ラビアン")]
    [LabelText("エリア情報")]
    public AreaSearchManager m_AreaSearchManager;

    /// <summary>
    /// Returned as the override BGM, and also played directly when the DarkRabiane battle starts on
    /// the non-skip path.
    /// </summary>
    [BoxGroup("偽ラビアン")]
    [LabelText("BGM")]
    public AudioClip m_BGM;


    private CameraTransform m_CameraTransform;
    private DataManager m_DataManager;
    private PlayerControler m_PlayerController;
    private Collider2D m_PlayerBody;
    private DelegatableControl m_CameraDelegatableControl;
    private DelegatableControl m_PlayerDelegatableControl;
    private MoveAction m_PlayerMoveAction;
    private KnockBackAction m_PlayerKnockBackAction;
    private SoundManager m_SoundManager;
    private DirectionHandler m_PlayerDirectionHandler;
    /// <summary>
    /// Moves from Idle to RatKingWreckBattle in StartRatKingBattle, then to DarkRabianeBattle in
    /// CreateDarkRabiane; ExecDarkRabianeBattle waits for the last value.
    /// </summary>
    private State m_State = State.Idle;

    public void NotifyManagerSetupEnded()
    {
        // Every reference cached here is used by the coroutines, so these lookups come before
        // StartCoroutine. The player must have a child named body that carries a Collider2D.
        m_DataManager = Finder.GetManager<DataManager>();
        m_SoundManager = Finder.GetManager<SoundManager>();

        m_CameraTransform = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTransform>();
        m_CameraDelegatableControl = m_CameraTransform.GetComponent<DelegatableControl>();

        m_PlayerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerController.transform.Find("body").GetComponent<Collider2D>();
        m_PlayerDelegatableControl = m_PlayerController.GetComponent<DelegatableControl>();
        m_PlayerMoveAction = m_PlayerController.GetComponent<MoveAction>();
        m_PlayerKnockBackAction = m_PlayerController.GetComponent<KnockBackAction>();
        m_PlayerDirectionHandler = m_PlayerController.GetComponent<DirectionHandler>();

        //最初は通行不能壁がない
        m_BattleWallLeft.enabled = false;
        m_BattleWallRight.enabled = false;

        StartCoroutine(ExecCoroutine());
    }

    /// <summary>
    /// Either flag is enough. In this class, END_BOSS_EVENT_3 is set once the rat king battle
    /// starts and END_BOSS_EVENT_4 once the DarkRabiane battle starts, and neither is cleared.
    /// </summary>
    public bool EnabledBGMOverRide()
    {
        //偽ラビアンパートでは昔の地下BGMを使用する

        //偽ラビアン戦後は、演出終了まで昔の地下BGM
        if (Finder.GetManager<DataManager>().StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_4))
        {
            return true;
        }

        //偽ラビアンパートでは昔の地下BGM
        if (Finder.GetManager<DataManager>().StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_3))
        {
            return true;
        }

        return false;
    }

    public int GetOverrideStageBGMPriority()
    {
        return 0;
    }

    public AudioClip GetOverrideStageBGM()
    {
        return m_BGM;
    }

    /// <summary>
    /// With END_BOSS_EVENT_4 set, the rat king part is skipped and ExecDarkRabianeBattle takes its
    /// skip branch.
    /// </summary>
    private IEnumerator ExecCoroutine()
    {
        //ブロック配置早送りスキップのときはスキップする
        if (!m_DataManager.StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_4))
        {
            yield return StartCoroutine(ExecRatKingWreckBattle());
        }
        yield return StartCoroutine(ExecDarkRabianeBattle());
    }

    /// <summary>
    /// ラットキング開始
    /// </summary>
    private IEnumerator ExecRatKingWreckBattle()
    {
        //ラットキング開始前のイベントがなければ始める
        if (!m_DataManager.StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_3))
        {
            //ラットキング戦スタートイベント
            yield return StartCoroutine(ExecRatKingWreckStartEvent());
        }
        else
        {
            //ラットキング定位置に配置
            Finder.GetManager<SequenceManager>().manualFadeIn = true;
            // manualFadeIn, set just above, keeps the screen dark, so the camera, player, rat king
            // and background are placed out of view, and FadeIn is called at the end.
            m_CameraDelegatableControl.delegated = true;
            m_CameraTransform.X = m_BattleCameraPosition.transform.position.x;
            CommonUtillity.SetPositionX(m_PlayerController.transform, m_StopCollider.transform.position);
            CommonUtillity.SetPositionX(m_RatKingWreck.transform, m_RatKingSkipPosition.position);
            m_RatKingWreck.GetComponent<DirectionHandler>().Right();
            // A normalized time of 1.0 jumps the background straight to the end of its movie
            // state, as if the start cutscene had played.
            m_BackFrontAnimator.Play("movie", 0, 1.0f);
            GroundChecker playerGC = m_PlayerController.GetComponent<GroundChecker>();
            //落下中だと動かないので必ず接地する
            yield return null;

            yield return new WaitUntil(() => playerGC.isGround);
            yield return null;

            StartRatKingBattle();
            yield return null;
            Finder.GetManager<TransitionManager>().FadeIn();

        }
    }

    /// <summary>
    /// 偽ラビアン戦
    /// </summary>
    private IEnumerator ExecDarkRabianeBattle()
    {
        //スキップしていなければ演出から
        if (!m_DataManager.StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_4))
        {
            // Set by CreateDarkRabiane when the rat king's subject emits AppearDarkRabiane.
            yield return new WaitUntil(() => m_State == State.DarkRabianeBattle);

            // The particle is reparented first, because destroying the rat king's object also
            // destroys its children.
            m_RatKingWreck.m_KnockOutParticle.transform.SetParent(this.transform);

            //ラットキングを削除
            Destroy(m_RatKingWreck.gameObject);
            // From here on in this path, m_RatKingWreck no longer refers to the rat king.
            m_RatKingWreck = null;

            // This pause runs before player control is handed back and before the BGM and battle
            // start.
            yield return new WaitForSeconds(m_DarkRabianeBeforeBattleWait);

            m_PlayerDelegatableControl.delegated = false;

            //ラビアンのみのBGMに変更する
            m_SoundManager.PlaySE(SOUND_TYPE.BGM, m_BGM);

            m_DarkRabiane.BattleStart(m_PlayerController.transform, m_AreaSearchManager);
            // Set once the battle is running, so a later run takes the skip branch both in
            // ExecCoroutine and in this method.
            m_DataManager.StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_4, true);

        }else
        {
            //すでにイベントをスキップしていた場合
            Finder.GetManager<SequenceManager>().manualFadeIn = true;
            //フェードイン速度インスタント
            Finder.GetManager<TransitionManager>().uiTrasition.ResetSpeed();

            //ラットキング定位置に配置
            m_CameraDelegatableControl.delegated = true;
            // Same placement as the rat king skip, except that the player goes to the DarkRabiane
            // skip position and the rat king is removed before the DarkRabiane is created.
            m_CameraTransform.X = m_BattleCameraPosition.transform.position.x;
            CommonUtillity.SetPositionX(m_PlayerController.transform, m_SkipDarkRabianeBattle_Rabiane.position);

            //スキップ
            Destroy(m_RatKingWreck.gameObject);
            // CreateDarkRabiane still reads m_RatKingWreck; Unity destroys objects at the end of
            // the frame, so its components are still readable here.
            CreateDarkRabiane(m_SkipDarkRabianeBattle_DarkRabiane.position);

            m_BackFrontAnimator.Play("movie", 0, 1.0f);
            GroundChecker playerGC = m_PlayerController.GetComponent<GroundChecker>();
            //落下中だと動かないので必ず接地する
            yield return null;

            yield return new WaitUntil(() => playerGC.isGround);
            yield return null;

            //戦闘開始
            m_BattleWallLeft.enabled = true;
            // The walls are enabled here because StartRatKingBattle, which enables them on the
            // other paths, does not run on this one.
            m_BattleWallRight.enabled = true;
            m_DarkRabiane.BattleStart(m_PlayerController.transform, m_AreaSearchManager);
            yield return null;
            Finder.GetManager<TransitionManager>().FadeIn();
        }
    }

    private IEnumerator ExecRatKingWreckStartEvent()
    {
        //プレイヤーが入った時
        yield return new WaitUntil(() => m_StartCollider.IsTouching(m_PlayerBody));

        // The player stays under event control from here until the rat king reports IsIdle.
        m_PlayerDelegatableControl.delegated = true;

        //左へ移動
        m_PlayerDirectionHandler.Left();
        m_PlayerMoveAction.MoveUseDirection(m_PlayerController.moveSpeed * m_StartMoveRate);

        yield return null;

        //プレイヤーが止まった時
        yield return new WaitUntil(() => m_StopCollider.IsTouching(m_PlayerBody));

        // A speed of 0 ends the automatic walk.
        m_PlayerMoveAction.MoveUseDirection(0.0f);

        //Ｘカメラ移動
        m_CameraDelegatableControl.delegated = true;
        // Sin selects the easing curve; the coroutine polls IsLerpMoving to learn when the
        // m_CameraMoveTime-second move is over.
        m_CameraTransform.LerpMovePosX(
            m_BattleCameraPosition.transform.position.x,
            m_CameraMoveTime,
            CameraTransform.LerpLogic.Sin
            );

        //カメラが止まったら
        yield return new WaitWhile(() => m_CameraTransform.IsLerpMoving);

        //アニメーション開始
        m_BackFrontAnimator.Play("movie", 0, 0.0f);
        // One frame lets the Animator enter the movie state before its normalizedTime is polled;
        // 1.0 means it has played through once.
        yield return null;

        //アニメーションが終了したら
        yield return new WaitWhile(() => m_BackFrontAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

        //フェードしてラットキング出現
        m_SoundManager.FadeOutBGM(m_AppearRatFadeOutTime);

        //ラットキングの待機状態開始の合図
        m_RatKingWreck.StartOpWalk(m_RatKingOpWalkCount);
        yield return new WaitUntil(() => m_RatKingWreck.IsIdle);

        //操作停止解除
        m_PlayerDelegatableControl.delegated = false;

        //バトルイベント開始
        yield return new WaitForSeconds(m_BeforeBattleWait);
        // END_BOSS_EVENT_3 is written only after the battle has started, so the skip branch is
        // taken only once the battle has been reached.
        StartRatKingBattle();

        //終了イベント
        m_DataManager.StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_3, true);
    }

    /// <summary>
    /// Shared by the cutscene and skip paths. It starts the rat king, raises the walls, sets the
    /// state, and subscribes so that the rat king's AppearDarkRabiane value creates the
    /// DarkRabiane. AddTo disposes the subscription when this object is destroyed.
    /// </summary>
    private void StartRatKingBattle()
    {

        m_RatKingWreck.StartBattle();

        m_BattleWallLeft.enabled = true;
        m_BattleWallRight.enabled = true;
        //壁

        m_State = State.RatKingWreckBattle;

        //偽ラビアンが出現
        m_RatKingWreck.m_RatKingSubject
            .Where(value => value == RatKingWreck.SubjectValue.AppearDarkRabiane)
            .Subscribe(watchValue =>
            {
                CreateDarkRabiane(m_RatKingWreck.m_DarkRabianePosition.position);

            }).AddTo(gameObject);
    }

    /// <summary>
    /// Turns off the rat king's m_CollideOffTarget, places the DarkRabiane at the given position
    /// facing the same way as the rat king, and sets the state that lets ExecDarkRabianeBattle
    /// continue. m_RatKingWreck must still be assigned.
    /// </summary>
    private void CreateDarkRabiane(Vector3 position)
    {
        m_RatKingWreck.m_CollideOffTarget.SetActive(false);

        m_DarkRabiane.transform.SetPositionAndRotation(position, Quaternion.identity);
        m_DarkRabiane.GetComponent<DirectionHandler>().SameDirection(m_RatKingWreck.GetComponent<DirectionHandler>());

        m_State = State.DarkRabianeBattle;
    }

    private enum State
    {
        Idle,

        RatKingWreckBattle,

        DarkRabianeBattle,
    }
}
