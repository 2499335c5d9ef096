/*
 * Each LateUpdate copies the tilt-shift mode, blur size, blur area and quality from
 * CameraManager's parameters onto the TiltShift effect on the MainCamera-tagged camera. It also
 * centres the effect's iris on the target's viewport position. Awake switches the effect off, and
 * LateUpdate returns while it is off, so nothing is applied until the effect is enabled elsewhere.
 */
using UnityStandardAssets.ImageEffects;
using UnityEngine;

/// <summary>
/// ターゲット位置に合わせてチルトシフトを制御するクラス
/// </summary>
public class TiltShiftController : MonoBehaviour {

    public Transform target;

    TiltShift tiltShit { get; set; }
    UnityEngine.Camera tiltShitCamera { get; set; }
    CameraManager cameraManager { get; set; }

    void Awake() {

        // Any failed lookup stops Awake early and leaves the later fields null, which LateUpdate
        // checks for.
        if (GameObject.FindWithTag("MainCamera") == null) {
            return;
        }

        tiltShitCamera = GameObject.FindWithTag("MainCamera").GetComponent<UnityEngine.Camera>();
        if (tiltShitCamera == null) {
            return;
        }
        tiltShit = tiltShitCamera.GetComponent<TiltShift>();
        if (tiltShit == null) {
            return;
        }

        tiltShit.enabled = false;

        // ターゲット取得
        target = GameObject.FindWithTag("Player")?.transform;


        cameraManager = Finder.GetManager<CameraManager>();
    }

    void LateUpdate() {

        if(tiltShitCamera == null || !tiltShitCamera.enabled) {
            return;
        }
        if(tiltShit == null || !tiltShit.enabled) {
            return;
        }

        tiltShit.mode = cameraManager.parameter.tiltShift.mode;
        tiltShit.maxBlurSize = cameraManager.parameter.tiltShift.maxBlurSize;
        tiltShit.blurArea = cameraManager.parameter.tiltShift.blurArea;

        /// @note プレビュー更新中はパフォーマンス向上のため画質を犠牲 する
        if (cameraManager.parameter.tiltShift.preview) {
            tiltShit.quality = TiltShift.TiltShiftQuality.Preview;
        }
        else {
            tiltShit.quality = TiltShift.TiltShiftQuality.High;
        }


        /// ターゲット中心位置
        Vector2 targetCenterOfViewportPoint = new Vector2(0.5f, 0.5f);
        // Without a target, the iris stays at the viewport centre (0.5, 0.5).
        if (target != null) {
            // ポイント
            targetCenterOfViewportPoint = tiltShitCamera.WorldToViewportPoint(target.position + cameraManager.parameter.tiltShift.yOffset * Vector3.up);
            // Clamping to -0.5..1.5 keeps the iris at most half a screen past each edge when the
            // target is off screen; for example, viewport x 3 becomes 1.5.
            targetCenterOfViewportPoint.x = Mathf.Clamp(targetCenterOfViewportPoint.x, -0.5f, 1.5f);
            targetCenterOfViewportPoint.y = Mathf.Clamp(targetCenterOfViewportPoint.y, -0.5f, 1.5f);
        }

        /// 対象位置
        tiltShit.IrisPositionU = targetCenterOfViewportPoint.x;
        tiltShit.IrisPositionV = targetCenterOfViewportPoint.y;

    }
}
