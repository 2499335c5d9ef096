/*
 * Trigger area that applies a movement rate to a collider's MoveAction owner while it is inside.
 * The rate is registered on enter and removed on exit under the key "slow_area", optionally only
 * for Player-tagged objects.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/* 
	SlowArea.cs
*/
public class SlowArea : MonoBehaviour {

	public bool isOnlyPlayer;
	public float slowRate;

	/* =====================================================================
		OnTriggerEnter2D
	*/
	void OnTriggerEnter2D(Collider2D inCollider) {
		var moveAction = _GetTargetMoveAction(inCollider);

		if( moveAction == null ) {
			return;
		}

		// The lambda reads slowRate each time it is invoked, not once at entry.
		moveAction.TrySetRate("slow_area",()=>slowRate);
	}

	void OnTriggerExit2D(Collider2D inCollider) {
		var moveAction = _GetTargetMoveAction(inCollider);

		if( moveAction == null ) {
			return;
		}

		moveAction.UnsetRate("slow_area");
	}

	MoveAction _GetTargetMoveAction(Collider2D inCollider) {

		var moveAction = Finder.SearchOwner<MoveAction>(inCollider);

		if( moveAction == null ) {
			return null;
		}

		if( isOnlyPlayer ) {
			if( moveAction.gameObject.tag != "Player" ) {
				return null;
			}
		}

		return moveAction;
	}
}
