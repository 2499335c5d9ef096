using UnityEngine;

namespace Manager.Sequence
{
    /// <summary>
    /// ステージのBGMを横取りして差し替えるギミック
    /// (SequenceManager.CheckOverrideBGM で優先度順に選ばれる)
    /// </summary>
    public interface IStageBGMOverRider
    {
        /// <summary>
        /// BGMの差し替えが有効かどうか
        /// </summary>
        bool EnabledBGMOverRide();

        /// <summary>
        /// 差し替えの優先度(小さい方が優先)
        /// </summary>
        int GetOverrideStageBGMPriority();

        /// <summary>
        /// 差し替え先のBGM
        /// </summary>
        AudioClip GetOverrideStageBGM();
    }
}
