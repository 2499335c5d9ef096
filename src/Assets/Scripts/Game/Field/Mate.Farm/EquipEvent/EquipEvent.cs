/*
 * Runs the equipment-change point where the player picks a sword type, arrow type or costume from
 * nested menus. Once managers are ready, NotifyManagerSetupEnded marks each menu item's selected,
 * disabled and notice state from the save data and registers the main menu. Choosing a main entry
 * sets up and opens the matching submenu, and that submenu's decide or cancel hands control back
 * to the main menu. While the player's body is inside the guide area, jump, hammer and shoot are
 * locked. Pressing Attack there halts the player and opens the menu, and the save data is written
 * when the menu closes before the coroutine waits for input again. Costume changes go through a
 * fade-out, atlas setup and fade-in sequence.
 */
using Manager.Costume;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// 装備変更
/// </summary>
public class EquipEvent : MonoBehaviour, ISequenceObserver
{
    /// <summary>
    /// Main-menu entry that picks a submenu through m_Target and exposes its own sprite container
    /// to the menu.
    /// </summary>
    [System.Serializable]
    public class EquipItem : Menu.MenuItemDataBase
    {
        [Sirenix.OdinInspector.LabelText("変更対象")]
        public EquipTarget m_Target;

        [Sirenix.OdinInspector.LabelText("テクスチャ")]
        public Sprite m_Sprite;

        [Sirenix.OdinInspector.LabelText("スプライトコンテナ")]
        public Menu.LcSpriteSet m_LcSet;

        public override Menu.LcSpriteSet SpriteSet
        {
            get
            {
                return m_LcSet;
            }
        }
    }

    [System.Serializable]
    public class SwordItem : Menu.MenuItemDataBase
    {
        [Sirenix.OdinInspector.LabelText("変更対象")]
        public SwordTarget m_Target;
    }

    [System.Serializable]
    public class ArrowItem : Menu.MenuItemDataBase
    {
        [Sirenix.OdinInspector.LabelText("変更対象")]
        public ArrowTarget m_Target;
    }

    [System.Serializable]
    public class CostumeItem : Menu.MenuItemDataBase
    {
        [Sirenix.OdinInspector.LabelText("変更対象")]
        public CostumeType m_Target;
    }

    public enum EquipTarget
    {
        Sword,
        Arrow,
        Costume,
    }

    public enum SwordTarget
    {
        Normal,
        Easy
    }

    public enum ArrowTarget
    {
        Normal,
        Infinity
    }

    public enum State
    {
        WaitInteract,       //ボタンを押すのを待っている状態
    }

    [Sirenix.OdinInspector.LabelText("メンション")]
    public GameObject m_Mention;

    [Sirenix.OdinInspector.LabelText("装備メニュー")]
    public Menu.SelectMenu m_EquipMenuRoot;
    [Sirenix.OdinInspector.LabelText("剣メニュー")]
    public Menu.SelectMenu m_SwordMenuRoot;
    [Sirenix.OdinInspector.LabelText("矢メニュー")]
    public Menu.SelectMenu m_ArrowMenuRoot;
    [Sirenix.OdinInspector.LabelText("コスチュームメニュー")]
    public Menu.SelectMenu m_CostumeMenuRoot;

    [Sirenix.OdinInspector.LabelText("装備リスト")] public EquipItem[] m_EquipMenuArray;
    [Sirenix.OdinInspector.LabelText("剣リスト")] public SwordItem[] m_SwordMenuArray;
    [Sirenix.OdinInspector.LabelText("弓リスト")] public ArrowItem[] m_ArrowMenuArray;
    [Sirenix.OdinInspector.LabelText("衣装リスト")] public CostumeItem[] m_CostumeMenuArray;

    [Sirenix.OdinInspector.LabelText("装備のルート")] public GameObject m_EquipParent;

    [Sirenix.OdinInspector.LabelText("演出アニメータ")] public Animator m_Animator;

    [Sirenix.OdinInspector.LabelText("ボタンガイド表示領域")] public Collider2D m_DispButtonGuide = null;
    [Sirenix.OdinInspector.LabelText("ガイドテキスト")] public SpriteRenderer m_GuideText = null;

    [Sirenix.OdinInspector.LabelText("装備変更時のSE")] public AudioClip m_ChangeEquipSE;

    DataManager m_DataManager;
    InputManager m_InputManager;
    SoundManager m_SoundManager;
    PlayerControler m_PlayerControler;
    TransitionManager m_TransitionManager;
    CostumeManager m_CostumeManager;
    bool m_DispUI;
    State m_State;

