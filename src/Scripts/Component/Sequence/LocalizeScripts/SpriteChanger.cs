/*
 * Swaps the sprite on an Image and/or SpriteRenderer to match the current language reported by
 * DataManager. Update polls each frame until DataManager can be found; setup then runs once,
 * optionally copying sprites from an LcSpriteContainer, applies the current language and
 * subscribes to language changes. UpdateLanguageType does the pick, and SetupContainer can replace
 * the three sprites at any time.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
namespace NORROVIO.Localize
{
    public class SpriteChanger : MonoBehaviour
    {
        [Sirenix.OdinInspector.LabelText("差し替え先")]
        public Image m_ChangeImage;
        [Sirenix.OdinInspector.LabelText("差し替え先")]
        public SpriteRenderer m_ChangeSpriteRenderer;

        [Sirenix.OdinInspector.LabelText("日本語＆英語")]
        public Sprite m_SpriteJpEng;
        [Sirenix.OdinInspector.LabelText("簡体字")]
        public Sprite m_SpriteSc;
        [Sirenix.OdinInspector.LabelText("繁体字")]
        public Sprite m_SpriteTc;

        [Sirenix.OdinInspector.LabelText("これがあったらそれを使う")]
        public LcSpriteContainer m_Container;

        DataManager m_DataManager;

        /// <summary>
        /// DataManagerが初期化できたかチェック
        /// </summary>
        void CheckSetup()
        {
            // Called from Update every frame while m_DataManager is null; a failed lookup leaves
            // it null, so the next frame tries again.
            m_DataManager = Finder.GetManager<DataManager>();

            //DataManagerない
            if (m_DataManager == null) return;

            //Containerの情報を使用する
            if (m_Container != null) {
                // A container assigned in the inspector replaces the three sprite fields,
                // including any set earlier through SetupContainer with another container.
                SetupContainer(m_Container);
            }

            //言語変わったかチェック
            UpdateLanguageType();
            // Once m_DataManager is set, Update returns early, so this subscription is made only
            // once.
            m_DataManager.languageTypeProp.Subscribe(_ => {
                UpdateLanguageType();
            });
        }
        void Update()
        {
            if (m_DataManager != null) return;
            CheckSetup();
        }

        /// <summary>
        /// 言語タイプが変わった
        /// </summary>
        void UpdateLanguageType()
        {
            if (m_DataManager == null) return;
            var langType = m_DataManager.GetLanguageType();

            // A language type outside the three cases leaves choiceSprite null, and that null is
            // assigned to the targets below.
            var choiceSprite = default(Sprite);
            switch (langType) {
                case LanguageType.JP_EN:
                    choiceSprite = m_SpriteJpEng;
                    break;
                case LanguageType.SC:
                    choiceSprite = m_SpriteSc;
                    break;
                case LanguageType.TC:
                    choiceSprite = m_SpriteTc;
                    break;
            }

            // Either target may be unset; each assigned one gets the same sprite.
            if (m_ChangeImage != null) m_ChangeImage.sprite = choiceSprite;
            if (m_ChangeSpriteRenderer != null) m_ChangeSpriteRenderer.sprite = choiceSprite;
        }
        /// <summary>差し替える予定のセット</summary>
        public void SetupContainer(LcSpriteContainer container)
        {
            if (container == null) return;
            // Copies the sprites and reapplies the language at once; before DataManager is found
            // the reapply returns early and CheckSetup applies them later.
            m_SpriteJpEng = container.m_SpriteJpEng;
            m_SpriteSc = container.m_SpriteSc;
            m_SpriteTc = container.m_SpriteTc;

            UpdateLanguageType();
        }
    }
}
