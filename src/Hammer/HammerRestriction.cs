/*
 * Sets up the hammer's blocking rules. Awake registers one check per component type; each casts
 * its argument and returns the flag that marks that component busy, so binding, attacking,
 * shooting, damage, death or knockback count as blocking.
 */
using UnityEngine;

[RequireComponent(typeof(HammerAction))]
public class HammerRestriction : RestrictionBase
{
    void Awake()
    {
        SetInhibitor<BindedAction>(obj => {
            return (obj as BindedAction).isBinded;
        });

        SetInhibitor<HammerAction>(obj => {
            return (obj as HammerAction).isAttacking;
        });

        SetInhibitor<ShootAction>(obj => {
            return (obj as ShootAction).isShooting;
        });

        SetInhibitor<DamagedAction>(obj => {
            return (obj as DamagedAction).isDamaged;
        });

        SetInhibitor<DeadAction>(obj => {
            return (obj as DeadAction).isDied;
        });

        SetInhibitor<KnockBackAction>(obj => {
            return (obj as KnockBackAction).isKnockBack;
        });
    }
}
