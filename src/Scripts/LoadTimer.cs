/*
 * Records named timings on a lazily created single instance. Start stores the real time since
 * startup, End turns it into a duration, and GetText lists the latest result for each name.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// ロード時間の計測
/// 計測名ごとに Start から End までの時間を記録し、コンフィグの情報表示に出す
/// </summary>
public class LoadTimer
{
    private static LoadTimer m_Instance;
    public static LoadTimer instance { get { if (m_Instance == null) m_Instance = new LoadTimer(); return m_Instance; } }

    /// <summary>
    /// 計測開始時刻
    /// </summary>
    private readonly Dictionary<string, float> m_StartTimeDict = new Dictionary<string, float>();

    /// <summary>
    /// 計測結果(秒)
    /// </summary>
    private readonly Dictionary<string, float> m_ResultDict = new Dictionary<string, float>();

    /// <summary>
    /// 計測名の並び(表示順)
    /// </summary>
    private readonly List<string> m_NameList = new List<string>();

    private LoadTimer()
    {
    }

    /// <summary>
    /// 計測開始
    /// </summary>
    public void Start(string name)
    {
        // Calling Start again for a name that is still running replaces its start time.
        m_StartTimeDict[name] = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 計測終了
    /// </summary>
    public void End(string name)
    {
        float startTime;
        // End without a matching Start is ignored.
        if (!m_StartTimeDict.TryGetValue(name, out startTime))
        {
            return;
        }
        m_StartTimeDict.Remove(name);

        // A name joins the list only the first time it finishes, so repeated measurements keep
        // their first position but show the newest value.
        if (!m_ResultDict.ContainsKey(name))
        {
            m_NameList.Add(name);
        }
        m_ResultDict[name] = Time.realtimeSinceStartup - startTime;
    }

    /// <summary>
    /// 最後に計測した時間の一覧
    /// </summary>
    public string GetText()
    {
        var stringBuilder = new StringBuilder();
        foreach (var name in m_NameList)
        {
            // For example, 1.23456 seconds prints as "name : 1.235 sec".
            stringBuilder.AppendFormat("{0} : {1:F3} sec\n", name, m_ResultDict[name]);
        }
        return stringBuilder.ToString();
    }
}
