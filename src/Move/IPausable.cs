/// <summary>
/// 一時停止できる動作
/// </summary>
public interface IPausable
{
    void Pause();
    void UnPause();
}
