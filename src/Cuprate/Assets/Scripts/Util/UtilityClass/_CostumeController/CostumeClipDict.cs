/*
 * Builds a lookup from each costume clip's "animator/clip" key string to its clip entry. Lookups
 * work either by that key or by an animator name and a clip name joined with a slash.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Manager.Costume
{
    /// <summary>
    /// "アニメータ名/クリップ名" から差し替えクリップのデータを引く辞書
    /// </summary>
    public class CostumeClipDict
    {
        private readonly Dictionary<string, CostumeClip> m_Dict;

        public CostumeClipDict(CostumeAnimationData animationData)
        {
            m_Dict = new Dictionary<string, CostumeClip>();
            // With no data or no clip list the dictionary stays empty, and every lookup returns
            // false.
            if (animationData == null || animationData.m_CostumeClips == null)
            {
                return;
            }

            foreach (var costumeClip in animationData.m_CostumeClips)
            {
                // For a duplicate key the first entry is kept and each later one is only logged.
                if (m_Dict.ContainsKey(costumeClip.ClipHashString))
                {
                    Debug.LogError("同じクリップが登録済み#" + costumeClip.ClipHashString);
                    continue;
                }
                m_Dict.Add(costumeClip.ClipHashString, costumeClip);
            }
        }

        /// <summary>
        /// アニメータ名とクリップ名から取得
        /// </summary>
        public bool TryGetValueAnimationClip(string animatorName, string clipName, out CostumeClip costumeClip)
        {
            // For example, "A" and "B" become the key "A/B".
            return TryGetValueFromHashString(animatorName + "/" + clipName, out costumeClip);
        }

        /// <summary>
        /// "アニメータ名/クリップ名" の文字列から取得
        /// </summary>
        public bool TryGetValueFromHashString(string clipHashString, out CostumeClip costumeClip)
        {
            return m_Dict.TryGetValue(clipHashString, out costumeClip);
        }
    }
}
