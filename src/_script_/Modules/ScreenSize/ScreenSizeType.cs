/// <summary>
/// ゲーム画面のサイズ
/// </summary>
public enum ScreenSizeType
{
    /// <summary>基本サイズ</summary>
    Default,
    /// <summary>2倍サイズ</summary>
    X2,
    /// <summary>フルスクリーン</summary>
    FullScreen,
}
