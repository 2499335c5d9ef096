/// <summary>
/// 音のグループ
/// (SoundManager.s_TypeNums と AudioMixerGroup の並びに対応する)
/// </summary>
public enum SOUND_TYPE
{
    BGM,
    SE,
    /// <summary>
    /// Adding a value needs a new s_TypeNums entry, a mixer group, and larger fixed-size volume
    /// arrays.
    /// </summary>
    VOICE,
}
