namespace NORROVIO.Common
{
    /// <summary>
    /// 左右の向き
    /// </summary>
    public enum TypeDirection
    {
        /// <summary>
        /// Left is the zero value, so an unset field reads as Left.
        /// </summary>
        Left,
        Right,
    }
}
