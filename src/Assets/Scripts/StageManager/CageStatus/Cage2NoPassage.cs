/*
 * Sets up a stage where the player is hidden and fully disabled, and the cook animator's "dead"
 * event drives the game over. At setup it stores m_ContinueSceneName as the restart scene and
 * shows m_InitSprite as the dead sprite. When "dead" fires, it switches the game-over sprite to
 * m_EndSprite, shows the dead UI and raises game over.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;

public class Cage2NoPassage : MonoBehaviour, ISequenceObserver
{
    [LabelText("最初の立ち絵")]
    public Sprite m_InitSprite = default;
    [LabelText("コックアニメータ")]
    public Animator m_CookAnimator = default;
    [LabelText("その後の立ち絵")]
    public Sprite m_EndSprite = default;
    [LabelText("コンティニューシーン名")]
    public string m_ContinueSceneName = default; 

    public void NotifyManagerSetupEnded()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        var playerRenderer = player.GetComponent<Renderer>();
        var transitionManager = Finder.GetManager<TransitionManager>();
        var uiManager = Finder.GetManager<UIManager>();
        var playerManager = Finder.GetManager<PlayerManager>();
        var playerControler = player.GetComponent<PlayerControler>();
        var inputManager = Finder.GetManager<InputManager>();
        Finder.GetManager<SequenceManager>().restartSceneName = m_ContinueSceneName;

        playerRenderer.enabled = false;
        playerControler.SetAllDisable(true);
        m_CookAnimator.GetComponent<VariousAnimEvent>().vaeStringFuncProp.
            Where((string animName) => { return animName == "dead"; }).
            Subscribe((string animName) => 
            {
                playerManager.deadUI_Sprite = m_EndSprite;
                uiManager.SetDeadUI(true);
                playerManager.RiseGameOver();
            });
        uiManager.UiLabine.SetDeadSprite(m_InitSprite);
    }
}
