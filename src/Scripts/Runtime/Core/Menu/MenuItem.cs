/*
 * View for one menu row. SelectMenu calls Setup with the row's index, its data and itself. Setup
 * drops earlier subscriptions, subscribes to the menu's state and cursor flag and to the data's
 * four flags, and chooses how the image is filled. UpdateState then shows or hides and restarts
 * the cursor animation, picks a color from the select mode, the selection and the disabled flag,
 * and toggles the mention icon. It runs once at the end of Setup and again whenever one of the
 * subscribed values changes.
 */
using NORROVIO.Localize;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class MenuItem : MonoBehaviour
    {
        /// <summary>
        /// NoSelectedDrawColor has no branch in UpdateState, so in that mode only the enabled and
        /// disabled colors are used.
        /// </summary>
        public enum SelectMode
        {
            /// <summary>
            /// 選択後のみカラー変化
            /// </summary>
            SelectedDrawColor,
            /// <summary>
            /// 未選択時のみカラー変化
            /// </summary>
            UnSelectedDrawColor,
            /// <summary>
            /// 未選択時の無反応
            /// </summary>
            NoSelectedDrawColor,
        }

        public MenuItemDataBase ItemData { get; private set; }
        private SelectMenu Manager { get; set; }
        public int m_Index { get; private set; }

        [LabelText("カーソル")]
        public Animator m_CursorAnimator;
        [LabelText("画像")]
        public Image m_Image;
        [LabelText("テキスト")]
        public Text m_Text;
        [LabelText("選択可能カラー")]
        public Color m_ColorEnable = Color.white;
        [LabelText("メンション")]
        public Image m_Mention;
        [LabelText("選択不能カラー")]
        public Color m_ColorDisabled = new Color32(70, 70, 70, 255);
        [LabelText("選択後のカラー")]
        public Color m_ColorSelected = new Color32(255, 91, 52, 255);
        [LabelText("選択による変化")]
        public SelectMode m_SelectMode;

        /// <summary>
        /// Added at runtime by Setup and destroyed again on the next Setup, so at most one is
        /// tracked per row.
        /// </summary>
        private SpriteChanger m_SpriteChanger;
        /// <summary>
        /// Subscriptions from the last Setup; Reset disposes them so calling Setup again does not
        /// stack handlers.
        /// </summary>
        private List<IDisposable> m_ReactiveDisposableArray = new List<IDisposable>();
        /// <summary>
        /// A ReactiveProperty sends its current value as soon as it is subscribed, so each
        /// Subscribe in Setup calls UpdateState at once. This flag turns those calls into no-ops
        /// until the image and fields are ready.
        /// </summary>
        private bool m_IsSetupEnd;

        public void Setup(int index, MenuItemDataBase inData, SelectMenu inManager)
        {
            // Calls Reset to dispose the previous subscriptions first.
            Reset();
            m_Index = index;
            Manager = inManager;
            ItemData = inData;

            {
                var dy = Manager.m_State.Subscribe((value) => { UpdateState(); });
                // AddTo also disposes the subscription when the GameObject is destroyed, and
                // keeping it in the list lets the next Setup dispose it earlier.
                m_ReactiveDisposableArray.Add(dy.AddTo(gameObject));
            }

            {
                var dy = Manager.m_IsShowCursor.Subscribe((value) => { UpdateState(); });
                m_ReactiveDisposableArray.Add(dy.AddTo(gameObject));
            }

            {
                var dy = ItemData.m_IsDisabled.Subscribe((value) => { UpdateState(); });
                m_ReactiveDisposableArray.Add(dy.AddTo(gameObject));
            }

            {
                var dy = ItemData.m_IsSelected.Subscribe((value) => { UpdateState(); });
                m_ReactiveDisposableArray.Add(dy.AddTo(gameObject));
            }

            {
                var dy = ItemData.m_IsOnCursor.Subscribe((value) => { UpdateState(); });
                m_ReactiveDisposableArray.Add(dy.AddTo(gameObject));
            }

            {
                var dy = ItemData.m_IsMention.Subscribe((value) => { UpdateState(); });
                m_ReactiveDisposableArray.Add(dy.AddTo(gameObject));
            }

            if (m_SpriteChanger != null)
            {
                // Destroy takes effect later in the frame, so the field is cleared now to detach
                // it straight away.
                Destroy(m_SpriteChanger);
                m_SpriteChanger = null;
            }

            if (ItemData.LcSpriteContainer != null)
            {
                // 最も多言語化できる
                m_SpriteChanger = gameObject.AddComponent<SpriteChanger>();
                // The image sources are tried in a fixed order and the first non-null one wins.
                m_SpriteChanger.m_ChangeImage = m_Image;
                m_SpriteChanger.m_Container = ItemData.LcSpriteContainer;
            }
            else if (ItemData.Sprite != null)
            {
                // 多言語化できない
                m_Image.sprite = ItemData.Sprite;
            }
            else if (ItemData.SpriteSet != null && ItemData.SpriteSet.m_SpriteJpEng != null)
            {
                // 言語ごとの画像で多言語化できる
                m_SpriteChanger = gameObject.AddComponent<SpriteChanger>();
                // Used only when the Japanese/English sprite exists; the SC and TC sprites are
                // copied even if null.
                m_SpriteChanger.m_ChangeImage = m_Image;
                m_SpriteChanger.m_SpriteJpEng = ItemData.SpriteSet.m_SpriteJpEng;
                m_SpriteChanger.m_SpriteSc = ItemData.SpriteSet.m_SpriteSc;
                m_SpriteChanger.m_SpriteTc = ItemData.SpriteSet.m_SpriteTc;
            }
            else if (m_Text != null)
            {
                // Used only when the data gives no image: the label is the one-based position, so
                // index 0 shows "1".
                m_Text.text = (m_Index + 1).ToString();
            }

            m_IsSetupEnd = true;
            UpdateState();
        }

        private void Reset()
        {
            for (int i = 0; i < m_ReactiveDisposableArray.Count; i++)
            {
                m_ReactiveDisposableArray[i].Dispose();
            }
            m_ReactiveDisposableArray.Clear();
            m_IsSetupEnd = false;
        }

        public void UpdateState()
        {
            if (!m_IsSetupEnd)
            {
                return;
            }
            // The cursor shows only when the menu shows its cursor and this row holds it.
            bool isActiveCursor = true;
            if (!Manager.m_IsShowCursor.Value)
            {
                // カーソル表示していない
                isActiveCursor = false;
            }

            if (!ItemData.m_IsOnCursor.Value)
            {
                // カーソルを合わせていない場合
                isActiveCursor = false;
            }

            m_CursorAnimator.gameObject.SetActive(isActiveCursor);
            if (isActiveCursor)
            {
                // 常にアニメを巻き戻す
                var currentInfo = m_CursorAnimator.GetCurrentAnimatorStateInfo(0);
                // Replays the current state from time 0, so any change to a subscribed value
                // restarts the cursor animation while it is shown.
                m_CursorAnimator.Play(currentInfo.fullPathHash, 0, 0);
            }

            // The disabled color, checked last, overrides whatever color the select mode chose.
            Color drawColor = m_ColorEnable;

            if (m_SelectMode == SelectMode.SelectedDrawColor)
            {
                // 決定したときだけカラー変更
                if (ItemData.m_IsSelected.Value)
                {
                    drawColor = m_ColorSelected;
                }
            }
            else if (m_SelectMode == SelectMode.UnSelectedDrawColor)
            {
                // もし次のメニューへ移行していて
                // かつ、自分が選択していなかった場合
                // カラー変更
                if (!ItemData.m_IsSelected.Value && Manager.m_State.Value == SelectMenu.State.Next)
                {
                    // Example: after a decision in a menu that is not the deepest, the state
                    // becomes Next, so every row except the chosen one takes m_ColorSelected and
                    // the chosen one keeps m_ColorEnable.
                    drawColor = m_ColorSelected;
                }
            }

            if (ItemData.m_IsDisabled.Value)
            {
                drawColor = m_ColorDisabled;
            }

            // The image and the text are both optional; each one present gets the same color.
            if (m_Image != null)
            {
                m_Image.color = drawColor;
            }

            if (m_Text != null)
            {
                m_Text.color = drawColor;
            }

            if(m_Mention != null)
            {
                // The mention icon follows m_IsMention directly.
                m_Mention.gameObject.SetActive(ItemData.m_IsMention.Value);
            }
        }
    }
}
