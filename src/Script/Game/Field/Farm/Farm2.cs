using System.Collections;
using UnityEngine;
using Enemy.Farm;

/// <summary>
/// ボス開始演出
/// </summary>
public class Farm2 : MonoBehaviour, ISequenceObserver
{
    private const string StartEventGroupBox = "開始イベント";
    private const string EndEventGroupBox = "終了イベント";

    [Sirenix.OdinInspector.BoxGroup(StartEventGroupBox)]
    [Sirenix.OdinInspector.LabelText("開始コリジョン")]
    public Collider2D m_StartCollider2D = null;

    [Sirenix.OdinInspector.BoxGroup(StartEventGroupBox)]
    [Sirenix.OdinInspector.LabelText("プレイヤー停止位置")]
    public Collider2D m_StopCollider2D = null;

    [Sirenix.OdinInspector.BoxGroup(StartEventGroupBox)]
    [Sirenix.OdinInspector.LabelText("カメラ移動位置")]
    public Transform m_MoveToCameraTransform = null;

    [Sirenix.OdinInspector.BoxGroup(StartEventGroupBox)]
    [Sirenix.OdinInspector.LabelText("カメラ移動時間")]
    public float m_MoveToCameraTime = 0.0f;

    [Sirenix.OdinInspector.BoxGroup(StartEventGroupBox)]
    [Sirenix.OdinInspector.LabelText("開始イベント")]
    public Animator m_Animator = null;

    [Sirenix.OdinInspector.BoxGroup(StartEventGroupBox)]
    [Sirenix.OdinInspector.LabelText("敵")]
    public ParasiteNest m_ParasiteNest = null;

    [Sirenix.OdinInspector.BoxGroup(StartEventGroupBox)]
    [Sirenix.OdinInspector.LabelText("開始イベント最後の待ち時間")]
    public float m_StartEndWait = 0.0f;

    [Sirenix.OdinInspector.BoxGroup(StartEventGroupBox)]
    [Sirenix.OdinInspector.LabelText("BGM")]
    public AudioClip m_BGM = null;

    [Sirenix.OdinInspector.BoxGroup(EndEventGroupBox)]
    [Sirenix.OdinInspector.LabelText("戦闘中だけ出現する壁")]
    public GameObject m_BattleWall;

    PlayerControler m_PlayerController;
    Collider2D m_PlayerBody;

    DataManager m_DataManager;

    CameraTransform m_CameraTransform;

    public void NotifyManagerSetupEnded()
    {
        m_PlayerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerController.transform.Find("body").GetComponent<Collider2D>();
        m_DataManager = Finder.GetManager<DataManager>();

        // The wall is hidden until the fight starts. It is shown when the nest starts and hidden
        // again once the nest dies.
        m_BattleWall.SetActive(false);

        StartCoroutine(ExecCoroutine());
    }

    private IEnumerator ExecCoroutine()
    {
        SoundManager soundManager = Finder.GetManager<SoundManager>();

        m_CameraTransform = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTransform>();

        // The first run plays the full intro. Once the stage flag is set, the scene jumps straight
        // to the intro's end state.
        if (!m_DataManager.StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT))
        {
            //イベントをやってない場合
            yield return StartCoroutine(ExecBossStartEvent());
        }
        else
        {
            //演出はやり終わってる場合
            
            //フェードインをマネージャーが管理しない
            Finder.GetManager<SequenceManager>().manualFadeIn = true;

            //カメラを操作不能
            m_CameraTransform.GetComponent<DelegatableControl>().delegated = true;
            // Places the camera directly where the intro would have moved it.
            m_CameraTransform.position = m_MoveToCameraTransform.position;

            //プレイヤーをイベント直前位置に
            CommonUtillity.SetPositionXY(m_PlayerController.transform, m_StopCollider2D.transform.position);

            //イベント開始時点の状態にする
            m_PlayerController.GetComponent<DirectionHandler>().Left();
            // Normalized time 1.0 starts the Start state at its end, matching the finished intro.
            m_Animator.Play("Start", 0, 1.0f);


            //地面に付いたら
            GroundChecker groundChecker = m_PlayerController.GetComponent<GroundChecker>();

            // Lets one frame pass after moving the player before isGround is polled.
            yield return null;
            
            yield return new WaitUntil(() => { return groundChecker.isGround; });

            //フェードインさせる
            Finder.GetManager<TransitionManager>().FadeIn();
        }

        soundManager.PlaySE(SOUND_TYPE.BGM, m_BGM);
        m_BattleWall.SetActive(true);

        //敵を行動開始
        m_ParasiteNest.StartInGame();

        //敵の全滅を待つ
        yield return new WaitUntil(() => { return m_ParasiteNest.IsDied; });

        //カメラ移動演出を解除
        m_CameraTransform.GetComponent<DelegatableControl>().delegated = false;
        m_BattleWall.SetActive(false);
    }

    private IEnumerator ExecBossStartEvent()
    {
        DelegatableControl plyDelegate = m_PlayerController.GetComponent<DelegatableControl>();
        MoveAction playerMoveAction = m_PlayerController.GetComponent<MoveAction>();
        DirectionHandler plyDirectionHandler = m_PlayerController.GetComponent<DirectionHandler>();

        //プレイヤーが開始位置まできたら
        yield return new WaitUntil(() => { return m_PlayerBody.IsTouching(m_StartCollider2D); });

        //位置を固定                
        plyDelegate.delegated = true;

        // Walks the player at its own moveSpeed until the body touches the stop collider.
        playerMoveAction.Move(m_PlayerController.moveSpeed);

        yield return new WaitUntil(() => { return m_PlayerBody.IsTouching(m_StopCollider2D); });

        //位置をふぃくす
        playerMoveAction.Move(0.0f);

        //基本横を向いておく
        plyDirectionHandler.Left();

        //カメラを操作不能に

        m_CameraTransform.GetComponent<DelegatableControl>().delegated = true;

        //カメラを移動
        Vector2 afterPos = m_MoveToCameraTransform.position;
        Vector2 beforePos = m_CameraTransform.position;
        // Eases out with p = sin(t/T·π/2). At t = T/2, p ≈ 0.707, so most of the distance is
        // covered early.
        yield return StartCoroutine(CommonUtillity.CoroutineTimer(m_MoveToCameraTime,
                                (time) => { m_CameraTransform.position = Vector2.Lerp(beforePos, afterPos, Mathf.Sin(time / m_MoveToCameraTime * Mathf.PI * 0.5f)); }));

        // Snaps to the exact target in case the last timer step stopped short of it.
        m_CameraTransform.position = afterPos;


        //カメラ移動が終わったらイベント開始
        m_Animator.Play("Start");

        //１フレーム待ち
        yield return null;

        //イベント待ち
        yield return new WaitWhile(() => { return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });

        //何段目かに攻撃させる
        m_ParasiteNest.EventAttack();

        //寄生卵との戦闘が終わったら
        yield return new WaitWhile(() => { return m_ParasiteNest.IsEvent; });

        yield return new WaitForSeconds(m_StartEndWait);

        //プレイヤー操作を開放
        plyDelegate.delegated = false;
        //戦闘イベント終了をマネージャーに送信
        DataManager dataManager = Finder.GetManager<DataManager>();
        // Until this flag is set, ExecCoroutine takes the intro path on the next run.
        dataManager.StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT, true);
    }
}