    /// <summary>
    /// Must run before any trigger or input callback fires, because it assigns every manager and
    /// the player reference that those callbacks read.
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        m_DataManager = Finder.GetManager<DataManager>();
        m_SoundManager = Finder.GetManager<SoundManager>();
        m_TransitionManager = Finder.GetManager<TransitionManager>();
        m_CostumeManager = Finder.GetManager<CostumeManager>();

        // When infinite arrows are already on at load, the InfinityArrow notice is recorded as
        // finished, matching what choosing Infinity in the arrow menu does.
        if (m_DataManager.IsInfinityArrow)
        {
            m_DataManager.saveData.SetFlag(FlagID.MentionEnd_InfinityArrow, true);
        }

        m_DataManager.Mention.OnCheckEquipMenu
            .Subscribe(isOn =>
            {
                m_Mention.SetActive(isOn);
            })
            .AddTo(gameObject);

        for (int i = 0; i < m_EquipMenuArray.Length; i++)
        {
            switch (m_EquipMenuArray[i].m_Target)
            {
                case EquipTarget.Arrow:
                    // Arrow and Costume entries stay disabled until the ClearFinalBoss flag is
                    // set. Sword entries and any other target keep whatever the inspector gave
                    // them.
                    m_EquipMenuArray[i].m_IsDisabled.Value = !m_DataManager.saveData.IsFlag(FlagID.ClearFinalBoss);
                    // Copies the item into a local before the lambda captures it. The loop
                    // variable i is shared across iterations, so indexing the array inside the
                    // callback would read i == Length after the loop and throw.
                    var index = m_EquipMenuArray[i];
                    m_DataManager.Mention.OnInfinityArrowAppeared
                        .Subscribe(isOn =>
                        {
                            index.m_IsMention.Value = isOn;
                        })
                        .AddTo(gameObject);
                    break;

                case EquipTarget.Costume:
                    m_EquipMenuArray[i].m_IsDisabled.Value = !m_DataManager.saveData.IsFlag(FlagID.ClearFinalBoss);
                    var index2 = m_EquipMenuArray[i];
                    m_DataManager.Mention.OnNewCostumeAvailable
                        .Subscribe(isOn =>
                        {
                            index2.m_IsMention.Value = isOn;
                        })
                        .AddTo(gameObject);
                    break;
            }
        }

        // Shows the current sword as selected. With easy mode on, Easy is selected and Normal is
        // not, and the reverse when it is off.
        for (int i = 0; i < m_SwordMenuArray.Length; i++)
        {
            switch (m_SwordMenuArray[i].m_Target)
            {
                case SwordTarget.Normal:
                    m_SwordMenuArray[i].m_IsSelected.Value = !m_DataManager.IsEasyMode;
                    break;

                case SwordTarget.Easy:
                    m_SwordMenuArray[i].m_IsSelected.Value = m_DataManager.IsEasyMode;
                    break;
            }
        }

        // Same pattern as the swords, driven by IsInfinityArrow. Only the Infinity entry listens
        // for the InfinityArrow notice.
        for (int i = 0; i < m_ArrowMenuArray.Length; i++)
        {
            var index = m_ArrowMenuArray[i];
            switch (m_ArrowMenuArray[i].m_Target)
            {
                case ArrowTarget.Normal:
                    m_ArrowMenuArray[i].m_IsSelected.Value = !m_DataManager.IsInfinityArrow;
                    break;

                case ArrowTarget.Infinity:
                    m_ArrowMenuArray[i].m_IsSelected.Value = m_DataManager.IsInfinityArrow;
                    m_DataManager.Mention.OnInfinityArrowAppeared
                        .Subscribe(isOn =>
                        {
                            index.m_IsMention.Value = isOn;
                        })
                        .AddTo(gameObject);
                    break;
            }
        }



        for (int i = 0; i < m_CostumeMenuArray.Length; i++)
        {
            var index = m_CostumeMenuArray[i];
            // Exactly the entry whose target equals the saved CostumeType is marked selected. If
            // the list holds duplicates of that type, each of them is marked.
            m_CostumeMenuArray[i].m_IsSelected.Value = m_DataManager.saveData.CostumeType == m_CostumeMenuArray[i].m_Target;
            switch (m_CostumeMenuArray[i].m_Target)
            {
                case CostumeType.Default:
                    break;

                case CostumeType.Cos1:
                    // The Cos1 notice shows until MentionEnd_Cos1 is set. It is also cleared as
                    // soon as m_SubjectCostumeType emits Cos1, so wearing it hides the notice
                    // without a reload.
                    m_CostumeMenuArray[i].m_IsMention.Value = !m_DataManager.saveData.IsFlag(FlagID.MentionEnd_Cos1);
                    m_DataManager.saveData.m_SubjectCostumeType.Where(costumeType => costumeType == index.m_Target)
                        .Subscribe(_ =>
                        {
                            index.m_IsMention.Value = false;
                        })
                        .AddTo(gameObject);
                    break;

                // Any costume type other than Default or Cos1 in the list throws during setup, so
                // adding a CostumeType value to the list needs a case here.
                default: throw new System.ArgumentOutOfRangeException();
            }
        }

