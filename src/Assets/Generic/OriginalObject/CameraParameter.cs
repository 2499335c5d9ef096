/*
 * Holds inspector-editable camera settings: a dark-mask toggle and tilt-shift values for mode,
 * blur area and maximum blur size. Awake creates a default tilt-shift block when none was
 * serialized, so parameter.tiltShift is non-null for readers after Awake.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/*
	CameraParameter.cs
	Camera tilt shift 補正
*/
public class CameraParameter : MonoBehaviour {

	/// <summary>
	/// These bounds feed the Range attributes below: blurArea runs from 0 to 15 and maxBlurSize
	/// from 0 to 35.
	/// </summary>
	public const float minBluarArea = 0f;
	public const float maxBluarArea = 15f;
	public const float minBluarSize = 0f;
	public const float maxBluarSize = 35f;

	[System.Serializable]
	public class TiltShiftParameter {
		//Tilt shift effect mode
		public TiltShift.TiltShiftMode mode = TiltShift.TiltShiftMode.IrisMode;
		//Blur area range
		[Range(minBluarArea,maxBluarArea)]
		public float blurArea = 2.5f;
		//Maximum blur range
		[Range(minBluarSize,maxBluarSize)]
		public float maxBlurSize = 8.0f;
		public bool preview;
		public float yOffset;
	}

	[System.Serializable]
	public struct Parameter {
		public bool enableDarkMask;
		[SerializeField]
		public TiltShiftParameter tiltShift;
	}

	[SerializeField]
	public Parameter parameter;

	/*
		Awake
	*/
	void Awake(){
		if( parameter.tiltShift == null ) {
			parameter.tiltShift = new TiltShiftParameter();
		}
	}

	// -------------------------------------------
	public bool enableDarkMask {
		get {
			return parameter.enableDarkMask;
		}
	}
}
