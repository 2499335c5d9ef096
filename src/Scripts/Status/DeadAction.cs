/*
 * Holds an object's died flag as a reactive property. Dead sets it and records the killing weapon,
 * but only the first time. FallDead sets it even if it is already set, stops the Rigidbody2D and
 * makes it kinematic. Resume refills HP, undoes only a stop made by FallDead, clears the weapon
 * and lowers the flag. Both components are looked up in Awake and either may be missing.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;

/// <summary>
/// 死亡する動作
/// </summary>
public class DeadAction : MonoBehaviour
{
    [LabelText("死亡ボイス")]
    public AudioClip deadVoice;

    readonly ReactiveProperty<bool> m_IsDied = new ReactiveProperty<bool>();

    public bool isDied
    {
        get
        {
            return m_IsDied.Value;
        }
    }

    public IObservable<bool> isDiedUxProp
    {
        get
        {
            return m_IsDied;
        }
    }

    /// <summary>
    /// とどめを刺した武器
    /// </summary>
    public Weapon killerWeapon { get; private set; }

    HP_Status m_HP_Status;
    Rigidbody2D m_Rigidbody2D;
    bool m_IsFallStopped;

    void Awake()
    {
        m_HP_Status = GetComponent<HP_Status>();
        m_Rigidbody2D = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// 死亡させる
    /// </summary>
    public void Dead(Weapon weapon)
    {
        // A second killing blow keeps the first killerWeapon and raises no new notification.
        if (isDied)
        {
            return;
        }

        killerWeapon = weapon;
        m_IsDied.Value = true;
    }

    /// <summary>
    /// 奈落に落ちて死ぬ。落下をその場で止める
    /// </summary>
    public void FallDead()
    {
        // There is no isDied check here, and killerWeapon keeps whatever value it already had.
        m_IsDied.Value = true;

        if (m_Rigidbody2D != null)
        {
            m_Rigidbody2D.velocity = Vector2.zero;
            m_Rigidbody2D.isKinematic = true;
            // Recorded so Resume turns kinematic back off only when this method turned it on.
            m_IsFallStopped = true;
        }
    }

    /// <summary>
    /// 復活させる
    /// </summary>
    public void Resume()
    {
        if (m_HP_Status != null)
        {
            // ResetHP runs before the flag is cleared, so subscribers that see isDied turn false
            // find HP already restored.
            m_HP_Status.ResetHP();
        }

        if (m_IsFallStopped)
        {
            m_Rigidbody2D.isKinematic = false;
            m_IsFallStopped = false;
        }

        killerWeapon = null;
        m_IsDied.Value = false;
    }
}
