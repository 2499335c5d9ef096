/// <summary>
/// 音のフェード状態
/// </summary>
public enum SOUND_FADE
{
    /// <summary>
    /// Used per source slot and per group fade; a slot returns to NONE when its fade completes.
    /// </summary>
    NONE,
    IN,
    OUT,
}
