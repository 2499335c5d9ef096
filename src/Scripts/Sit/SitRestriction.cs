/*
 * Blocks sitting while bound, damaged, dead, knocked back or shooting. The GroundChecker predicate
 * is inverted, so having no foothold also blocks.
 */
using UnityEngine;

[RequireComponent(typeof(SitAction))]
public class SitRestriction : RestrictionBase {
    public DamagedAction damagedAction { get; private set; }
    public GroundChecker groundChecker { get; private set; }

	private void Awake() {
        SetInhibitor<BindedAction>(obj => (obj as BindedAction).isBinded);
        SetInhibitor<DamagedAction>(obj => (obj as DamagedAction).isDamaged);
        SetInhibitor<GroundChecker>(obj => !(obj as GroundChecker).isFoothold);
        SetInhibitor<DeadAction>(obj => (obj as DeadAction).isDied);
        SetInhibitor<KnockBackAction>(obj => (obj as KnockBackAction).isKnockBack);
        SetInhibitor<ShootAction>(obj => (obj as ShootAction).isShooting);
    }
}
