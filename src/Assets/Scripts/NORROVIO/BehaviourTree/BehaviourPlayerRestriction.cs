/*
 * Restriction type for behaviour players; its own Awake does nothing.
 */
using UnityEngine;

/// <summary>
/// BehaviourPlayer用の行動制限
/// </summary>
public class BehaviourPlayerRestriction : RestrictionBase {

    #region MonoBehavior
    private void Awake() {
    }
    #endregion
}
