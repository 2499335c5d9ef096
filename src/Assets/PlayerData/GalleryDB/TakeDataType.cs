namespace GalleryDB
{
    /// <summary>
    /// テイクの１手順の内容
    /// </summary>
    public enum TakeDataType
    {
        /// <summary>アニメーションの再生</summary>
        PlayAnimation,
        /// <summary>死亡立ち絵の差し替え</summary>
        SetDeadSprite,
        /// <summary>VariousAnimEvent のイベント待ち</summary>
        Wait_VariusAnimEvent,
        /// <summary>赤フラッシュ</summary>
        RedFlash,
        /// <summary>サウンドの再生</summary>
        PlaySound,
        /// <summary>ゲームオブジェクトのアクティブ設定</summary>
        SetActive,
        /// <summary>座標の設定</summary>
        SetPosition,
        /// <summary>アニメーターの bool パラメータ設定</summary>
        SetAnimationBool,
        /// <summary>Transform の位置にカメラを合わせる</summary>
        SetCameraByTransform,
    }
}
