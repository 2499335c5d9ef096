/// <summary>
/// 定数パラメータ
/// </summary>
public class ConstParam {

    /// <summary>
    /// Fade-out times for the BGM on boss death and on player death.
    /// </summary>
    public const float BossDeadFadeOutBGMTime   = 2.0f;
    public const float PlayerDeadFadeOutBGMTime = 2.0f;

    /// <summary>
    /// セーブデータの名称
    /// </summary>
    public const string SaveDataFileName = "savedata";

    /// <summary>
    /// 2つ目のセーブデータの名称
    /// </summary>
    public const string SaveDataFileName2 = "savedata2";
}
