using System;
using UnityEngine;

/// <summary>
/// カメラの振動情報
/// </summary>
[Serializable]
public class ShakeCameraParam {
    /// <summary>
    /// With isNoLimit the duration is ignored and the shake runs until it is replaced.
    /// </summary>
    public bool isNoLimit = false;

    public float time {
        get {
            // Duration = count / frequency, e.g. 2 / 10 = 0.2 s by default. A non-positive
            // frequency gives 0, which ends a limited shake on its first update.
            if (frequency <= 0) {
                return 0f;
            }
            else {
                return count / frequency;
            }
        }
    }

    /// <summary>
    /// ストップ用パラーメータ 
    /// 値を0埋めにする
    /// </summary>
    public static ShakeCameraParam StopShake {
        get {
            // Duration 0 and magnitude 0 make the shake end on its next update.
            return new ShakeCameraParam() {
                count = 0,
                magnitude = 0
            };
        }
    }

    /// <summary>
    /// 振動数
    /// 1秒間に何回振動するか
    /// </summary>
    public float frequency = 10.0f;

    /// <summary>
    /// 振動回数
    /// </summary>
    public float count = 2.0f;

    /// <summary>
    /// 一つ一つの振幅
    /// </summary>
    public float magnitude = 0.02f;
}
