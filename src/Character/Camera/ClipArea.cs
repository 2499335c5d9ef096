/*
 * Defines a world-space rectangle centred on this object. It clamps camera centres so that a view
 * of StaticValue.worldWidth by worldHeight, divided by m_ZoomScale, stays inside the rectangle.
 */
using UnityEngine;

/// <summary>
/// カメラが移動出来る範囲
/// Tag:Rootを付けたオブジェクトの子に配置する
/// </summary>
public class ClipArea : MonoBehaviour {

    public float width = 0.0f;
    public float height = 0.0f;

    public float xMax => transform.position.x + width / 2.0f;
    public float xMin => transform.position.x - width / 2.0f;
    public float yMax => transform.position.y + height / 2.0f;
    public float yMin => transform.position.y - height / 2.0f;


    // カメラのクランプ取得
    public float xCameraMax => xMax - StaticValue.worldWidth / 2.0f / m_ZoomScale;
    public float xCameraMin => xMin + StaticValue.worldWidth / 2.0f / m_ZoomScale;
    public float yCameraMax => yMax - StaticValue.worldHeight / 2.0f / m_ZoomScale;
    public float yCameraMin => yMin + StaticValue.worldHeight / 2.0f / m_ZoomScale;


    // カメラのクランプ関数取得
    public float ClampX(float x) {
        return Mathf.Clamp(x, xCameraMin, xCameraMax);
    }
    public float ClampY(float y) {
        return Mathf.Clamp(y, yCameraMin, yCameraMax);

    }

    /// <summary>
    /// 縮尺計算
    /// </summary>
    public float m_ZoomScale { get; set; } = 1.0f;
}
