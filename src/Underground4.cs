/*
 * Drives a priest encounter in three rounds after scene setup. In each round the priest walks in
 * and waits until the player is inside its visible area. It then casts a spell whose named
 * animation event activates a spawned object, and it can be hit only while casting. A subscription
 * on the scene-change component records that the player came from this stage and sets the sequence
 * manager to ignore the next stage's BGM setting. Progress lives in one coroutine and a shared
 * trigger flag that is reset before each round.
 */
using System.Collections;
using System.Collections.Generic;
using NORROVIO.Camera;
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;

/// <summary>
/// シークエンス管理クラス
/// </summary>
public class Underground4 : MonoBehaviour, ISequenceObserver
{
    [LabelText("神官Animator")]
    public Animator m_PriestAnimator;
    
    [LabelText("神官body")]
    public BoxCollider2D m_PriestBody;

    [LabelText("神官ダメージ")]
    public DamagedAction m_PriestDamagedAction;

    [LabelText("神官可視範囲")]
    public Collider2D m_PriesVisibleArea;

    [LabelText("1匹目のイベントトリガー名")]
    public string m_EventTrigger_01;

    [LabelText("１匹目参照")]
    public GameObject m_SpawnObj_01;

    [LabelText("2匹目のイベントトリガー名")]
    public string m_EventTrigger_02;

    [LabelText("2匹目参照")]
    public GameObject m_SpawnObj_02;

    [LabelText("2回目の攻撃箇所")]
    public VariousAnimEvent[] m_SpawnObj02Array;

    [LabelText("3匹目のイベントトリガー名")]
    public string m_EventTrigger_03;
    
    [LabelText("3匹目参照")]
    public GameObject m_SpawnObj_03;
    
    
    [LabelText("チェンジ判定")]
    public ChangeScene m_ChangeScene;
    
    void Awake()
    {
    }

    public void NotifyManagerSetupEnded()
    {
        // The coroutine starts here rather than in Start, so the Finder lookups inside it run only
        // after this notification.
        StartCoroutine(ExecCoroutine());
    }

    IEnumerator ExecCoroutine()
    {
        // Null values are filtered out, so the stage flag and BGM override are written only when
        // the property carries an actual change.
        m_ChangeScene.changeSceneProp.Where(changeScene => changeScene != null).Subscribe(changeScene =>
        {
            Finder.GetManager<DataManager>().StageHash.SetBool(HashConst.StageBoolConst.ID.FROM_UNDER_GROUND_4, true);
            Finder.GetManager<SequenceManager>().ignoreNextStageBgmClipSetting = true;
        });

        SequenceManager sequenceManager = Finder.GetManager<SequenceManager>();
        TransitionManager transitionManager = Finder.GetManager<TransitionManager>();
        UIManager uiManager = Finder.GetManager<UIManager>();

        PlayerControler playerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        CameraTransform cameraTransform = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTransform>();

        Collider2D playerBody = playerControler.transform.Find("body").GetComponent<Collider2D>();
        GroundChecker playerGroundChecker = playerControler.GetComponent<GroundChecker>();
        DirectionHandler playerDirectionHandler = playerControler.GetComponent<DirectionHandler>();
        MoveAction playerMoveAction = playerControler.GetComponent<MoveAction>();

        VariousAnimEvent priestVae = m_PriestAnimator.GetComponent<VariousAnimEvent>();

        // The priest cannot be hit during the walk-in; its body collider is enabled only during
        // each casting phase.
        m_PriestBody.enabled = false;

        yield return null;

        // On the first entry to the stage, the UI background animation is allowed to reach its
        // halfway point before the sequence continues.
        if (sequenceManager.firstInStage)
        {
            yield return new WaitWhile(() => uiManager.AnimatorBg.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f);
        }

        yield return new WaitUntil(()=> sequenceManager.isStateGame);

        // Spawned objects are hidden up front and revealed one per round when the matching
        // animation event fires.
        m_SpawnObj_01.SetActive(false);
        m_SpawnObj_02.SetActive(false);
        m_SpawnObj_03.SetActive(false);

        m_PriestAnimator.Play("demo3_walk", 0, 0.0f);
        yield return null;
        yield return new WaitWhile(() => m_PriestAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

        yield return new WaitUntil(()=>m_PriesVisibleArea.IsTouching(playerBody));

        m_PriestAnimator.Play("demo4_magic", 0, 0.0f);
        
        // trigger is captured by the lambda. The Where filter compares event names against this
        // round's configured string, so only that event sets it.
        bool trigger = false;
        priestVae.vaeStringFuncProp
            .Where(name => name == m_EventTrigger_01)
            .Subscribe(_=>trigger = true);
        yield return new WaitUntil(()=> trigger);
        m_SpawnObj_01.SetActive(true);

        m_PriestBody.enabled = true;
        // The round also ends if the player never lands a hit, because normalizedTime reaching 1
        // means the casting clip has played through once.
        yield return new WaitUntil(() => m_PriestDamagedAction.isDamaged || m_PriestAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);
        
        m_PriestBody.enabled = false;
        m_PriestAnimator.Play("demo5_walk", 0, 0.0f);
        yield return null;
        yield return new WaitWhile(() => m_PriestAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

        yield return new WaitUntil(()=>m_PriesVisibleArea.IsTouching(playerBody));
        
        m_PriestAnimator.Play("demo6_magic", 0, 0.0f);
        
        trigger = false;
        priestVae.vaeStringFuncProp
            .Where(name => name == m_EventTrigger_02)
            .Subscribe(_=>trigger = true);
        yield return new WaitUntil(()=> trigger);
        m_SpawnObj_02.SetActive(true);
        // Each attack point plays its spawn clip with its attack collider disabled. Animation
        // events named Start and End toggle that collider, and any other name is ignored.
        for(int i = 0; i < m_SpawnObj02Array.Length; i++)
        {
            VariousAnimEvent vae = m_SpawnObj02Array[i];
            Collider2D collider = vae.transform.Find("attack").GetComponent<Collider2D>();
            vae.GetComponent<Animator>().Play("spawn", 0, 0.0f);
            collider.enabled = false;
            vae.vaeStringFuncProp.Subscribe(name=>
            {
                switch(name)
                {
                    case "Start":
                        collider.enabled = true;
                        break;
                    case "End":
                        collider.enabled = false;
                        break;
                }
            });
        }

        m_PriestBody.enabled = true;
        yield return new WaitUntil(() => m_PriestDamagedAction.isDamaged || m_PriestAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);

        m_PriestBody.enabled = false;
        m_PriestAnimator.Play("demo7_walk", 0, 0.0f);
        yield return null;
        yield return new WaitWhile(() => m_PriestAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

        yield return new WaitUntil(() => m_PriesVisibleArea.IsTouching(playerBody));
        
        m_PriestAnimator.Play("demo8_magic", 0, 0.0f);
        trigger = false;
        priestVae.vaeStringFuncProp
            .Where(name => name == m_EventTrigger_03)
            .Subscribe(_=>trigger = true);
        yield return new WaitUntil(()=> trigger);
        m_SpawnObj_03.SetActive(true);

        Finder.GetManager<EnemyManager>().SortEnemyRenderer();
        m_PriestBody.enabled = true;
        // Unlike the earlier rounds, the last one ends when the player leaves the visible area or
        // damages the priest, not when the clip finishes. The coroutine then ends.
        yield return new WaitUntil(() => !m_PriesVisibleArea.IsTouching(playerBody) || m_PriestDamagedAction.isDamaged);
        m_PriestBody.enabled = false;

    }
}
