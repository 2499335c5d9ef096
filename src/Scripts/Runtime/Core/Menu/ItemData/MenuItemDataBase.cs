/*
 * Abstract data for one menu entry. Four reactive flags drive the row's appearance, and MenuItem
 * redraws whenever one changes. Three virtual image sources return null unless a subclass
 * overrides them; MenuItem uses the first non-null one, checking the container, then the sprite,
 * then the sprite set. LcSpriteSet holds one sprite per language group.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public abstract class MenuItemDataBase
    {
        /// <summary>
        /// Setting Value notifies MenuItem subscribers; SelectMenu writes m_IsSelected and
        /// m_IsOnCursor, and m_IsDisabled blocks deciding on this entry.
        /// </summary>
        public ReactiveProperty<bool> m_IsDisabled = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> m_IsSelected = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> m_IsOnCursor = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> m_IsMention = new ReactiveProperty<bool>();

        /// <summary>
        /// 国際化可能なスプライト
        /// </summary>
        public virtual LcSpriteContainer LcSpriteContainer { get { return null; } }

        /// <summary>
        /// ただ画像だけ
        /// </summary>
        public virtual Sprite Sprite { get { return null; } }

        /// <summary>
        /// 言語ごとに画像だけを別々で差し替える方式
        /// </summary>
        public virtual LcSpriteSet SpriteSet { get { return null; } }

        /// <summary>
        /// Clears the selection, cursor and mention flags; m_IsDisabled is left as it is.
        /// </summary>
        public void ResetSelectState()
        {
            m_IsSelected.Value = false;
            m_IsSelected.Value = false;
            m_IsOnCursor.Value = false;
            m_IsMention.Value = false;
        }
    }

    /// <summary>
    /// MenuItem uses a set only if m_SpriteJpEng is assigned; the other two sprites may be null.
    /// </summary>
    [System.Serializable]
    public class LcSpriteSet
    {
        [Sirenix.OdinInspector.LabelText("日本語＆英語")]
        public Sprite m_SpriteJpEng;
        [Sirenix.OdinInspector.LabelText("簡体字(SC)")]
        public Sprite m_SpriteSc;
        [Sirenix.OdinInspector.LabelText("繁体字(TC)")]
        public Sprite m_SpriteTc;
    }
}
