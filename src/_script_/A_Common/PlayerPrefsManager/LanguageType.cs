/// <summary>
/// 言語
/// (コンフィグの言語トグルの並び順)
/// </summary>
public enum LanguageType
{
    /// <summary>日本語/英語</summary>
    JP_EN,
    /// <summary>簡体字</summary>
    SC,
    /// <summary>繁体字</summary>
    TC,
}
