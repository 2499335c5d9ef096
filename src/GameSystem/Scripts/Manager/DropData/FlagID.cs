/// <summary>
/// ゲーム上で使うフラグ処理番号
/// (FlagData の Flag.enumIndex と同じ値で対応する)
/// </summary>
public enum FlagID
{
    None,

    /// <summary>ガイド読了</summary>
    ReadEndGuide,

    /// <summary>イージーモード</summary>
    EasyMode,
    /// <summary>矢無限</summary>
    InfinityArrow,

    ClearDeepForest,
    ClearUnderGround,
    ClearFarm,
    ClearLaboratory,
    ClearFinalBoss,

    EndBossEvent,

    MentionGallery,
    MentionFarmEnd,
    MentionLaboratoryEnd,
    MentionEnd_InfinityArrow,
    MentionEnd_Cos1,
}
