namespace NORROVIO.BehaviourTree
{
    /// <summary> ノードの実行結果 </summary>
    public enum TypeStatus
    {
        /// <summary> 未実行 (前のフレームで実行されていない) </summary>
        Ready = 0,
        /// <summary> 成功 </summary>
        Success,
        /// <summary> 失敗 </summary>
        Failure,
        /// <summary> 実行中 </summary>
        Running,
    }
}
