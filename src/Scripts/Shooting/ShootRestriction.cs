/*
 * Blocks shooting while bound, swinging the hammer, damaged, dead or knocked back, with one
 * predicate per sibling component registered with RestrictionBase. Unlike in MoveRestriction, the
 * hammer counts whether grounded or not.
 */
using UnityEngine;

public class ShootRestriction : RestrictionBase {

	private void Awake() {
        
        SetInhibitor<BindedAction>(obj => (obj as BindedAction).isBinded);
        SetInhibitor<HammerAction>(obj => (obj as HammerAction).isAttacking);
        SetInhibitor<DamagedAction>(obj => (obj as DamagedAction).isDamaged);
        SetInhibitor<DeadAction>(obj => (obj as DeadAction).isDied);
        SetInhibitor<KnockBackAction>(obj => (obj as KnockBackAction).isKnockBack);
    }
}
