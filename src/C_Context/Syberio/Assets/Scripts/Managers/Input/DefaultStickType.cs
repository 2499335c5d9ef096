/// <summary>
/// 初期設定に使うパッドの種類
/// </summary>
public enum DefaultStickType
{
    /// <summary>
    /// Declaration order sets the values, so PS4 is 0 and is the default.
    /// </summary>
    PS4,
    XBox,
}
