namespace Menu
{
    /// <summary>
    /// SelectMenu がイベントコルーチンに通知する種類
    /// </summary>
    public enum MenuEventType
    {
        /// <summary>
        /// カーソル移動
        /// </summary>
        CursorMove,
        /// <summary>
        /// 決定
        /// </summary>
        Decide,
        /// <summary>
        /// キャンセル
        /// </summary>
        Cancel,
        /// <summary>
        /// 決定の直前(onDecideBefore の実行)
        /// </summary>
        Before,
    }
}
