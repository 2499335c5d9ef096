/*
 * Plays a staged death sequence, then lets the player move again under an added slow status until
 * game over is raised. Awake stores the camera position, and _GameOver later pins the camera back
 * to it. Once setup has ended and the object is active, _GameOver picks the Data entry whose
 * m_DataName equals the GAMEOVER_NAME stage string, with the first entry as fallback.
 * m_PodRabianeAnimator and m_ObjectAnimator play the entry's initial states, and then a FarmStatus
 * built from the entry is attached to the player. Control is released, and game over follows after
 * m_GameOverStartTime seconds.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Laboratory5Go : MonoBehaviour, ISequenceObserver
{
    /// <summary>
    /// Per-sequence settings; the string fields hold Animator state names that are passed to Play
    /// on layer 0.
    /// </summary>
    [System.Serializable]
    public class Data
    {
        [LabelText("シーン情報")]
        public string m_DataName;

        [BoxGroup("開始前")]
        [LabelText("立ち絵")]
        public Sprite m_StandSpriteInit;
        [BoxGroup("開始前")]
        [LabelText("ポッドラビアンアニメ")]
        public string m_PodAnimInit;
        [BoxGroup("開始前")]
        [LabelText("肉塊アニメ")]
        public string m_ObjectAnimInit;

        [BoxGroup("赤フラ後")]
        [LabelText("立ち絵")]
        public Sprite m_StandSpriteAfterRedFlash;
        [BoxGroup("赤フラ後")]
        [LabelText("肉塊アニメ")]
        public string m_ObjectAnimAfterRedFlash;
        
        [LabelText("状態異常設定")]
        public BadStatus m_BadStatus;
    }

    /// <summary>
    /// Copied into the FarmStatus given to the player: m_SpeedScale becomes m_SlowScaleMove, and
    /// the two names become its wait and move animation states.
    /// </summary>
    [System.Serializable]
    public class BadStatus
    {
        [LabelText("速度変化率")]
        public float m_SpeedScale;
        [LabelText("待機アニメ")]
        public string m_WaitAnimStateName;
        [LabelText("歩行アニメ")]
        public string m_WalkAnimStateName;

    }

    private const HashConst.StageStringConst.ID GameOverNameID = HashConst.StageStringConst.ID.GAMEOVER_NAME;

    [LabelText("GameOver表示までの時間")]
    public float m_GameOverStartTime = 5.0f;
    [LabelText("ポッド中のラビアン")]
    public Animator m_PodRabianeAnimator;
    [LabelText("肉塊")]
    public Animator m_ObjectAnimator;

    public Data[] m_Datas;

    private Vector3 m_CameraInitialPosition;

    /// <summary>
    /// Recorded once; _GameOver takes control of the camera and sets it back to this position.
    /// </summary>
    private void Awake()
    {
        CameraTransform camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTransform>();
        m_CameraInitialPosition = camera.transform.position;
    }

    public void NotifyManagerSetupEnded()
    {
        if (this.gameObject.activeSelf)
        {
            StartCoroutine(_GameOver());
        }
    }


    /// <summary>
    /// ゲームオーバー演出
    /// </summary>
    /// <returns></returns>
    private IEnumerator _GameOver()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        var uiMgr = Finder.GetManager<UIManager>();
        var playerController = player.GetComponent<PlayerControler>();
        var playerMoveController = player.GetComponent<MoveAction>();
        var camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTransform>();
        var cameraDelegate = camera.GetComponent<DelegatableControl>();

        cameraDelegate.delegated = true;
        camera.position = m_CameraInitialPosition;

        var gameOverName = Finder.GetManager<DataManager>().StageHash.GetString(GameOverNameID);
        //なかった場合はいつも通り動く
        if (m_Datas == null || m_Datas.Length == 0)
        {
            Finder.GetManager<PlayerManager>().RiseGameOver();
            yield break;
        }

        // Fallback used when the name is empty or matches no entry. The loop breaks at the first
        // match, so with names A, B, B and gameOverName B, the entry at index 1 is chosen.
        Data selectData = m_Datas[0];

        if (!string.IsNullOrEmpty(gameOverName))
        {
            for (int i = 0; i < m_Datas.Length; i++)
            {
                var data = m_Datas[i];
                if (data == null)
                {
                    continue;
                }

                //アニメーションさせる対象を絞る
                if (data.m_DataName == gameOverName)
                {
                    selectData = data;
                    break;
                }
            }
        }


        //プレイヤーを拘束せざるを得ない
        playerController.Bind(this.gameObject);
        uiMgr.UiLabine.SetDeadSprite(selectData.m_StandSpriteInit);


        m_PodRabianeAnimator.Play(selectData.m_PodAnimInit, 0, 0.0f);
        m_ObjectAnimator.Play(selectData.m_ObjectAnimInit, 0, 0.0f);
        yield return null;
        // The frame after Play lets m_ObjectAnimator enter its new state; only that animator's
        // completion is waited on, not m_PodRabianeAnimator's.
        yield return new WaitWhile(() => m_ObjectAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

        //ミノタウロスを変更
        playerController.GetComponent<SpriteRenderer>().flipX = true;
        var badStatus = selectData.m_BadStatus;
        // The status lives on a new GameObject, and its fields are filled before
        // SetAdditiveStatusInstance hands it to the player.
        var status = new GameObject("FarmStatus").AddComponent<FarmStatus>();
        status.m_Sprite = selectData.m_StandSpriteAfterRedFlash;
        status.m_SlowScaleMove = badStatus.m_SpeedScale;
        status.m_WaitAnimStateName = badStatus.m_WaitAnimStateName;
        status.m_MoveAnimStateName = badStatus.m_WalkAnimStateName;
        // No damaged animation state is set for this status.
        status.m_DamagedAnimStateName = string.Empty;
        playerController.SetAdditiveStatusInstance(status);
        playerController.InputDirection = true;
        playerMoveController.DontReflectSpeedToAnimation = true;

        playerController.GetComponent<Animator>().Play(status.m_WaitAnimStateName, 0, 0.0f);

        playerController.GetComponent<DirectionHandler>().Left();
        // Bind_Release comes only after the status, the facing and the wait animation are set, so
        // the player regains control already under the slow status.
        playerController.Bind_Release();

        cameraDelegate.delegated = false;

        Finder.GetManager<PlayerManager>().deadUI_Sprite = selectData.m_StandSpriteAfterRedFlash;
        uiMgr.SetDeadUI(true);

        // Played without a time argument, unlike the initial states, and not waited on; game over
        // is timed only by m_GameOverStartTime.
        m_ObjectAnimator.Play(selectData.m_ObjectAnimAfterRedFlash);


        // With the default of 5, the player moves freely for 5 seconds before game over.
        yield return new WaitForSeconds(m_GameOverStartTime);

        Finder.GetManager<PlayerManager>().RiseGameOver();
    }

}
