namespace Manager.Costume
{
    /// <summary>
    /// コスチュームの種類
    /// </summary>
    public enum CostumeType
    {
        /// <summary>通常</summary>
        Default,
        /// <summary>コスチューム1</summary>
        Cos1,
    }
}
