/// <summary>
/// 全マネージャのセットアップ終了の通知を受け取る
/// ("Root"タグのオブジェクト以下から SequenceManager が集めて通知する)
/// </summary>
public interface ISequenceObserver
{
    /// <summary>
    /// マネージャのセットアップが終了した時に呼ばれる
    /// </summary>
    void NotifyManagerSetupEnded();
}
