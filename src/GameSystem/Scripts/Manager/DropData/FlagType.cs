/// <summary>
/// フラグの種類
/// </summary>
public enum FlagType
{
    /// <summary>
    /// セーブデータに残り続けるフラグ
    /// </summary>
    Global,

    /// <summary>
    /// ステージ依存のフラグ(ステージに入り直すと消える)
    /// </summary>
    Stage,
}
