/*
 * Directs the rat king fight in the third laboratory. On first entry, ExecBossStartEvent hides the
 * king and the broken pod until the player's body touches the start collider. It then shows them,
 * starts the king's opening and sets END_BOSS_EVENT_2. On later entries the camera, player and
 * king are placed at skip positions with the player facing left; once the player lands, the battle
 * starts and the scene fades in. After the fight, the door breaks when the escaping king reaches
 * it, and the king is deactivated in the end area. Update eases a leftward camera offset while the
 * king is close to the player.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Enemy.Laboratory;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

using UniRx;

/// <summary>研究所3演出</summary>
public class Laboratory3 : MonoBehaviour, ISequenceObserver
{
    #region Fields
    [SerializeField, LabelText("ラットキング")]
    public RatKing m_RatKing = null;
    [SerializeField, LabelText("ガラスが割れる箇所")]
    [BoxGroup("開始イベント")]
    public Collider2D m_StartCollider = null;
    [SerializeField, LabelText("壊れたポッド")]
    [BoxGroup("開始イベント")]
    public SpriteRenderer m_BrokenPod = null;
    [SerializeField, LabelText("プレイヤー配置位置")]
    [BoxGroup("スキップ時")]
    public Transform m_SkipPlayerPosition = null;
    [SerializeField, LabelText("ラットキング配置位置")]
    [BoxGroup("スキップ時")]
    public Transform m_SkipRatKingPosition = null;

    [SerializeField, LabelText("破壊アニメーション名")]
    [BoxGroup("逃走時")]
    public string m_DoorBreakAnimName = "wall_break";
    [SerializeField, LabelText("ドア")]
    [BoxGroup("逃走時")]
    public Animator m_DoorAnimator = null;
    [SerializeField, LabelText("ドア本体コライダ")]
    [BoxGroup("逃走時")]
    public Collider2D m_DoorMainCollider2D = null;
    [SerializeField, LabelText("ドアコリジョン")]
    [BoxGroup("逃走時")]
    public Collider2D m_DoorCollider2D = null;
    [SerializeField, LabelText("ボス消すエリア")]
    [BoxGroup("逃走時")]
    public Collider2D m_BossEndCollider2D = null;
    [SerializeField, LabelText("閾値")]
    [BoxGroup("カメラ")]
    public float m_CameraArea = 0.5f;
    [SerializeField, LabelText("オフセット")]
    [BoxGroup("カメラ")]
    public float m_CameraLeftOffset = 1f;

    private DataManager m_DataManager = null;
    private CameraTransform m_CameraTransform = null;
    private PlayerControler m_PlayerControler = null;
    /// <summary>
    /// Read by Update so the camera offset stops changing once the player has died.
    /// </summary>
    private DeadAction m_PlayerDeadAction = null;
    /// <summary>ラットキングに寄与するカメラオフセット</summary>
    private float m_CameraAdditiveOffsetX;

    #endregion

    #region Methods

    public void NotifyManagerSetupEnded()
    {
        m_DataManager = Finder.GetManager<DataManager>();
        StartCoroutine(this.ExecCoroutine());
    }

    /// <summary>コルーチンで実行する処理</summary>
    private IEnumerator ExecCoroutine()
    {
            m_CameraTransform = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTransform>();

            //演出開始
            m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
            m_PlayerDeadAction = m_PlayerControler.GetComponent<DeadAction>();

            if (!this.m_DataManager.StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_2))
            {
                //ボスとの対戦を実行
                yield return StartCoroutine(this.ExecBossStartEvent());
            }
            else
            {
                Finder.GetManager<SequenceManager>().manualFadeIn = true;
                var cameraDelegateController = this.m_CameraTransform.GetComponent<DelegatableControl>();
                cameraDelegateController.delegated = true;
                // While the camera is delegated, it is placed at the skip position and the offset
                // starts at its full value, so Update does not ease it in from 0.
                this.m_CameraTransform.X = this.m_SkipPlayerPosition.transform.position.x;
                this.m_CameraAdditiveOffsetX = this.m_CameraLeftOffset;

                CommonUtillity.SetPositionX(this.m_PlayerControler.transform, this.m_SkipPlayerPosition.transform.position);
                this.m_PlayerControler.GetComponent<DirectionHandler>().Left();

                CommonUtillity.SetPositionX(this.m_RatKing.transform,  this.m_SkipRatKingPosition.position);

                var checker = this.m_PlayerControler.GetComponent<GroundChecker>();
                yield return null;
                yield return new WaitUntil(()=>checker.isGround);

                cameraDelegateController.delegated = false;
                // The battle starts before the fade-in, with one frame between them.
                this.m_RatKing.StartBattle();
                yield return null;
                Finder.GetManager<TransitionManager>().FadeIn();
            }

            // 戦闘終了後の処理
            this.m_RatKing.GetComponent<DeadAction>()
                          .isDiedUxProp
                          .Where(isDead => isDead)
                          .Subscribe(_=>{
                // Once the king has died, Physics2D ignores contacts between the door body and the
                // king's ground point from then on.
                UnityEngine.Physics2D.IgnoreCollision(this.m_DoorMainCollider2D, this.m_RatKing.m_GroundPoint);
            });

             // Both waits also require IsEscape, so touching the door or the end area during the
             // fight does nothing. The door animation plays first, and the king is deactivated
             // only when it later reaches the end area.
             yield return new WaitUntil(() => this.m_RatKing.IsEscape && this.m_DoorCollider2D.IsTouching(this.m_RatKing.m_DoorCollider2D));
             this.m_DoorAnimator.Play(this.m_DoorBreakAnimName);
             yield return new WaitUntil(() => this.m_RatKing.IsEscape && this.m_BossEndCollider2D.IsTouching(this.m_RatKing.m_DoorCollider2D));
             this.m_RatKing.gameObject.SetActive(false);
    }

    /// <summary>ボスバトル開始イベント実行</summary>
    private IEnumerator ExecBossStartEvent()
    {
            //プレイヤーの設定
            var player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
            var playerBody = player.transform.Find("body").GetComponent<Collider2D>();

            //初期状態で無効化
            this.m_BrokenPod.enabled = false;
            this.m_RatKing.gameObject.SetActive(false);

            //コリジョン内に入ってきたら
            yield return new WaitUntil(()=>this.m_StartCollider.IsTouching(playerBody));

            //壊れたポッドとラットキングを表示する
            this.m_BrokenPod.enabled = true;
            this.m_RatKing.gameObject.SetActive(true);
            // After activation, Setup runs before StartOp; the skip branch calls only StartBattle.
            this.m_RatKing.Setup();
            this.m_RatKing.StartOp();

            // The flag is set as soon as the opening starts, so entering the scene again later
            // skips straight to the placed battle.
            this.m_DataManager.StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_2, true);
    }

    /// <summary>カメラのオフセットを補正する</summary>
    private void Update()
    {
        // Nothing happens until ExecCoroutine has found the camera, and the offset freezes at its
        // current value once the player has died.
        if(this.m_CameraTransform == null) return;
        if(m_PlayerDeadAction != null && m_PlayerDeadAction.isDied) return;

        if(this.m_RatKing.isActiveAndEnabled)
        {
            if(this.m_RatKing.IsBattle && this.m_RatKing.transform.position.x - this.m_PlayerControler.transform.position.x < this.m_CameraArea)
            {
                // Lerp by Time.deltaTime closes that fraction of the remaining gap each frame. At
                // 60 fps, going from 0 toward 1 moves about 0.017 in the first frame, so the
                // offset eases in over several seconds.
                this.m_CameraAdditiveOffsetX = Mathf.Lerp(this.m_CameraAdditiveOffsetX, this.m_CameraLeftOffset, Time.deltaTime);
            }
            else
            {
                this.m_CameraAdditiveOffsetX = Mathf.Lerp(this.m_CameraAdditiveOffsetX, 0.0f, Time.deltaTime);
            }
        }
        else
        {
             this.m_CameraAdditiveOffsetX = Mathf.Lerp(this.m_CameraAdditiveOffsetX, 0.0f, Time.deltaTime);
        }
        // The offset is rewritten every frame, so any other value put into
        // ProgramableOffsetPosition is replaced while this component runs.
        this.m_CameraTransform.ProgramableOffsetPosition = Vector2.left * this.m_CameraAdditiveOffsetX;
    }

    #endregion
}
