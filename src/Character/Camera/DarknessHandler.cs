/*
 * Switches among three displays: a follow mask, which is a Follower copy that tracks the player; a
 * render-texture path, where the camera draws into _drawTexture shown through the RenderSprite and
 * DrawCamera children; or neither. Update fetches CameraManager lazily and maps its enableDarkMask
 * setting to a mode only when that setting changes. It applies a mode only when it differs from
 * the last one recorded. In scenes without an AreaLight-tagged object the mask copy is never
 * created and nothing is applied.
 */
using UnityEngine;

/// <summary>
/// 暗幕表示の切り替えを制御する
/// </summary>
public class DarknessHandler : MonoBehaviour {
    /// <summary>
    /// シーンの実態が映るレンダリング
    /// </summary>
    public RenderTexture _drawTexture = default;

    // 通常表示 通常時QuadのSpriteRendererをOFFにする
    Camera _normalCamera = default;
    GameObject _RenderSprite = default;
    GameObject _DrawCamera = default;

    public enum Mode {

        /// <summary>
        /// マスク
        /// </summary>
        FollowMask,


        /// <summary>
        /// レンダリング
        /// </summary>
        RenderTexture,

        /// <summary>
        /// 表示
        /// </summary>
        None
    }



    /// <summary>
    /// 表示モード
    /// </summary>
    public Mode mode;


    /// <summary>
    /// 現在のモード
    /// </summary>
    private Mode _currentMode = Mode.None;

    /// <summary>
    /// マスクされる基となるテクスチャ!
    /// </summary>
    public Follower _sprite = default;


    /// <summary>
    /// 生成インスタンス
    /// </summary>
    private Follower _srpiteInst = default;

    CameraManager cameraManager { get; set; }

    /// <summary>
    /// 最後に反映した暗幕設定
    /// </summary>
    private bool? _enableDarkMask = null;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake() {

        _normalCamera = GetComponent<Camera>( );
        // Both children are looked up by these exact names under this object.
        _RenderSprite = this.transform.Find("RenderSprite").gameObject;
        _DrawCamera = this.transform.Find("DrawCamera").gameObject;

        // The mask copy exists only when an AreaLight is present, matching the AreaLight check in
        // Update that guards every use of it.
        if (GameObject.FindGameObjectsWithTag( "AreaLight").Length != 0) {
            _srpiteInst = Object.Instantiate(_sprite);
            _srpiteInst.transform.parent = transform;
            _srpiteInst.gameObject.SetActive(false);
        }

        // Starting from None means a selected mode of None counts as already applied, while any
        // other mode is applied on the first pass.
        _currentMode = Mode.None;
    }

    /// <summary>
    /// 切り替え
    /// </summary>
    public void SetRenderTextureSystem(bool isOn) {

        _normalCamera.targetTexture = isOn ? _drawTexture : null;  // カメラのレンダリング先を変更。nullの場合はスクリーンに描画される
        _RenderSprite.SetActive( isOn);
        _DrawCamera.SetActive( isOn);
    }

    /// <summary>
    /// 追従Mask-Systemへ変更 or 戻し
    /// </summary>
    public void SetFollowMask(bool isOn) {

        // The target is the Player-tagged object found when the mask is switched on, and it is
        // cleared when switched off.
        _srpiteInst.gameObject.SetActive(isOn);
        _srpiteInst.targetObject = isOn ? GameObject.FindGameObjectWithTag("Player") : null;
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update() {

        // The manager may not exist during Awake, so it is fetched here and the frame is skipped
        // until it is found.
        if (cameraManager == null) {
            cameraManager = Finder.GetManager<CameraManager>();
            return;
        }
        

        // 暗幕を出すかどうか(設定が切り替わった時だけ反映し、選ばれたモードを毎フレーム上書きしない)
        if (_enableDarkMask != cameraManager.parameter.enableDarkMask) {
            // The nullable starts as null, so the first frame with a manager always copies the
            // setting. The setting only ever selects FollowMask or None; RenderTexture is reached
            // only when mode is set directly.
            _enableDarkMask = cameraManager.parameter.enableDarkMask;
            if (!cameraManager.parameter.enableDarkMask) {
                mode = Mode.None;
            }
            else { 
                mode = Mode.FollowMask; 
            }
        }

        // シーンの状態が変化がないかチェック
        if (_currentMode == mode) {
            // An unchanged mode returns early, so the systems switch once per change rather than
            // every frame.
            return;
        }
        // The mode is recorded before the AreaLight check, so a change in a scene without
        // AreaLight counts as applied and is not retried.
        _currentMode = mode;

        /// @note
        /// ステージ上にAreaLightが見つからない場合は何もしない
        if (GameObject.FindGameObjectsWithTag("AreaLight").Length == 0) {
            return;
        }

        // Both calls run on each change so that only the chosen system is on; None turns both off.
        SetRenderTextureSystem(_currentMode == Mode.RenderTexture );
        SetFollowMask(_currentMode == Mode.FollowMask);
    }
}
