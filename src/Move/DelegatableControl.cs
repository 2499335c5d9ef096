/*
 * Holds a delegated flag. Each assignment, even of the same value, notifies every
 * IDelegatableObserver that Finder returns for this object, and allApplied is false only while
 * that loop runs.
 */
using UnityEngine;

/// <summary>
/// 操作をスクリプトへ委譲する
/// trueの間は入力や追従を止め、スクリプトが動かす
/// </summary>
public class DelegatableControl : MonoBehaviour
{
    bool m_Delegated;

    /// <summary>
    /// 現在の委譲状態を同じオブジェクトの全監視者へ通知し終えたか
    /// </summary>
    public bool allApplied { get; private set; }

    public bool delegated
    {
        get
        {
            return m_Delegated;
        }
        set
        {
            m_Delegated = value;
            allApplied = false;

            foreach (var observer in Finder.GetAllObjects<IDelegatableObserver>(gameObject))
            {
                observer.Notify(this);
            }

            allApplied = true;
        }
    }
}
