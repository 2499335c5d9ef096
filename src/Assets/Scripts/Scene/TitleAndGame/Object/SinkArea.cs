/*
 * Trigger area that acts on each physics step while a Player-tagged collider with a SinkAction
 * owner stays inside. Depending on areaType, it either starts sinking or ends it with a resume to
 * the left or right. The parameter value feeds sinkSpeed or resumeRate.
 */
using UnityEngine;

/*
	SinkArea.cs
		Sink process area
 */
public class SinkArea : MonoBehaviour {

	public AreaType areaType;

	public enum AreaType {
		Sink, // Sinking area
		ResumeRight, // Resume to the right
		ResumeLeft, // Resume to the left
	}

	[Tooltip("Sinkの場合は沈む時間, Resumeの場合は移動中に浮き上がる量(移動速度に比例)")]
	public float parameter;

	public Sprite DeadUI_Sprite;                        

	/* =====================================================================
	 * OnTriggerStay2D
	*/
	void OnTriggerStay2D(Collider2D inCollider){

		var sinkAction = _GetSinkAction(inCollider);

		if( sinkAction == null) {
			return;
		}

		// A null DeadUI_Sprite leaves whatever sprite the SinkAction already has.
		if( DeadUI_Sprite != null ) {
			sinkAction.DeadUI_Sprite = DeadUI_Sprite;
		}

		switch( areaType ) {
			case AreaType.Sink:
				sinkAction.sinkSpeed = parameter;
				sinkAction.StartSink();
				break;

			case AreaType.ResumeRight:
				sinkAction.resumeRate = parameter;
				sinkAction.isLeftResume = false;
				sinkAction.EndSink();
				break;

			case AreaType.ResumeLeft:
				sinkAction.resumeRate = parameter;
				sinkAction.isLeftResume = true;
				sinkAction.EndSink();
				break;

			default:
				break;
		}
	}

	/*
		Actionを検索
	*/
	SinkAction _GetSinkAction(Collider2D inCollider) {
		// Only SinkActions on Player-tagged objects are affected; any others yield null and are
		// skipped.
		var actor = Finder.SearchOwner<SinkAction>(inCollider);
		if( actor == null ) {
			return null;
		}
		if( actor.gameObject.tag != "Player" ) {
			return null;
		}
		return actor;
	}
}
