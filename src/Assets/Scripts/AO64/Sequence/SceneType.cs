/// <summary>
/// シーンの種類
/// </summary>
public enum SceneType
{
    /// <summary>
    /// タイトル(ゲーム外)
    /// </summary>
    Title,

    /// <summary>
    /// ゲーム中のステージ
    /// </summary>
    InGame,

    /// <summary>
    /// ギャラリー
    /// </summary>
    Gallery,
}
