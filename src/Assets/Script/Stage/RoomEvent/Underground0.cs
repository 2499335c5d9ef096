/*
 * Plays the priest's jump demo only when the stage flag FROM_UNDER_GROUND_4 is set. If this is the
 * first entry into the stage, the player is first moved to the start position facing left. Once
 * the sequence manager reports the game state, demo10_jump plays from time 0. The coroutine then
 * waits for it to finish. Without the flag nothing happens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class Underground0 : MonoBehaviour, ISequenceObserver
{
    [LabelText("開始位置")] public Transform m_StartPosition;
    [LabelText("神官Animator")] public Animator m_PriestAnimator;

    public void NotifyManagerSetupEnded()
    {
        StartCoroutine(ExecCoroutine());
    }

    private IEnumerator ExecCoroutine()
    {
        if (Finder.GetManager<DataManager>().StageHash.GetBool(HashConst.StageBoolConst.ID.FROM_UNDER_GROUND_4))
        {
           yield return StartCoroutine(ExecToBossEvent());
        }
    }

    private IEnumerator ExecToBossEvent()
    {
        SequenceManager sequencManager = Finder.GetManager<SequenceManager>();
        UIManager uiManager = Finder.GetManager<UIManager>();


        PlayerControler plyControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        
        if(sequencManager.firstInStage)
        {
            plyControler.transform.position = m_StartPosition.transform.position;
            plyControler.GetComponent<DirectionHandler>().Left();
        }

        yield return new WaitUntil(()=>
        {
            return sequencManager.isStateGame;
        });

        m_PriestAnimator.Play("demo10_jump", 0, 0.0f);
        // A frame lets the animator enter demo10_jump before its normalizedTime is polled.
        yield return null;
        yield return new WaitWhile(() => {return m_PriestAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });
    }
}
