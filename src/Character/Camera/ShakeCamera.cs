/*
 * Holds one ShakeCameraProc per TypeShake value. LateUpdate advances every active one and writes
 * the offset of the first still-active proc, in array order, to CameraTransform.addPosition. With
 * nothing active, or while paused through IPausable, the offset written is zero.
 */
using UnityEngine;

/// <summary>
/// カメラの揺れ制御
/// </summary>
// シェイククラス
public class ShakeCamera : MonoBehaviour, IPausable {

    // シェイク種別
    public enum TypeShake {
        NORMAL,
        BASE,
    }

    public ShakeCameraProc[] allShakeProc { get; private set; }

    /// <summary>
    /// 通常の振動計算
    /// </summary>
    public ShakeCameraProc normalShake { get => allShakeProc[0]; }

    /// <summary>
    /// ベースの振動計算
    /// </summary>
    public ShakeCameraProc baseShake { get => allShakeProc[1]; }

    public CameraTransform cameraTransform { get; private set; }

    public bool pause { get; private set; }

    void Awake() {

        cameraTransform = GetComponent<CameraTransform>();
        // The array size follows the enum count, so each TypeShake casts straight to its index;
        // normalShake and baseShake rely on NORMAL being 0 and BASE being 1.
        allShakeProc = new ShakeCameraProc[System.Enum.GetNames(typeof(TypeShake)).Length];
        for (int i = 0; i < allShakeProc.Length; i++) {
            allShakeProc[i] = new ShakeCameraProc();
        }
    }

    /// <summary>
    /// シェイクカメラの呼び出し
    /// </summary>
    /// <param name="inType"></param>
    /// <param name="shakeParam"></param>
    public void CallShake(TypeShake inType, ShakeCameraParam shakeParam) {
        // The proc's CallShake swaps the parameters but keeps its timer, so a new shake of a type
        // that is already running continues from the elapsed time.
        allShakeProc[(int)inType].CallShake(shakeParam);
    }

    void LateUpdate() {

        if(cameraTransform == null) {
            return;
        }

        /// @note カメラに反映されたポジション
        Vector2 result = Vector2.zero;

        if(!pause) {

            // 実行中の処理があれば更新する
            foreach (ShakeCameraProc shake in allShakeProc) {
                if (shake.isActive) {
                    // Update can end a shake whose time is up, which is why the second loop checks
                    // isActive again.
                    shake.Update();
                }
            }

            // 計算結果済みの物を探し、代入
            foreach (ShakeCameraProc shake in allShakeProc) {
                if (shake.isActive) {
                    // Offsets are not summed: NORMAL takes precedence over BASE when both are
                    // active.
                    result = shake.resultOffsetPosition;
                    break;
                }
            }
        }

        // Assigned every frame, zero included, so a finished or paused shake leaves no leftover
        // offset.
        cameraTransform.addPosition = result;
    }

    #region IPausable

    public void Pause() {
        pause = true;
    }

    public void UnPause() {
        pause = false;
    }

    #endregion
}
