/*
 * Tracks when an object counts as hit. Damaged records the weapon and value, then restarts a hold
 * timer and an invincibility timer, using the weapon's attack parameters when they override the
 * times and the inspector defaults otherwise. Update counts both timers down each frame, and
 * _UpdateDamaged republishes isDamaged, which is true while the hold timer is positive or a script
 * forces it. isInvincible also reads two script-set flags. Damaged checks neither isInvincible nor
 * IsInvalidDamage, so every call restarts both timers.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;

/// <summary>
/// ダメージを受ける動作
/// 被弾後は硬直時間の間ダメージ状態、無敵時間の間は次のダメージを受けない
/// </summary>
public class DamagedAction : MonoBehaviour
{
    /// <summary>
    /// Seconds that isDamaged stays true after a hit when the weapon does not override the hold
    /// time.
    /// </summary>
    [SerializeField, LabelText("硬直時間")]
    private float m_DamageTime = 0.5f;

    /// <summary>
    /// Seconds that isInvincible stays true after a hit when the weapon does not override it.
    /// </summary>
    [SerializeField, LabelText("無敵時間")]
    private float m_InvincibleTime = 1.0f;

    [LabelText("ダメージボイス")]
    public AudioClip[] arrayDamageVoice;

    /// <summary>
    /// UniRx ReactiveProperty notifies subscribers only when the value changes, so writing the same
    /// value every frame raises no extra events.
    /// </summary>
    readonly ReactiveProperty<bool> m_IsDamaged = new ReactiveProperty<bool>();

    /// <summary>
    /// Both timers are decremented by frame time and can end slightly below zero; every check uses
    /// "&gt; 0", so a negative value means expired.
    /// </summary>
    float m_DamageTimer;
    float m_InvincibleTimer;
    bool m_ProgramableDamaged;

    public bool isDamaged
    {
        get
        {
            return m_IsDamaged.Value;
        }
    }

    public IObservable<bool> isDamagedUxProp
    {
        get
        {
            return m_IsDamaged;
        }
    }

    /// <summary>
    /// 次のダメージを受けない状態か
    /// </summary>
    public bool isInvincible
    {
        get
        {
            // With the default 1.0 s and no script flags, a hit keeps this true for the frames
            // covering about one second.
            return programableInvincibble || cullingInvincible || m_InvincibleTimer > 0f;
        }
    }

    /// <summary>
    /// スクリプトからの無敵
    /// </summary>
    public bool programableInvincibble { get; set; }

    /// <summary>
    /// カリング中の無敵
    /// </summary>
    public bool cullingInvincible { get; set; }

    /// <summary>
    /// スクリプトからのダメージ状態
    /// </summary>
    public bool programableDamaged
    {
        get
        {
            return m_ProgramableDamaged;
        }
        set
        {
            m_ProgramableDamaged = value;
            // Recomputed at once so subscribers see the change without waiting for the next
            // Update.
            _UpdateDamaged();
        }
    }

    /// <summary>
    /// 受けるダメージの倍率
    /// </summary>
    public float damageRate { get; set; } = 1.0f;

    /// <summary>
    /// ダメージを受けない武器の種類(Weapon.WeaponTypeのビット)
    /// </summary>
    public int invalidDamageFlag { get; set; }

    /// <summary>
    /// 最後にダメージを与えた武器
    /// </summary>
    public Weapon weapon { get; private set; }
    public Weapon.WeaponType LatestWeaponType { get; private set; }
    public float LatestDamageValue { get; private set; }

    public AttackTarget attackTarget { get; private set; }

    void Awake()
    {
        attackTarget = GetComponent<AttackTarget>();
    }

    /// <summary>
    /// この武器のダメージを受けないか
    /// </summary>
    public bool IsInvalidDamage(Weapon inWeapon)
    {
        // The weapon type's enum value is a bit index: for a type with value 2 the mask is 1 << 2
        // = 4, and a flag of 5 (binary 101) gives 5 & 4 = 4, so that weapon's damage is ignored.
        return (invalidDamageFlag & (1 << (int)inWeapon.m_WeaponType)) != 0;
    }

    /// <summary>
    /// ダメージを受けた
    /// </summary>
    public void Damaged(Weapon inWeapon, float damageValue)
    {
        var attackParameter = inWeapon.attackParameter;

        weapon = inWeapon;
        LatestWeaponType = inWeapon.m_WeaponType;
        LatestDamageValue = damageValue;

        // A hit replaces both timers rather than adding to what is left, so a new hit restarts the
        // hold and the invincibility in full.
        if (attackParameter.overwriteDamageTime)
        {
            m_DamageTimer = attackParameter.holdTime;
            m_InvincibleTimer = attackParameter.overwirteInvincibleTime;
        }
        else
        {
            m_DamageTimer = m_DamageTime;
            m_InvincibleTimer = m_InvincibleTime;
        }

        _UpdateDamaged();
    }

    /// <summary>
    /// 硬直と無敵の時間を終わらせる
    /// </summary>
    public void ResetTimer()
    {
        m_DamageTimer = 0f;
        m_InvincibleTimer = 0f;
        // programableDamaged is left alone, so isDamaged can stay true after this.
        _UpdateDamaged();
    }

    void Update()
    {
        if (m_DamageTimer > 0f)
        {
            m_DamageTimer -= Time.deltaTime;
        }

        if (m_InvincibleTimer > 0f)
        {
            m_InvincibleTimer -= Time.deltaTime;
        }

        // Re-evaluated every frame so isDamaged turns false on the frame the hold timer runs out.
        _UpdateDamaged();
    }

    void _UpdateDamaged()
    {
        m_IsDamaged.Value = m_DamageTimer > 0f || m_ProgramableDamaged;
    }
}
