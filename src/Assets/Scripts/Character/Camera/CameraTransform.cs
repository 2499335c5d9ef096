/*
 * Keeps a logical 2D camera position apart from the Transform. Once per LateUpdate it writes the
 * sum of position, the shake offset in addPosition, the inspector offset and the code-set offset
 * to transform.position, using offsetZ as depth. ClipCamera, TrackRailCamera and ShakeCamera write
 * position or addPosition, and this component composes those values. LerpMove starts a timed
 * ease-out move that LerpUpdate advances each frame, and OnLerpMovingChange reports when such a
 * move begins and ends.
 */
using System;
using UnityEngine;
using UniRx;

/// <summary>
/// カメラ座標を制御する
/// </summary>
public class CameraTransform : MonoBehaviour {

    public Vector2 offsetPosition = new Vector2();

    public Vector2 ProgramableOffsetPosition { get; set; } = Vector2.zero;

    private readonly ReactiveProperty<bool> m_IsLerpMoving = new ReactiveProperty<bool>();

    /// <summary>
    /// カメラのpositionとして利用している変数
    /// </summary>
    private Vector2 m_Position = new Vector2();
    public Vector2 position {
        get {
            return m_Position;
        }
        set {
            m_Position = value;
        }
    }

    // カメラで取得/設定できるX値
    public float X {
        get {
            return m_Position.x;
        }
        set {
            m_Position.x = value;
        }
    }

    // カメラ位置にオフセットで、足し算する場所 通常使われる位置とブレ位置のの管理
    // 特定の箇所のみ足し算引き算する用途として使用される値
    public Vector2 addPosition { get; set; } = new Vector2();

    // z値
    public float offsetZ { get; set; } = 0.0f;


    private void Awake() {
        // Seeds the logical position and depth from where the object sits in the scene, so the
        // first LateUpdate does not move the camera to the origin.
        position = new Vector2(transform.position.x, transform.position.y);
        offsetZ = transform.position.z;
    }

    private void LateUpdate() {

        // 補間移動中の処理を最優先
        if (IsLerpMoving) {
            // While a lerp runs, position is rewritten here just before the sum, replacing any
            // value other scripts set earlier in the frame.
            LerpUpdate();
        }

        // カメラ位置を最後に決める
        Vector2 lerpPosition = addPosition + position + offsetPosition + ProgramableOffsetPosition;
        // Example: position (3,1), addPosition (0,0.02), both offsets zero and offsetZ -10 give a
        // Transform position of (3,1.02,-10).
        transform.position = new Vector3(lerpPosition.x, lerpPosition.y, offsetZ);
    }

    #region CameraLerpMovement

    /// <summary>
    /// 補間移動中かどうかを表す
    /// </summary>
    public IObservable<bool> OnLerpMovingChange => m_IsLerpMoving;
    public bool IsLerpMoving => m_IsLerpMoving.Value;

    /// <summary>
    /// カメラの移動の補間方法
    /// </summary>
    public enum LerpLogic {
        /// <summary>
        /// Sinで補間
        /// </summary>
        Sin,
    }

    /// <summary>
    /// X座標のみ指定して移動させるメソッド
    /// </summary>
    public void LerpMovePosX(float posX, float time, LerpLogic logic = LerpLogic.Sin) {
        // Copies the current logical position and replaces only x, so the move keeps the present
        // y.
        Vector2 position = this.position;
        position.x = posX;
        LerpMove(position, time, logic);
    }

    /// <summary>
    /// 指定時間で移動させる
    /// </summary>
    /// <param name="pos">新しいポジション</param>
    /// <param name="time">補間時間</param>
    public void LerpMove(Vector2 pos, float time, LerpLogic logic = LerpLogic.Sin) {
        // LerpUpdate divides by this duration, so a zero time is refused and any running lerp
        // continues unchanged.
        if (Mathf.Approximately(time, 0.0f)) {
            Debug.LogError("timeが小さすぎる");
            return;
        }
        m_IsLerpMoving.Value = true;
        LerpTimer = 0.0f;
        LerpMaxTimer = time;
        // The start point is captured now; later writes to position during the move are
        // overwritten every frame.
        LerpBeforePosition = this.position;
        LerpAfterPosition = pos;
    }

    /// <summary>
    /// 補間前の座標
    /// </summary>
    private Vector2 LerpBeforePosition { get; set; } = new Vector2();

    /// <summary>
    /// 補間後の座標
    /// </summary>
    private Vector2 LerpAfterPosition { get; set; } = new Vector2();

    /// <summary>
    /// 補間開始から完了になるまでの時間
    /// </summary>
    private float LerpMaxTimer { get; set; } = 0.0f;

    /// <summary>
    /// 補間開始から完了になるまでの時間を計測するタイマー
    /// </summary>
    private float LerpTimer { get; set; } = 0.0f;

    const float PI = Mathf.PI;

    /// <summary>
    /// 補間移動の更新
    /// </summary>
    private void LerpUpdate() {

        LerpTimer += Time.deltaTime;

        float lerpT = LerpTimer / LerpMaxTimer;
        // A quarter sine turn gives an ease-out curve that rises fast and then slows; for example,
        // lerpT 0.5 gives t of about 0.707.
        float t = Mathf.Sin(lerpT * PI * 0.5f);

        // Once elapsed time reaches the duration, position snaps exactly to the target and the
        // flag clears, which emits false on OnLerpMovingChange; past 1 the sine would start
        // falling again.
        if (lerpT >= 1.0f) {
            position = LerpAfterPosition;
            m_IsLerpMoving.Value = false;
            return;
        }
        position = Vector2.Lerp(LerpBeforePosition, LerpAfterPosition, t);
    }
    #endregion
}