        // Each time a main entry is decided, the matching submenu is set up again from its array
        // and opened with In(). Its cancel and decide callbacks both call SetIsActive(true) on the
        // main menu to return control to it.
        m_EquipMenuRoot.Setup(m_EquipMenuArray,
            onDecideBefore: equipTarget =>
            {
                var equipTargetType = ((EquipItem)equipTarget.ItemData).m_Target;
                switch (equipTargetType)
                {
                    case EquipTarget.Sword:
                        m_SwordMenuRoot.Setup(m_SwordMenuArray,
                            canceledAction: _ => m_EquipMenuRoot.SetIsActive(true),
                            onDecide: _ =>
                            {
                                m_EquipMenuRoot.SetIsActive(true);
                            },
                            onDecideBefore: swordTarget =>
                            {
                                var target = ((SwordItem)swordTarget.ItemData);
                                // The sound plays only when the mode actually changes. For
                                // example, with easy mode on, choosing Normal calls
                                // SetEasyMode(false) and plays m_ChangeEquipSE, while choosing
                                // Easy again does nothing.
                                var isChangeSE = false;
                                switch (target.m_Target)
                                {
                                    case SwordTarget.Normal:
                                        if (m_DataManager.IsEasyMode)
                                        {
                                            isChangeSE = true;
                                            m_DataManager.SetEasyMode(false);
                                        }
                                        break;

                                    case SwordTarget.Easy:
                                        if (!m_DataManager.IsEasyMode)
                                        {
                                            isChangeSE = true;
                                            m_DataManager.SetEasyMode(true);
                                        }
                                        break;
                                }

                                if (isChangeSE)
                                {
                                    m_SoundManager.PlaySE(SOUND_TYPE.SE, m_ChangeEquipSE);
                                }
                            }
                        );
                        m_SwordMenuRoot.In();
                        break;

                    case EquipTarget.Arrow:
                        m_ArrowMenuRoot.Setup(m_ArrowMenuArray,
                            canceledAction: _ => m_EquipMenuRoot.SetIsActive(true),
                            onDecide: _ =>
                            {
                                m_EquipMenuRoot.SetIsActive(true);
                            },
                            onDecideBefore: arrowTarget =>
                            {
                                var target = ((ArrowItem)arrowTarget.ItemData);
                                var isChangeSE = false;
                                switch (target.m_Target)
                                {
                                    case ArrowTarget.Normal:
                                        if (m_DataManager.IsInfinityArrow)
                                        {
                                            isChangeSE = true;
                                            m_DataManager.IsInfinityArrow = false;
                                        }
                                        break;

                                    case ArrowTarget.Infinity:
                                        if (!m_DataManager.IsInfinityArrow)
                                        {
                                            isChangeSE = true;
                                            m_DataManager.IsInfinityArrow = true;
                                            // Turning infinite arrows on also closes their notice,
                                            // the same flag set at load when they are already
                                            // active.
                                            m_DataManager.saveData.SetFlag(FlagID.MentionEnd_InfinityArrow, true);
                                        }
                                        break;
                                }

                                if (isChangeSE)
                                {
                                    m_SoundManager.PlaySE(SOUND_TYPE.SE, m_ChangeEquipSE);
                                }
                            }
                        );
                        m_ArrowMenuRoot.In();
                        break;

                    case EquipTarget.Costume:
                        m_CostumeMenuRoot.Setup(m_CostumeMenuArray,
                            canceledAction: _ => m_EquipMenuRoot.SetIsActive(true),
                            onDecide: _ =>
                            {
                                m_EquipMenuRoot.SetIsActive(true);
                            },
                            onDecideBefore: costumeTarget =>
                            {
                                var target = ((CostumeItem)costumeTarget.ItemData);
                                // SetCostumeType is called only for a different costume. The fade
                                // and atlas reload around it come from the eventCore coroutine
                                // passed below.
                                if (target.m_Target != m_DataManager.saveData.CostumeType)
                                {
                                    m_DataManager.saveData.SetCostumeType(target.m_Target);
                                }
                            },
                            eventCore: ChangeCostumeCoroutine
                        );
                        m_CostumeMenuRoot.In();
                        break;
                }
            }
        );

        m_InputManager = Finder.GetManager<InputManager>();
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        // Requires the player to have a child named body with a Collider2D. Both guide-area
        // triggers below react only to that exact collider, not to other player colliders.
        Collider2D body = m_PlayerControler.transform.Find("body").gameObject.GetComponent<Collider2D>();

