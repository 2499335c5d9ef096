/*
 * Owns the groups of chains and fires them one group at a time. Setup gathers each group's
 * IronmaidenChain children and gives each a back-reference. After BattleStart, a loop waits a
 * random interval and makes the current group appear. Once every chain is back in Wait, it makes
 * the group fall and waits again, then moves to the next group.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections;
using System.Linq;



// - 鎖をすべて管理する
public class IronmaidenChainManager : EnemyBase
{
    // ボスバトル開始時に出現
    public enum State
    {
        EventWait,

        Wait,
        Fall,
        End,
    }

    [LabelText("鎖グループ参照")]
    public GameObject[] m_ChainGroupArray;
    public IronmaidenChain[][] m_ChainGroupInstArray;

    [LabelText("鎖インターバル"), MinMaxSlider(0, 15)]
    public Vector2 m_Interval;

    IronmaidenChain[] m_CurrentChainArray;
    int m_CurrentIndex;

    [LabelText("ホールド後移動位置")]
    public Transform m_BaseChainTrs;

    protected override void SetupAll()
    {
        base.SetupAll();
        m_ChainGroupInstArray = new IronmaidenChain[m_ChainGroupArray.Length][];
        for (int i = 0; i < m_ChainGroupArray.Length; i++)
        {
            m_ChainGroupInstArray[i] = m_ChainGroupArray[i].GetComponentsInChildren<IronmaidenChain>().ToArray();

            for (int j = 0; j < m_ChainGroupInstArray[i].Length; j++)
            {
                m_ChainGroupInstArray[i][j].manager = this;
            }
        }

        _SetState(State.EventWait);
    }

    public void BattleStart()
    {
        _SetState(State.Wait);
    }

    public bool ContainHoldChain()
    {
        // Null until the first group fires. Afterwards it keeps pointing at the last group,
        // including during the interval.
        if (m_CurrentChainArray == null) return false;
        for (int i = 0; i < m_CurrentChainArray.Length; i++)
        {
            if (m_CurrentChainArray[i].IsHoldState)
            {
                return true;
            }
        }
        return false;
    }

    public void ChainEnd()
    {
        if (m_CurrentChainArray == null) return;
        for (int i = 0; i < m_CurrentChainArray.Length; i++)
        {
            m_CurrentChainArray[i].ChainEnd();
        }
        // End has no case in _SetState, so the cycle simply stops.
        _SetState(State.End);
    }


    void _SetState(State inState)
    {
        StopAllCoroutines();
        _ResetParameter();
        if (!isActiveAndEnabled)
        {
            return;
        }

        switch (inState)
        {
            case State.Wait:
                StartCoroutine(_Wait());
                break;
            case State.Fall:
                StartCoroutine(_Fall());
                break;
        }
    }

    // wait
    IEnumerator _Wait()
    {
        yield return new WaitForSeconds(Random.Range(m_Interval.x, m_Interval.y));
        _SetState(State.Fall);
    }

    IEnumerator _Fall()
    {
        // _ アクティブにして降ってくる合図を出す
        m_CurrentChainArray = m_ChainGroupInstArray[m_CurrentIndex];
        for (int i = 0; i < m_CurrentChainArray.Length; i++)
        {
            m_CurrentChainArray[i].StartAppear();
        }
        // StartAppear changes each chain's state at once, so this wait does not pass on its first
        // check. An empty group passes immediately.
        yield return new WaitWhile(_IsAnyActive);

        // _ すべて降らせる
        // _ 一回一回一行動として止める
        for (int i = 0; i < m_CurrentChainArray.Length; i++)
        {
            m_CurrentChainArray[i].StartFall();
        }
        // Chains that catch the player pass through Hold and HoldEnd before Wait, so this also
        // waits out every bind.
        yield return new WaitWhile(_IsAnyActive);

        // Cycles through the groups: with 3 groups the order is 0, 1, 2, 0. At least one group is
        // required.
        m_CurrentIndex = (m_CurrentIndex + 1) % m_ChainGroupArray.Length;
        _SetState(State.Wait);
        yield break;
    }

    bool _IsAnyActive()
    {
        for (int i = 0; i < m_CurrentChainArray.Length; i++)
        {
            if (!m_CurrentChainArray[i].IsWaitState)
            {
                return true;
            }
        }
        return false;
    }


    // _ ------------------------------
    void _ResetParameter()
    {

    }

}
