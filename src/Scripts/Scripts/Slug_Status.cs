/*
 * Deals m_SendDamage to the target every m_IntervalTime seconds until m_DestroyTime runs out. A
 * second attach refreshes both timers of the existing status instead of adding another.
 */
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// なめくじ状態異常
/// </summary>
public class Slug_Status : AdditiveStatus
{
    /// <summary>
    /// ダメージを与える
    /// </summary>
    public Weapon m_SendDamage;

    /// <summary>
    /// ダメージを与える頻度
    /// </summary>
    [LabelText("繰り返す頻度")]
    public float m_IntervalTime;

    /// <summary>
    /// 消えるまでの時間
    /// </summary>
    [LabelText("消滅時間")]
    public float m_DestroyTime;

    /// <summary>
    /// 寿命
    /// </summary>
    private float m_Time;
    /// <summary>
    /// ダメージ感覚
    /// </summary>
    private float m_TimeInterval;
    
    private void Update()
    {
        m_Time -= Time.deltaTime;
        if (m_Time < 0)
        {
            DestroyStatus();
        }

        m_TimeInterval -= Time.deltaTime;
        if (m_TimeInterval < 0)
        {
            // Damage goes to the attackTarget set by Setup, with a factor of 1.0. With an interval
            // of 0.5 and a lifetime of 3, the first hit comes about 0.5 seconds after attaching,
            // then roughly every 0.5 seconds after that.
            Finder.GetManager<DamageManager>().CalcDamage(attackTarget, m_SendDamage, 1.0f, null);
            m_TimeInterval = m_IntervalTime;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void _Reset()
    {
        // Both countdowns restart from the inspector values, so a refreshed status also waits a
        // full interval before its next hit.
        m_Time = m_DestroyTime;
        m_TimeInterval = m_IntervalTime;
    }

    /// <summary>
    /// スタート
    /// </summary>
    public override void Start()
    {
        _Reset();
    }

    public override bool EnableAttach(AttackTarget inAttackTarget)
    {
        Slug_Status beforeAttached = inAttackTarget.GetComponentInChildren<Slug_Status>();
        if (beforeAttached == null)
        {
            // 常に付与.
            return true;
        }

        // 既に付与されている場合は時間を戻す.
        beforeAttached._Reset();
        return false;
    }
}
