using UnityEngine;
using Sirenix.OdinInspector;     

/*
	ResumePlayerPosition.cs
	Script that appears to fix the player position
*/
[RequireComponent (typeof (Collider2D))]
public class ResumePlayerPosition : MonoBehaviour , ISequenceObserver {

	[LabelText("対象となるルート") ]
	public Transform mTargetRoot;
	[LabelText("オフセット") ]
	public Vector3 mOffset;

	Vector3 PrevPosition { get; set; }
	Collider2D Collider2D { get; set; }
	bool IsStart { set; get; }
	// -------------------------------------------
	/*
	 * LateUpdate.
	*/
	void LateUpdate() {

		// Stays idle until NotifyManagerSetupEnded has run, so PrevPosition always holds a real
		// position before any rollback.
		if( IsStart == false ) {
			return;
		}

		var target = mTargetRoot.position + mOffset;

		// The target point has entered the collider
		if( Collider2D.OverlapPoint(target) ) {
			Debug.Log("ResumePosition");
			// Put the target back to its previous position
			mTargetRoot.transform.position = PrevPosition;
		}
		// Recorded after the check, so the next overlap rolls the root back to where it ended this
		// frame.
		PrevPosition = mTargetRoot.transform.position;

	}

	// -------------------------------------------
	/*
	 * Awake.
	*/
	void Awake () {
		// RequireComponent guarantees a Collider2D here, so this lookup does not come back empty.
		Collider2D = GetComponent<Collider2D>();
	}


	/*
		Manager setup completed
	*/
	public void NotifyManagerSetupEnded(){
		IsStart = true;
		PrevPosition = mTargetRoot.transform.position;
	}

	// -------------------------------------------
	/*
	 * OnDrawGizmos.
	*/
	void OnDrawGizmos(){
		if( mTargetRoot == null ) {
			return;
		}
		Gizmos.DrawSphere(mTargetRoot.transform.position + mOffset,0.01f);
	}
}
