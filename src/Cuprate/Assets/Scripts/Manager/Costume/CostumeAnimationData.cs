/*
 * Defines the serialized database of animation clips that a costume replaces. Each CostumeClip
 * pairs an animator name and a clip name with the asset bundle label to load and the scene groups
 * in which the clip should be preloaded. CostumeManager keys its clip cache on ClipHashString.
 */
using System;
using Sirenix.OdinInspector;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using Manager.Sequence;

namespace Manager.Costume
{
    /// <summary>
    /// コスチュームデータベースで保持する１クリップ分のデータ
    /// </summary>
    [Serializable]
    public class CostumeClip
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under either earlier field name when
        /// the asset is loaded.
        /// </summary>
        [FormerlySerializedAs("m_AssetBundleLabel")] [FormerlySerializedAs("m_AssetBundleName")] [LabelText("実際に読みこむファイル名")]
        public string m_AssetBundleLabelCos1;

        [TitleAttribute("$m_AnimatorName", titleAlignment: TitleAlignments.Left)]
        [LabelText("先読みグループ")]
        public SceneGroupType[] m_SceneGroupTypes;

        //----------------------
        //以下正規のデータ
        //----------------------
        [LabelText("元データのアニメータ")]
        public string m_AnimatorName;

        [LabelText("元データのクリップ")]
        public string m_AnimationClipName;

        [LabelText("上記2データをハッシュかしたもの")]
        public int m_Hash;

        [LabelText("差し替え先の暫定的なPath")]
        public string m_BasePath;

        [LabelText("旧型式かどうか")]
        public bool m_IsOldFormat;
        public string AssetBundleLabel { get => m_AssetBundleLabelCos1; }
        /// <summary>
        /// Appends the label to the streaming assets folder, so label "x" gives streamingAssetsPath
        /// followed by /game_bin/x.
        /// </summary>
        public string AssetBundlePath => Application.streamingAssetsPath + "/game_bin/" + AssetBundleLabel;
        public string ClipHashString => m_AnimatorName + "/" + m_AnimationClipName;
        /// <summary>
        /// Recomputed from the two names on every access, and independent of the stored m_Hash
        /// field.
        /// </summary>
        public int ClipHash => ClipHashString.GetHashCode();
    }

    /// <summary>
    /// コスチュームで使いたいアニメーションのデータベース
    /// </summary>
    [CreateAssetMenu(fileName = "CostumeAnimationData", menuName = "CostumeAnimationData")]
    public class CostumeAnimationData : ScriptableObject
    {
        //----------------------
        //以下正規のデータ
        //----------------------
        /// <summary>
        /// コスチュームで使いたいアニメーションのクリップ達
        /// </summary>
        public CostumeClip[] m_CostumeClips;
    }
}
