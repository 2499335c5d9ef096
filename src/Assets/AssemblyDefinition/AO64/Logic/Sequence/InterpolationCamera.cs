using UnityEngine;

/// <summary>
/// メインカメラの移動を補間する
/// カメラ制御(CameraTransform など)が決めた位置へ、毎フレーム少しずつ寄せる
/// 揺れ(CameraTransform.addPosition)は補間せずにそのまま乗せる
/// シーン開始時は Reset で補間せずに合わせる
/// ※CameraTransform より後に LateUpdate が呼ばれるように配置する
/// </summary>
public class InterpolationCamera : MonoBehaviour
{
    /// <summary>
    /// 1秒あたりの補間の強さ
    /// </summary>
    public float m_InterpolationRate = 10f;

    /// <summary>
    /// 揺れの取得先
    /// </summary>
    private CameraTransform m_CameraTransform;

    /// <summary>
    /// カメラ制御が決めた位置(揺れを除く)
    /// </summary>
    private Vector3 m_TargetPosition;

    /// <summary>
    /// 補間後の位置(揺れを除く)
    /// </summary>
    private Vector3 m_Position;

    /// <summary>
    /// 前回書き込んだ位置
    /// </summary>
    private Vector3 m_WrittenPosition;

    /// <summary>
    /// 次の更新で補間せずに合わせるかどうか
    /// </summary>
    private bool m_IsReset = true;

    private void Awake()
    {
        m_CameraTransform = GetComponent<CameraTransform>();
    }

    /// <summary>
    /// 補間をやめて、次の更新でカメラの目標位置にそのまま合わせる
    /// </summary>
    public void Reset()
    {
        m_IsReset = true;
    }

    private void LateUpdate()
    {
        // 揺れの分
        Vector3 shake = m_CameraTransform != null ? (Vector3)m_CameraTransform.addPosition : Vector3.zero;

        // 前回書き込んだ位置から動かされていれば、それが新しい目標
        if (m_IsReset || transform.position != m_WrittenPosition)
        {
            m_TargetPosition = transform.position - shake;
        }

        if (m_IsReset)
        {
            m_IsReset = false;
            m_Position = m_TargetPosition;
        }
        else
        {
            // With a rate of 10 at 60 fps, each frame covers about 17% of the remaining distance.
            // Frames of 0.1 s or longer snap to the target.
            m_Position = Vector3.Lerp(m_Position, m_TargetPosition, Mathf.Clamp01(m_InterpolationRate * Time.deltaTime));
        }

        // The shake is added after interpolation so it is not smoothed.
        m_WrittenPosition = m_Position + shake;
        transform.position = m_WrittenPosition;
    }
}
