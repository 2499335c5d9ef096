/*
 * Each LateUpdate moves CameraTransform.position to the Player-tagged object, clamped by the
 * ClipArea found under the Root-tagged object. It does nothing when that area is missing or off,
 * when control is delegated, or when there is no player. The player and area are looked up once in
 * Awake.
 */
using UnityEngine;

/// <summary>
/// クリップ移動が可能なカメラ
/// </summary>
public class ClipCamera : MonoBehaviour {

    public CameraTransform cameraTransform { get; private set; }

    /// <summary>
    /// カメラのターゲット
    /// </summary>
    GameObject _follower;

    ClipArea _clipArea { get; set; }

    DelegatableControl _delegatableControl;
    public bool delegated => _delegatableControl.delegated;


    //初期化
    void Awake() {
        cameraTransform = GetComponent<CameraTransform>();

        // Looked up only once, so a Player created after Awake is not followed.
        _follower = GameObject.FindGameObjectWithTag("Player");

        _delegatableControl = GetComponent<DelegatableControl>();

        /// カメラ可動範囲取得
        var root = GameObject.FindGameObjectWithTag("Root");
        _clipArea = root.GetComponentInChildren<ClipArea>();
    }


    void LateUpdate() {

        if (_clipArea == null) {
            return;
        }
        /// 可動範囲が有効かチェック
        if (!_clipArea.enabled || !_clipArea.gameObject.activeSelf) {
            return;
        }

        // While DelegatableControl reports another system in charge, this camera stops writing
        // position.
        if (delegated) {
            return;
        }

        /// 追従するプレイヤーがいるかチェック
        if (_follower == null) {
            return;
        }

        /// カメラ最終目的座標
        float x = _follower.transform.position.x;
        float y = _follower.transform.position.y;
        float z = _follower.transform.position.z;

        x = _clipArea.ClampX(x);
        y = _clipArea.ClampY(y);

        /// カメラのできる範囲にクランプする
        cameraTransform.position = new Vector3(x, y, z);
    }
}
