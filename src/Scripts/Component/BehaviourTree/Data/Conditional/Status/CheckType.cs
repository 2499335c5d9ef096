namespace Conditional.Status
{
    /// <summary>Conditional_Status のチェックの種類</summary>
    public enum CheckType
    {
        /// <summary>
        /// Values follow declaration order, so inserting entries shifts stored selections.
        /// </summary>
        IsDead,
        IsDamaged,
        IsBoolLabel,
        IsBinded,
        IsDeadAnimation,
        IsActive,
        IsEnableEat,
        IsDestroy,
        IsSameSceneName,
    }
}
