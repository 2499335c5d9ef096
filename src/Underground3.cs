/*
 * Runs a one-shot scripted scene once the player lands inside a start area. Player input is taken
 * away, the character walks right to a stop area, and the camera slides to a fixed point. A priest
 * animation then plays, and walking resumes until the player touches a change area, which loads
 * the configured scene. Every step runs in order inside one coroutine, and each wait gates the
 * next.
 */
using System.Collections;
using System.Collections.Generic;
using NORROVIO.Camera;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// シークエンス管理クラス
/// </summary>
public class Underground3 : MonoBehaviour
{

    [LabelText("イベント開始コリジョン")]
    public Collider2D m_StartArea;

    [LabelText("着地後の待機時間")]
    public float m_InitWaitTime;

    [LabelText("プレイヤーが立ち止まる")]
    public Collider2D m_StopArea;

    [LabelText("神官をフォーカスする前の待ち")]
    public float m_LookStartWait;

    [LabelText("カメラの位置")]
    public Transform m_EventCameraPosition;

    [LabelText("カメラの移動にかかる時間")]
    public float m_CameraMoveTime;

    [LabelText("カメラ移動後の待機時間")]
    public float m_CameraMoveEndWaitTime;
    
    [LabelText("神官Animator")]
    public Animator m_PriestAnimator;
    
    [LabelText("シーンチェンジエリア")]
    public Collider2D m_ToUnderground4Area;

    [LabelText("チェンジ先名")]
    public string m_SceneName;
    
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        // The sequence begins as soon as this object starts; the only thing it needs is that
        // objects tagged Player and MainCamera exist.
        StartCoroutine(ExecCoroutine());
    }

    IEnumerator ExecCoroutine()
    {
        PlayerControler playerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        CameraTransform cameraTransform = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTransform>();

        Collider2D playerBody = playerControler.transform.Find("body").GetComponent<Collider2D>();
        GroundChecker playerGroundChecker = playerControler.GetComponent<GroundChecker>();
        DirectionHandler playerDirectionHandler = playerControler.GetComponent<DirectionHandler>();
        MoveAction playerMoveAction = playerControler.GetComponent<MoveAction>();

        // Entering the area and standing on ground must both hold before control is taken. A
        // player who enters mid-jump is captured only on landing.
        yield return new WaitUntil(()=> m_StartArea.IsTouching(playerBody));
        yield return new WaitUntil(()=> playerGroundChecker.isGround);
        // From here the player ignores input, and nothing in this routine hands control back
        // before the scene change.
        playerControler.GetComponent<DelegatableControl>().delegated = true;
     
        playerDirectionHandler.Right();
        playerMoveAction.MoveUseDirection(0);
        yield return new WaitForSeconds(m_InitWaitTime);
        playerDirectionHandler.Right();
        playerMoveAction.MoveUseDirection(playerControler.moveSpeed);
        yield return new WaitUntil(()=> m_StopArea.IsTouching(playerBody));
        playerMoveAction.MoveUseDirection(0);
        yield return new WaitForSeconds(m_LookStartWait);
        
        cameraTransform.GetComponent<DelegatableControl>().delegated = true;
        float timer = 0;
        Vector2 initCamPosition = cameraTransform.position;
        // The slide is linear: with m_CameraMoveTime = 1 and timer = 0.5 the camera sits halfway.
        // The loop exits before the ratio reaches 1, so the assignment after it snaps the camera
        // exactly onto the target.
        while(timer < m_CameraMoveTime)
        {
            cameraTransform.position = 
                Vector2.Lerp(initCamPosition, m_EventCameraPosition.position, timer/m_CameraMoveTime);
            yield return null;
            timer += Time.deltaTime;
        }
        cameraTransform.position = m_EventCameraPosition.position;

        yield return new WaitForSeconds(m_CameraMoveEndWaitTime);

        m_PriestAnimator.Play("demo2");
        // One frame is skipped so the state info reflects the newly played clip before
        // normalizedTime is checked.
        yield return null;
        yield return new WaitWhile(()=> m_PriestAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

        playerMoveAction.MoveUseDirection(playerControler.moveSpeed);
        yield return new WaitUntil(()=> m_ToUnderground4Area.IsTouching(playerBody));

        Finder.GetManager<SequenceManager>().ChangeScene(m_SceneName, null);
    }
}
