/// <summary>
/// DelegatableControlの委譲状態の変更を受け取る
/// </summary>
public interface IDelegatableObserver
{
    void Notify(DelegatableControl control);
}
