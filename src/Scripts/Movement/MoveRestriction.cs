/*
 * Decides whether a character may move by pairing sibling action components with predicates over
 * their state through RestrictionBase, plus a separate check against impassable obstacles. Awake
 * caches the sibling components, collects every MoveInpassible on this object and its children,
 * and registers the predicates. InpasiblePermit and IsNoAction are separate queries for callers to
 * use alongside the base checks.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(MoveAction))]
public class MoveRestriction : RestrictionBase
{

    public GroundChecker groundChecker { get; private set; }
    public MoveInpassible[] arrayMoveInpasible;
    public KnockBackAction knockBackAction { get; private set; }
    public MoveAction moveAction { get; private set; }
    public DirectionHandler directionHandler { private get; set; }

    private void Awake() {

        groundChecker = GetComponent<GroundChecker>();
        moveAction = GetComponent<MoveAction>();

        SetInhibitor<BindedAction>(obj => (obj as BindedAction).isBinded);
        SetInhibitor<SitAction>(obj => (obj as SitAction).isSitting);
        // Hammer attacks and shooting count as blocking only while the ground checker reports a
        // foothold, so the predicate returns false in mid-air or when no GroundChecker exists.
        SetInhibitor<HammerAction>(obj => {
            var hammerAction = (obj as HammerAction);
            if (groundChecker == null)
                return false;
            if (hammerAction.isAttacking && groundChecker.isFoothold)
                return true;
            return false;
        });
        SetInhibitor<ShootAction>(obj => {
            var shootAction = (obj as ShootAction);
            if (groundChecker == null)
                return false;
            if (shootAction.isShooting && groundChecker.isFoothold)
                return true;
            return false;
        });
        // Damage counts only while the move action's noResetDamageSpeed flag is off.
        SetInhibitor<DamagedAction>(obj => (obj as DamagedAction).isDamaged && !moveAction.noResetDamageSpeed);
        SetInhibitor<DeadAction>(obj => (obj as DeadAction).isDied);

        knockBackAction = GetComponent<KnockBackAction>();
        directionHandler = GetComponent<DirectionHandler>();
        arrayMoveInpasible = GetComponentsInChildren<MoveInpassible>().ToArray();
    }

    public bool InpasiblePermit(float speed) {

        // Standing on a surface that has a rigidbody permits movement at once, before any obstacle
        // is asked.
        if (groundChecker.bestNormalRigidbody != null)
            return true;

        if (arrayMoveInpasible != null) {
            foreach (var inpasible in arrayMoveInpasible) {
                if (inpasible.enabled && inpasible.Inpassible(speed))
                    return false;
            }
        }
        return true;
    }

    public bool IsNoAction() {
        if (knockBackAction != null && knockBackAction.isKnockBack)
            return true; 
        return false;
    }
}
