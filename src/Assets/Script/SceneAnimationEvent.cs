/*
 * Forwards animator animation events to the game's managers: it swaps the dead sprite, raises game
 * over, gives input back, fades in with a given time and ends loading. The managers are cached in
 * NotifyManagerSetupEnded, so that call must come before any handler fires. Every handler except
 * SAE_SetStandSprite does nothing while the sequence manager reports gallery mode.
 */
using UnityEngine;

public class SceneAnimationEvent : MonoBehaviour, ISequenceObserver
{
    UIManager m_UIManager;
    PlayerManager m_PlayerManager;
    InputManager m_InputManager;
    TransitionManager m_TransitionManager;
    SequenceManager m_SequenceManager;
    private void OnDestroy()
    {
        // Relies on NotifyManagerSetupEnded having cached the transition manager.
        m_TransitionManager.uiTrasition.ResetSpeed();
    }
    public void NotifyManagerSetupEnded()
    {
        m_UIManager = Finder.GetManager<UIManager>();
        m_PlayerManager = Finder.GetManager<PlayerManager>();
        m_InputManager = Finder.GetManager<InputManager>();
        m_TransitionManager = Finder.GetManager<TransitionManager>();
        m_SequenceManager = Finder.GetManager<SequenceManager>();
    }

    public void SAE_SetStandSprite(Object spriteObject)
    {
        Sprite sprite = spriteObject as Sprite;
        m_UIManager.UiLabine.SetDeadSprite(sprite);
    }

    public void SAE_RiseGameOver()
    {
        if (m_SequenceManager.isGallery) return;
        m_PlayerManager.RiseGameOver();
    }

    public void SAE_ApplyInput()
    {
        if (m_SequenceManager.isGallery) return;
        m_InputManager.ignoreInput = false;
        Finder.GetManager<SequenceManager>().manualFadeIn = false;
    }

    public void SAE_FadeInUseTime(float time)
    {
        if (m_SequenceManager.isGallery) return;
        // The fade time is written before FadeIn is called, so this fade uses it.
        m_TransitionManager.uiTrasition.fadeInTime = time;
        m_TransitionManager.FadeIn();
    }

    public void SAE_LoadingEnd()
    {
        if (m_SequenceManager.isGallery) return;
        m_TransitionManager.LoaddingEnd();
    }
}
