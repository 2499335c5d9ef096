/*
 * Each LateUpdate sets the camera rect to a centred region with the shape 1064 wide by 552 high,
 * adding bars top and bottom or left and right. defaultAspect is stored as height over width.
 */
using UnityEngine;

/// <summary>
/// カメラの表示領域を、固定のアスペクト比に合わせて調整する。
/// </summary>
// カメラの描画領域を調整する
public class FixViewPort : MonoBehaviour
{
    Camera _camera;
    void Start()
    {
        _camera = GetComponent<Camera>();
    }

    void LateUpdate()
    {
        /* 解像度に合わせたビューポートの調整 */
        if (_camera == null) {
            return;
        }

        /// 画像のアスペクト比
        float defaultAspect = 552.0f / 1064.0f;

        /// 現在の画面のアスペクト比を求める
        float windowAspect = (float)Screen.height / (float)Screen.width;

        /// 上記2つのアスペクト比が異なる場合
        if (windowAspect == defaultAspect)
        {
            return;
        }
        else if (windowAspect > defaultAspect)
        {
            // When the screen is taller than the target, the rect spans the full width; for
            // example, a 1064x1064 screen gives a height of about 0.519 with about 0.24 above and
            // below.
            float viewSize = 552 * (Screen.width / 1064.0f) / Screen.height;
            _camera.rect = new Rect(0f, (1f-viewSize)/2f, 1f, viewSize);
        }
        else
        {
            // When the screen is wider, the rect spans the full height; for example, a 2128x552
            // screen gives a width of 0.5 offset by 0.25.
            float viewSize = 1064 * (Screen.height / 552.0f) / Screen.width;
            _camera.rect = new Rect((1f-viewSize)/2f, 0f, viewSize, 1f);
        }
    }

    public float testRate = 1.0f;
}
