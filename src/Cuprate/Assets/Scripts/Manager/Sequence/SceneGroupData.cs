using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Manager.Sequence
{
    /// <summary>
    /// シーンのグループ化したやつのデータ
    /// </summary>
    [CreateAssetMenu(fileName = "SceneGroupData",menuName = "NORROVIO/SceneGroupData")]
    public class SceneGroupData : ScriptableObject
    {
        /// <summary>
        /// シーングループの配列
        /// </summary>
        public SceneGroup[] m_SceneGroupArray;
    }

    /// <summary>
    /// シーンのグループ情報
    /// </summary>
    [Serializable]
    public class SceneGroup
    {
        /// <summary>
        /// グループTypeの名称
        /// </summary>
        [LabelText("グループタイプ")]
        public SceneGroupType m_GroupType;

        /// <summary>
        /// グループに含まれるシーンの名称
        /// </summary>
        [LabelText("グループ内のシーン名")]
        public string[] m_SceneNameArray;
    }
}