        m_DispButtonGuide.OnTriggerEnter2DAsObservable()
            .Where(col => col == body)
            .Subscribe(_ =>
            {
                _BindAction(true);
                m_DispUI = true;
                m_GuideText.enabled = true;
            });

        m_DispButtonGuide.OnTriggerExit2DAsObservable()
            .Where(col => col == body)
            .Subscribe(_ =>
            {
                _BindAction(false);
                m_DispUI = false;
                m_GuideText.enabled = false;
            });

        // The guide stays hidden until the body enters the area, because the enter handler is the
        // only place that shows it outside the menu flow.
        m_GuideText.enabled = false;

        // Started last because _WaitInteract reads m_InputManager and m_DispUI, which are assigned
        // or driven by the code above.
        StartCoroutine(_WaitInteract());
    }

    /// <summary>
    /// Wraps a menu event. For any event other than Before it runs onChangeEvent immediately. For
    /// Before, a costume that is already worn also applies with no fade. A new costume fades out,
    /// applies, waits for CostumeManager.Setup to finish, and then fades in.
    /// </summary>
    private IEnumerator ChangeCostumeCoroutine(Menu.MenuEventType eventtype, Menu.MenuItemDataBase data, System.Action onChangeEvent)
    {
        if (eventtype != Menu.MenuEventType.Before)
        {
            onChangeEvent();
            yield break;
        }

        // A Before event carrying anything but a CostumeItem ends without calling onChangeEvent,
        // so no change is applied.
        if (!(data is CostumeItem))
        {
            yield break;
        }
        var costumeTarget = (CostumeItem)data;

        // まず今付けている衣装かどうか
        if (costumeTarget.m_Target == m_DataManager.saveData.CostumeType)
        {
            onChangeEvent();
            yield break;
        }

        m_TransitionManager.FadeOut();
        // Skips a frame after FadeOut before polling isPlayingAnimation, so the wait loop does not
        // read the flag in the same frame the fade was requested.
        yield return null;
        while (m_TransitionManager.isPlayingAnimation) yield return null;

        // 衣装切り替え
        onChangeEvent();

        // アトラスの切り替え待ち
        yield return StartCoroutine(m_CostumeManager.Setup());

        // Skips one frame after the atlas setup before starting the fade-in, and then waits for
        // that fade-in the same way as the fade-out.
        yield return null;
        m_TransitionManager.FadeIn();
        yield return null;
        while (m_TransitionManager.isPlayingAnimation) yield return null;
    }

    /// <summary>
    /// 操作できないように縛りをくくりつける
    /// </summary>
    /// <param name="isBind"></param>
    private void _BindAction(bool isBind)
    {
        // プレイヤー縛り
        if (isBind)
        {
            // チャージ解除
            m_PlayerControler.CheckShootCancel(true);
        }

        // 操作変更不能にする
        m_PlayerControler.DisableJump = isBind;
        // While the body is inside the guide area, jump, hammer and shoot are all disabled, and
        // entering first cancels any charge through CheckShootCancel(true). Exiting clears all
        // three flags without cancelling anything.
        m_PlayerControler.DisableHammer = isBind;
        m_PlayerControler.DisableShoot = isBind;
    }

    private void Update()
    {
    }

    /// <summary>
    /// ボタンを押すのを検知して装備変更画面を出す
    /// </summary>
    /// <returns></returns>
    IEnumerator _WaitInteract()
    {
        // Polls once per frame. After starting _InMenu it breaks out, so only one menu session
        // runs at a time, and _InMenu starts this loop again when it finishes.
        for (; ; )
        {
            if (m_DispUI)
            {
                // 装備変更
                if (m_InputManager.GetButtonDown(InputValue.Attack))
                {
                    StartCoroutine(_InMenu());
                    break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// 装備変更状態
    /// </summary>
    /// <returns></returns>
    IEnumerator _InMenu()
    {
        m_GuideText.enabled = false;

        // プレイヤーを移動停止状態にする
        m_PlayerControler.delegated = true;
        // Setting delegated and calling Move(0f) halt the player for the menu, and the player is
        // turned to face the animator's position.
        m_PlayerControler.GetComponent<MoveAction>().Move(0f);
        m_PlayerControler.GetComponent<DirectionHandler>().TurnToTarget(m_Animator.transform.position);

        m_EquipMenuRoot.In();
        // Waits until the main menu reports IsExection as false, covering time spent in any
        // submenu opened from it.
        yield return new WaitWhile(() => m_EquipMenuRoot.IsExection);

        m_GuideText.enabled = true;

        m_PlayerControler.delegated = false;
        // Writes the save once per menu session, after every sword, arrow or costume change made
        // through DataManager.
        m_DataManager.Save();
        // インタラクト待ち処理に戻る
        StartCoroutine(_WaitInteract());
    }
}
