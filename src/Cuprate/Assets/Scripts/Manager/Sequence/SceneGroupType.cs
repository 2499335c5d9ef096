namespace Manager.Sequence
{
    /// <summary>
    /// シーンのグループ
    /// (SceneGroupData でシーン名をまとめ、コスチュームの先読み単位に使う)
    /// </summary>
    public enum SceneGroupType
    {
        /// <summary>
        /// None is 0, the value of an unassigned field.
        /// </summary>
        None,
        Home,
        Village,
        DeepForest,
        UnderGround,
        Sanctuary,
        Farm,
        Laboratory,
    }
}
