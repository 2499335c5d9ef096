/// <summary>
/// 方向キーの軸
/// </summary>
public enum TypeAxis
{
    Horizontal,
    Vertical,
}
