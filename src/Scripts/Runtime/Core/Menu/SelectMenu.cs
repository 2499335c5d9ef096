/*
 * Vertical list menu that binds MenuItem rows to an array of item data and drives them from input.
 * Setup reuses, creates or destroys row objects to match the data and stores the callbacks. It
 * also settles the flags so exactly one entry holds the cursor and at most one is selected. In and
 * Out play the show and hide animations and switch input on or off. Update reads Up/Down to move
 * the cursor with wraparound, Attack/Right to decide and Jump/Left to cancel. Each action passes
 * its commit callback through ExecEventWait, which runs it at once or hands it to the optional
 * external event coroutine. m_State and m_IsShowCursor feed every row's redraw.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class SelectMenu : MonoBehaviour
    {
        /// <summary>
        /// Receives the event type, the data under the cursor and the callback that commits the
        /// change; the change happens only if the coroutine calls that callback.
        /// </summary>
        public delegate IEnumerator MenuEventCoroutine(MenuEventType eventType, MenuItemDataBase data, Action onChangeEvent);

        /// <summary>
        /// Disable after Out finishes, InAnim while the In animation plays, Select while usable,
        /// Next after a decision in a menu that is not the deepest.
        /// </summary>
        public enum State
        {
            Disable,
            InAnim,
            Select,
            Next,
        }

        /// <summary>
        /// When true, deciding leaves the menu active instead of switching to Next.
        /// </summary>
        [LabelText("最深層フラグ")]
        public bool m_IsNestEnd;
        [LabelText("Inアニメ")]
        public string m_AnimIn = "in";
        [LabelText("Outアニメ")]
        public string m_AnimOut = "out";
        [LabelText("オブジェクトAnimator")]
        public Animator m_Animator;
        [LabelText("追加先")]
        public LayoutGroup m_LayoutGroup;
        public ReactiveProperty<bool> m_IsShowCursor = new ReactiveProperty<bool>();
        [ShowInInspector, ReadOnly]
        private List<MenuItem> m_ItemList = new List<MenuItem>(10);
        [LabelText("項目の元")]
        public MenuItem m_MenuItemBase;
        [LabelText("InのSE")]
        public AudioClip m_ClipInSE;
        [LabelText("OutのSE")]
        public AudioClip m_ClipOutSE;
        [LabelText("SelectのSE")]
        public AudioClip m_ClipSelectSE;
        [LabelText("DisableのSE")]
        public AudioClip m_ClipDisableSE;
        public ReactiveProperty<State> m_State = new ReactiveProperty<State>();
        [LabelText("デフォルトのMenu配列あり")]
        public bool m_HasDefaultMenuArray;
        [ShowIf("m_HasDefaultMenuArray", true)]
        public MenuItem[] m_MenuItemArray;

        private MenuItemDataBase[] m_MenuItemDataArray;
        public Action<MenuItem> m_DecideAction;
        public Action<MenuItem> m_DecideBeforeAction;
        public Action<MenuItem> m_CanceledAction;
        public Func<bool> m_DecideValidateFunc;
        public MenuEventCoroutine m_EventCoroutine;
        private InputManager m_InputManager;
        private SoundManager m_SoundManager;
        /// <summary>
        /// -1 means nothing has been decided yet.
        /// </summary>
        private int SelectedIndex { get; set; }
        private int OnCursorIndex { get; set; }
        private bool IsActive { get; set; }
        /// <summary>
        /// While true, Update ignores all input so a running event coroutine cannot be interrupted.
        /// </summary>
        private bool IsExecMenuEventCoroutine { get; set; }

        public void Setup(
            MenuItemDataBase[] menuItems,
            System.Action<MenuItem> menuItemAction = null,
            Action<MenuItem> canceledAction = null,
            Action<MenuItem> onDecide = null,
            Func<bool> decideValidateFunc = null,
            MenuEventCoroutine eventCore = null,
            Action<MenuItem> onDecideBefore = null
            )
        {
            m_CanceledAction = canceledAction;
            m_DecideAction = onDecide;
            m_DecideBeforeAction = onDecideBefore;
            m_DecideValidateFunc = decideValidateFunc;
            m_EventCoroutine = eventCore;
            m_InputManager = Finder.GetManager<InputManager>();
            m_SoundManager = Finder.GetManager<SoundManager>();

            m_MenuItemDataArray = menuItems;

            // Counts the rows in use; it starts at 1 because m_MenuItemBase itself serves as the
            // first row, which also means at least one data entry is needed.
            int startIndex = 1;

            if (m_HasDefaultMenuArray)
            {
                // もうインスタンス化されてる
                startIndex = 0;
                // With a default array, the pre-placed rows are added in order until the list
                // holds all of them. The data array must be at least as long, because every row is
                // set up with the entry at its own index.
                for (int i = 0; i < m_MenuItemArray.Length; i++)
                {
                    if (m_ItemList.Count <= startIndex)
                    {
                        m_ItemList.Add(m_MenuItemArray[startIndex]);
                    }
                    startIndex++;
                }
            }
            else
            {
                // Listに不足している項目をインスタンス化して追加
                if (m_ItemList.Count == 0)
                {
                    m_ItemList.Add(m_MenuItemBase);
                }
                // Example with 3 entries and an empty list: the base is added, then i=1 and i=2
                // each create a copy, leaving 3 rows and startIndex 3. A later Setup with 1 entry
                // creates nothing and leaves startIndex 1.
                for (int i = startIndex; i < m_MenuItemDataArray.Length; i++)
                {
                    if (m_ItemList.Count <= startIndex)
                    {
                        MenuItem item = Instantiate(m_MenuItemBase, m_LayoutGroup.transform);
                        m_ItemList.Add(item);
                    }
                    startIndex++;
                }

                // 不要な項目をDestroyしてListから削除
                for (int i = m_ItemList.Count - 1; i >= startIndex; i--)
                {
                    // Rows are removed from the end, down to startIndex; in the example above,
                    // rows 2 and 1 are destroyed and the base at 0 always stays.
                    Destroy(m_ItemList[i].gameObject);
                    m_ItemList.RemoveAt(i);
                }
            }


            for (int i = 0; i < m_ItemList.Count; i++)
            {
                var item = m_ItemList[i];
                // Each row is set up with the data entry at the same position.
                item.Setup(i, m_MenuItemDataArray[i], this);
                if (menuItemAction != null)
                {
                    menuItemAction(item);
                }
            }

            // 初期実行時は未選択
            SelectedIndex = -1;
            
            // 決定するまでは0個目が選ばれている
            OnCursorIndex = 0;

            // 値が決まっている場合は初期値に反映
            for (int i = 0; i < m_MenuItemDataArray.Length; i++)
            {
                // If several entries are flagged, the last one wins. The following pass then
                // forces the flags so the cursor sits on exactly one entry and at most one is
                // selected.
                if (m_MenuItemDataArray[i].m_IsSelected.Value)
                {
                    SelectedIndex = i;
                }

                if (m_MenuItemDataArray[i].m_IsOnCursor.Value)
                {
                    OnCursorIndex = i;
                }
            }

            // 画面更新
            for (int i = 0; i < m_MenuItemDataArray.Length; i++)
            {
                // 選択は１個だけ
                m_MenuItemDataArray[i].m_IsSelected.Value = i == SelectedIndex;

                // カーソルも１個だけ。
                m_MenuItemDataArray[i].m_IsOnCursor.Value = i == OnCursorIndex;
            }
        }


        /// <summary>
        /// True from In until Out's animation has finished.
        /// </summary>
        public bool IsExection { get { return this.m_State.Value != State.Disable; } }

        /// <summary>
        /// Sets the state to Select whether activating or deactivating; Out sets Disable later,
        /// when its animation ends.
        /// </summary>
        public void SetIsActive(bool isActive)
        {
            this.m_IsShowCursor.Value = isActive;
            IsActive = isActive;
            m_State.Value = State.Select;
        }

        public void In(System.Action inEndAnimtion = null)
        {
            m_SoundManager.PlaySE(SOUND_TYPE.SE, m_ClipInSE);
            m_State.Value = State.InAnim;
            // Input is enabled only when the In animation has finished.
            StartCoroutine(ExecAnimation(m_AnimIn, () =>
            {
                SetIsActive(true);
                m_State.Value = State.Select;
                if(inEndAnimtion != null)
                {
                    inEndAnimtion();
                }
            }));
        }

        public void Out(System.Action inEndAnimtion = null)
        {
            m_SoundManager.PlaySE(SOUND_TYPE.SE, m_ClipOutSE);
            // Input and the cursor are switched off at once, before the Out animation plays.
            SetIsActive(false);
            StartCoroutine(ExecAnimation(m_AnimOut, () =>
            {
                m_State.Value = State.Disable;
                if (inEndAnimtion != null)
                {
                    inEndAnimtion();
                }
            }));

        }


        private IEnumerator ExecAnimation(string name, Action endAnimation)
        {
            // Waits one frame so the state info reflects the new state, then until normalizedTime
            // reaches 1.0.
            m_Animator.Play(name, 0, 0.0f);
            yield return null;
            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            if (endAnimation != null)
            {
                endAnimation();
            }
        }

        private IEnumerator ExecEventWait(MenuEventType eventType, MenuItemDataBase data, System.Action action)
        {
            // With no event coroutine, the action runs in the same frame before the coroutine
            // ends.
            if(m_EventCoroutine == null)
            {
                // イベント発射がないのでスキップ
                if(action != null)
                {
                    action();
                }
                yield break;
            }
            IsExecMenuEventCoroutine = true;
            // The flag blocks Update until the external coroutine ends; the action runs only if
            // that coroutine calls it.
            yield return StartCoroutine(m_EventCoroutine(eventType, data, action));
            IsExecMenuEventCoroutine = false;
        }

        private IEnumerator ExecDecideEvent(MenuItemDataBase data, System.Action action)
        {
            // 決定の直前処理を先に済ませる
            yield return StartCoroutine(ExecEventWait(MenuEventType.Before, data, () => {
                // The Before step runs first and must finish before the Decide step starts; its
                // callback receives the row under the cursor.
                if (m_DecideBeforeAction != null)
                {
                    m_DecideBeforeAction(m_ItemList[OnCursorIndex]);
                }
            }));
            yield return StartCoroutine(ExecEventWait(MenuEventType.Decide, data, action));
        }


        public void Update()
        {
            if (!IsActive)
            {
                return;
            }

            if(IsExecMenuEventCoroutine)
            {
                return;
            }

            // Down is checked after Up, so if both are pressed in the same frame the cursor moves
            // down.
            int moveCount = 0;

            if (m_InputManager.GetButtonDown(InputValue.Up))
            {
                moveCount = -1;
            }
            if (m_InputManager.GetButtonDown(InputValue.Down))
            {
                moveCount = +1;
            }

            if (moveCount != 0)
            {
                int oldIndex = OnCursorIndex;
                OnCursorIndex += moveCount;
                // Wraparound with 4 entries: Up at 0 gives -1, which becomes 3, and Down at 3
                // gives 4, which becomes 0.
                if (OnCursorIndex < 0)
                {
                    OnCursorIndex = m_MenuItemDataArray.Length - 1;
                }
                if (OnCursorIndex >= m_MenuItemDataArray.Length)
                {
                    OnCursorIndex = 0;
                }
                // With a single entry the wrap lands back on the same index, so nothing is sent.
                if(oldIndex == OnCursorIndex)
                {
                    // 変化なし
                    return;
                }

                // 位置を変化し通知
                StartCoroutine(ExecEventWait(MenuEventType.CursorMove, m_MenuItemDataArray[OnCursorIndex], ()=> {
                    // OnCursorIndex has already moved before the event coroutine runs; the
                    // callback only moves the flags from the captured oldIndex to it and plays the
                    // sound.
                    m_SoundManager.PlaySE(SOUND_TYPE.SE, m_ClipSelectSE);
                    m_MenuItemDataArray[oldIndex].m_IsOnCursor.Value = false;
                    m_MenuItemDataArray[OnCursorIndex].m_IsOnCursor.Value = true;

                    return;
                }));
                return;
            }

            if (m_InputManager.GetButtonDown(InputValue.Attack) || m_InputManager.GetButtonDown(InputValue.Right))
            {
                // 決定ボタンを押下

                bool isEnable = true;
                // Deciding is refused when the validation function returns false or the entry
                // under the cursor is disabled.
                if (m_DecideValidateFunc != null && !m_DecideValidateFunc())
                {
                    // 必要なのを満たしていない
                    isEnable = false;
                }

                if (m_MenuItemDataArray[OnCursorIndex].m_IsDisabled.Value)
                {
                    // Disable状態
                    isEnable = false;
                }

                if(!isEnable)
                {
                    // 決定不可だが、音は鳴らしてあげる
                    if(m_ClipDisableSE != null)
                    {
                        m_SoundManager.PlaySE(SOUND_TYPE.SE, m_ClipDisableSE);
                    }
                    return;
                }


                // Without an event coroutine, the Before and Decide callbacks both run in this
                // frame.
                StartCoroutine(ExecDecideEvent(m_MenuItemDataArray[OnCursorIndex], ()=> {
                    // The selection flag moves only when a different entry is decided, so deciding
                    // the same entry again only repeats the follow-up steps.
                    if (OnCursorIndex != SelectedIndex)
                    {
                        if (SelectedIndex >= 0)
                        {
                            // -1ならなにもしない（一回も選択していない）
                            m_MenuItemDataArray[this.SelectedIndex].m_IsSelected.Value = false;
                        }
                        SelectedIndex = OnCursorIndex;
                        m_MenuItemDataArray[this.SelectedIndex].m_IsSelected.Value = true;
                    }

                    // Menus that are not the deepest stop taking input and switch to Next, which
                    // makes the other rows change color in UnSelectedDrawColor mode.
                    if (!m_IsNestEnd)
                    {
                        // 本階層じゃない場合の次処理
                        m_IsShowCursor.Value = false;
                        IsActive = false;
                        m_State.Value = State.Next;
                    }

                    if (m_DecideAction != null)
                    {
                        // Gets the row of the decided entry, found by SelectedIndex.
                        m_DecideAction(this.m_ItemList[this.SelectedIndex]);
                    }

                    return;
                }));
                return;
            }

            if (m_InputManager.GetButtonDown(InputValue.Jump) || m_InputManager.GetButtonDown(InputValue.Left))
            {
                // Cancel ignores m_IsDisabled and the validation function.
                StartCoroutine(ExecEventWait(MenuEventType.Cancel, m_MenuItemDataArray[OnCursorIndex], ()=> {
                    // The cancel callback runs only after the Out animation ends, and it is passed
                    // null instead of a row.
                    Out( () => {
                        if (m_CanceledAction != null)
                        {
                            m_CanceledAction(null);
                        }
                    });

                    return;
                }));
            }
        }
    }
}
