/*
 * Each Update sets CameraTransform.position to the rail point at the follower's x. It skips the
 * frame when control is delegated, the rail is missing or inactive, or TimeManager reports a
 * pause.
 */
using UnityEngine;

/// <summary>
/// レールに沿ってターゲットを追従するカメラ
/// </summary>
public class TrackRailCamera : MonoBehaviour {

    public GameObject follower;

    public CameraTransform cameraTransform { get; private set; }

    public TrackRail trackRail;

    /// <summary>
    /// カメラ制御を他のSystemに移譲するフラグ
    /// </summary>
    private DelegatableControl _delegatableControl;
    public bool delegated => _delegatableControl.delegated;

    TimeManager _timeManager;


    void Awake() {
        cameraTransform = GetComponent<CameraTransform>();
        _delegatableControl = GetComponent<DelegatableControl>();
        _timeManager = Finder.GetManager<TimeManager>( );
    }

    void Update() {

        if (delegated) {
            return;
        }
        if (trackRail == null) {
            return;
        }
        if (!trackRail.enabled || !trackRail.gameObject.activeSelf) {
            return;
        }

        // If TimeManager was unavailable in Awake it is fetched here, and in that frame the pause
        // check is skipped so the camera still moves.
        if (_timeManager == null) {
            _timeManager = Finder.GetManager<TimeManager>();
        }
        else if (_timeManager.isPause) {
            return;
        }

        // Only the follower's x is used; y comes from the rail.
        cameraTransform.position = trackRail.GetData(follower.transform.position.x).position;
    }
}
