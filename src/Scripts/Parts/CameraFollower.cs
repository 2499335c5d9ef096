/*
 * Parallax helper: in LateUpdate it shifts the object along x by rate times the camera's x offset
 * from the object's start position.
 */
using UnityEngine;

/// <summary>
/// カメラも加算分影響を受ける
/// </summary>
public class CameraFollower : MonoBehaviour
{
    [Header("カメラ増分 * rate") ]
    [Range(-2f,2f)]
    public float rate = 0f;

    private Camera _camera;

    private Vector3 _positionDefault = Vector3.zero;

    // Use this for initialization
    void Awake ()
    {
        if( null == _camera ) {
            _camera = GameObject.FindWithTag( "MainCamera" ).GetComponent<Camera>();
        }
        _positionDefault = transform.position;
    }

    public void LateUpdate() {
        if( null == _camera ) {
            return;
        }
        // Example: start x 10, camera x 14, rate 0.5 gives x = 10 + 4 × 0.5 = 12; y and z stay at
        // their start values.
        transform.position  = _positionDefault + Vector3.right * ( _camera.transform.position.x - _positionDefault.x ) * rate;
    }

}
