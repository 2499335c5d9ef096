/// <summary>
/// プレイヤーのHPの状態
/// </summary>
public enum PlayerHP_State
{
    /// <summary>
    /// Values follow declaration order: Green 0, Yellow 1, Red 2.
    /// </summary>
    Green,
    Yellow,
    Red,
}
