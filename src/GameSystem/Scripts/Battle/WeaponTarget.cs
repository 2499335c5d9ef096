/*
 * Receives hits on a 2D collider and hands each touching Weapon to the DamageManager, together
 * with the AttackTarget that owns this hitbox. Trigger contacts and collision contacts share one
 * path. A per-weapon-type rate lets the same target take a different share of damage from
 * different kinds of weapon.
 */
using UnityEngine;

using UniRx;
using Sirenix.OdinInspector;

[RequireComponent(typeof(Collider2D))]
public class WeaponTarget : MonoBehaviour
{
	// Subject
	public Subject<Weapon> m_SubjectHit = new Subject<Weapon>();

	public AttackTarget owner { get; private set; }
    public DamageManager damageManager { get; private set; }

    [LabelText("ダメージ通過量(Hortence)")]
    public float m_HortenceRate = 1.0f;

    [LabelText("ダメージ通過量(弓)")]
    public float m_ArrowRate = 1.0f;

    void Awake()
    {
        owner = Finder.SearchOwner<AttackTarget>(this);
    }

    void OnTriggerEnter2D(Collider2D inCollider)
    {
        _ApplyDamage(inCollider);
    }

    void OnCollisionEnter2D(Collision2D inCollision )
    {
        Collider2D incollider = inCollision.collider;

        if( incollider == null) { return; }

        _ApplyDamage(incollider);
    }

    void _ApplyDamage( Collider2D collider )
    {
        damageManager = Finder.GetManager<DamageManager>();

        if( damageManager == null) { return; }

        Weapon weapon = collider.GetComponent<Weapon>();
        if( weapon == null )
        {
            return;
        }

        float rate = 1.0f;

        // Only Hortence and Arrow weapons use a rate set on this target; Enemy weapons and any
        // other type keep 1.0. For example, a Hortence hit with m_HortenceRate 0.5 passes 0.5 to
        // CalcDamage.
        switch(weapon.m_WeaponType)
        {
            case Weapon.WeaponType.Hortence:
                rate = m_HortenceRate;
                break;

            case Weapon.WeaponType.Arrow:
                rate = m_ArrowRate;
                break;
        }

        damageManager.CalcDamage( owner, weapon, rate, this );
    }

	public void HitAction(Weapon weapon)
	{
		m_SubjectHit.OnNext(weapon);
	}
}
