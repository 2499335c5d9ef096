/*
 * Starts the elevator once the statue is destroyed. When the statue's isDiedUxProp reports true, a
 * coroutine waits 1.5 seconds, then waits until the player's body touches the elevator area, then
 * plays elevator_start.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

public class Sanctuary5 : MonoBehaviour, ISequenceObserver
{
    [LabelText("石像")] public DeadAction m_DeadStatue;
    [LabelText("エレベータ起動範囲")] public Collider2D m_ElevatorArea;
    [LabelText("エレベータアニメ")] public Animator m_ElevatorAnim;
    [LabelText("壊れたあと少し待つ")] public float m_WaitTime;

    public void NotifyManagerSetupEnded()
    {
        // Only true values pass the filter, and each one starts a new coroutine.
        m_DeadStatue.isDiedUxProp.Where((isDead) => isDead).Subscribe((_) => 
        {
            StartCoroutine(ExecCoroutine());
        });
    }

    private IEnumerator ExecCoroutine()
    {
        PlayerControler plyControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        Collider2D playerBody = plyControler.transform.Find("body").GetComponent<Collider2D>();

        yield return new WaitForSeconds(1.5f);

        yield return new WaitUntil(() => { return m_ElevatorArea.IsTouching(playerBody); });

        m_ElevatorAnim.Play("elevator_start");
    }
}
