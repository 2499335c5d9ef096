/*
 * Runs the ending. At setup it hides the main UI canvas, restores the player's parameters, binds
 * the player to this object and starts a coroutine. The coroutine waits 5 seconds and then until
 * the animator's current state reaches normalizedTime 1. Then it calls FadeOutBGM with 0.5 and
 * changes the scene to "Home".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
public class Ending : MonoBehaviour, ISequenceObserver
{
    public Animator m_Animator = default;
    protected PlayerControler m_PlayerControler = default;

    public void NotifyManagerSetupEnded()
    {
        Finder.GetManager<UIManager>().UiMain.GetComponent<Canvas>().enabled = false;
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerControler.ResumeParameter();
        m_PlayerControler.Bind(this.gameObject);
        StartCoroutine(ExecCoroutine());
    }

    private IEnumerator ExecCoroutine()
    {
        yield return new WaitForSeconds(5);
        yield return new WaitWhile(() => {
            return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
        });

        Finder.GetManager<SoundManager>().FadeOutBGM(0.5f);
        Finder.GetManager<SequenceManager>().ChangeScene("Home");
    }
}
