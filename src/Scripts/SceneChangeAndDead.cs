/*
 * Plays a death or transition effect, changes scene, and hands the player over to this object once
 * the new scene is ready. Exection starts _DeadAction, which runs the mode's effect and waits
 * beforeChangeTime. It then fades out through the UI animator and Glid, optionally stores a
 * game-over name, asks the SequenceManager to change scene, and waits while _nextSceneInit stays
 * set. NotifyManagerSetupEnded, the ISequenceObserver callback, ends that wait. It either removes
 * this component, or hides the player, binds the player to this object and fades the UI back in.
 */
using System.Collections;
using System.Collections.Generic;
using NORROVIO_UI;
using NORROVIO.Camera.PostProcess;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// シーンを変更して死ぬやつ
/// </summary>
public class SceneChangeAndDead : MonoBehaviour, ISequenceObserver
{
    public enum Mode
    {
        Default,
        RedFlash,
        OnlyChange,
    }

    [System.Serializable]
    public class Param
    {
        [LabelText("遷移先")]
        public string targetScene = null;

        public string scenePositionName = null;

        public Mode mode = default;

        /// <summary>
        /// Seconds waited after the mode's effect, passed to WaitForSeconds.
        /// </summary>
        public float beforeChangeTime = 2.0f;

        public float uiSpeedFadeOut = 1.0f;

        public float uiSpeedFadeIn = 1.0f;

        public bool useGlid = true;

        public float glidWait = 0.5f;

        [LabelText("ゲームオーバー情報設定")]
        public bool m_IsSetGameOverState = false;

        [LabelText("GAMEOVER_NAME の設定"), ShowIf("m_IsSetGameOverState", true)]
        public string m_GameOverStateString;

        /// <summary>
        /// When false, NotifyManagerSetupEnded only removes this component instead of taking over
        /// the player.
        /// </summary>
        public bool afterChangeSceneHandle = true;
    }
    public Param param;
    /// <summary>
    /// These shortcuts read from param on each access.
    /// </summary>
    public string           targetScene         => param.targetScene;
    public string           scenePositionName   => param.scenePositionName;
    public float            beforeChangeTime    => param.beforeChangeTime;
    public float            uiSpeedFadeOut      => param.uiSpeedFadeOut;
    public float            uiSpeedFadeIn       => param.uiSpeedFadeIn;
    public bool             useGlid             => param.useGlid;
    public float            glidWait            => param.glidWait;
    public Mode             mode                => param.mode;

    /// <summary>
    /// Set once the scene change starts and cleared by NotifyManagerSetupEnded. It gates both that
    /// callback and the wait at the end of _DeadAction.
    /// </summary>
    private bool                    _nextSceneInit;
    private Glid                    _Glid;
    
    /// <summary>
    /// True only when the component is enabled, its own object is active (activeSelf, not
    /// activeInHierarchy) and targetScene is neither null nor empty.
    /// </summary>
    public bool Enabled()
    {
        if (!enabled) return false;
        if (!gameObject.activeSelf) return false;
        if (string.IsNullOrEmpty(targetScene)) return false;

        return true;
    }

    void Awake()
    {
        _Glid = GameObject.FindWithTag("UICamera").GetComponent<Glid>();
    }

    /// <summary>
    /// 実行関数
    /// </summary>
    public void Exection()
    {
        StartCoroutine(_DeadAction());
    }

    private IEnumerator _DeadAction()
    {
        UIManager uiManager = Finder.GetManager<UIManager>();
        
        switch(mode)
        {
            // Default waits for the shared game-over coroutine with "dead" before the delay. The
            // other modes only set UI flags before waiting.
            case Mode.Default:
                yield return StartCoroutine(DeadProcess.Default.ExecCoroutine_GameOver("dead"));
                yield return new WaitForSeconds(beforeChangeTime);
                break;

            case Mode.RedFlash:
                uiManager.SetDeadUI(true);
                uiManager.RestrictResetUiDead = true;
                yield return new WaitForSeconds(beforeChangeTime);
                break;

            case Mode.OnlyChange:
                uiManager.RestrictResetUiDead = true;
                yield return new WaitForSeconds(beforeChangeTime);
                break;
        }

        _nextSceneInit = true;

        Animator uiAnimator = Finder.GetScriptWithTag<UI_Transition>("UI").GetComponent<Animator>();
        float defaultSpeed = uiAnimator.speed;
        // The UI transition animator runs at uiSpeedFadeOut during the fade-out.
        // NotifyManagerSetupEnded later sets it to uiSpeedFadeIn.
        uiAnimator.speed   = uiSpeedFadeOut;
        
        if (useGlid)
        {
            _Glid.FadeOut();
            yield return new WaitForSeconds(glidWait);
        }

        if (param.m_IsSetGameOverState)
        {
            var dataManager = Finder.GetManager<DataManager>();
            dataManager.StageHash.SetString(HashConst.StageStringConst.ID.GAMEOVER_NAME, param.m_GameOverStateString);
        }

        Finder.GetManager<SequenceManager>().ChangeScene(targetScene, scenePositionName);
        while (_nextSceneInit) yield return null;
    }

    /// <summary>
    /// シーンシーケンサーからの起動時
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        // Does nothing for notifications that arrive when _DeadAction has not started a scene
        // change.
        if(_nextSceneInit)
        {
            if (!param.afterChangeSceneHandle)
            {
                Destroy(this);
                return;
            }
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            Glid       glid      = GameObject.FindWithTag("UICamera").GetComponent<Glid>();
            Renderer   renderer  = playerObj.GetComponent<Renderer>();
            // The player's renderer is hidden when it has one, and the player is then bound to
            // this object.
            if(renderer != null) renderer.enabled = false;
            playerObj.GetComponent<PlayerControler>().Bind(gameObject);
            Finder.GetScriptWithTag<UI_Transition>("UI").GetComponent<Animator>().speed = uiSpeedFadeIn;
            glid.FadeIn();
            _nextSceneInit = false;
        }
    }
}
