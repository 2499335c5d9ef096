using UnityEngine;

/// <summary>
/// カメラの振動計算
/// </summary>
public class ShakeCameraProc {

    /// <summary>
    /// 使用するシェイクパラメータ
    /// </summary>
    public ShakeCameraParam param { get; private set; }

    /// <summary>
    /// オフセット値
    /// </summary>
    public Vector2 resultOffsetPosition { get; private set; }

    /// <summary>
    /// シェイクが有効かどうか
    /// </summary>
    public bool isActive { get; private set; }

    /// <summary>
    /// 経過時間
    /// </summary>
    public float timer { get; private set; }

    /// <summary>
    /// カメラのオフセット座標計算関数
    /// </summary>
    public void Update() {

        // A null parameter ends the shake.
        if(param == null ) {
            _ResetValue();
            return;
        }

        // Cleared before the end check, so the final frame leaves a zero offset.
        resultOffsetPosition = Vector2.zero;

        timer += Time.deltaTime;
        // 無限ループでないパラメータ & 指定時間を超えた場合は終了
        if (!param.isNoLimit && timer >= param.time) {
            _ResetValue();
            return;
        }

        // 振動数に合わせて正弦波で上下に揺らす
        float sin = timer * param.frequency * Mathf.PI * 2.0f;
        // Phase is 2π·frequency·timer. At frequency 10 and timer 0.025 s this is a quarter period,
        // giving magnitude straight up.
        resultOffsetPosition = param.magnitude * Mathf.Sin(sin) * Vector2.up;
    }

    /// <summary>
    /// 値をリセットする
    /// </summary>
    private void _ResetValue() {
        timer = 0f;
        isActive = false;
    }

    /// <summary>
    /// カメラ振動を開始するメソッド
    /// </summary>
    /// <param name="inShakeParam"></param>
    public void CallShake(ShakeCameraParam inShakeParam) {

        // The timer is not reset here; a new shake during an active one keeps the elapsed time.
        isActive = true;
        param = inShakeParam;
    }
}
