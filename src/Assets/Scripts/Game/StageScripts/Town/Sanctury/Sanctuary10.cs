/*
 * Runs a staged boss sequence for this scene. Once setup is notified, it gathers references,
 * builds collider records for each chandelier, hides enemies meant for later stages and starts one
 * coroutine. That coroutine plays an opening event and then a fixed chain of battles, pausing
 * m_IntervalTime between each. Each battle step triggers an animation or spawn and waits until its
 * enemies are destroyed or have fallen away. The chandelier array built at setup is shared by the
 * battle steps and the arrow-filter callback. Update keeps the player in bounds throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using NORROVIO;
using NORROVIO.BehaviourTree;

/// <summary>
/// サンクチュアリーステージのシーンと紐づくクラス
/// </summary>
public class Sanctuary10 : MonoBehaviour, ISequenceObserver {

    /// <summary>
    /// Stage flag that records whether the opening event has been seen. ExecCoroutine reads the
    /// same ID to choose the long or the short opening, and ExecBossStartEvent sets it.
    /// </summary>
    public const HashConst.StageBoolConst.ID EVENT_FLAG = HashConst.StageBoolConst.ID.END_BOSS_EVENT_4;

    [LabelText("OPの立ち絵")] public Sprite m_OpSprite;

    [LabelText("目のアニメータ")] public Animator m_EyeAnimator;

    [LabelText("イベント初期座標")] public Transform m_TrsInitPosition;

    [LabelText("シャンデリアの参照")] public GameObject[] m_ChandelierGOArray;

    /// <summary>
    /// Seconds waited between consecutive battles, applied once after each battle except the last.
    /// </summary>
    [LabelText("各戦いの前のインターバル")] public float m_IntervalTime;

    /// <summary>
    /// ExecZombieBattle ends only when this transform has no children left.
    /// </summary>
    [LabelText("ゾンビの親")] public Transform m_ZombiesRefs;

    [LabelText("キノコ")] public BehaviourPlayer m_Mashroom;

    [LabelText("キノコの親")] public Animator m_MashroomParent;

    [LabelText("蜘蛛")] public NightmareSpider m_Spider;

    [LabelText("寄生体")] public VillagerParasite m_VillagerParasite;

    /// <summary>
    /// ExecMiddleSlugBattle waits until none of this transform's children are above y = -5.
    /// </summary>
    [LabelText("中ナメクジ親")] public Transform m_MiddleSlugParentTrs;

    /// <summary>
    /// Activated one at a time from chandelier 0 during the middle slug battle; kept inactive until
    /// then.
    /// </summary>
    [LabelText("ナメクジ達")] public GameObject[] m_SlugObjArray;

    /// <summary>
    /// Seconds waited before each slug spawn after the first.
    /// </summary>
    [LabelText("ナメクジインターバル")] public float m_SlugInterval;

    [LabelText("小ナメクジ親")] public Transform m_SmallSlugParentTrs;

    [LabelText("目のスクリプト")] public Eye m_Eye;

    /// <summary>
    /// Fade-out duration for the final transition to the Ending scene; the transition speed is
    /// reset once that fade finishes.
    /// </summary>
    [LabelText("最後のFadeOutTime")] public float m_FadeOutTimeAllEnd;

    /// <summary>
    /// Update moves the player here whenever they drop below y = -2.
    /// </summary>
    [LabelText("奈落落ち時の復帰場所")] public Transform m_ErrorPosition;

    /// <summary>
    /// シャンデリアの判定を格納するクラス
    /// </summary>
    public class Chandelier {
        /// <summary>足場の判定</summary>
        public Collider2D m_ColliderGround;
        /// <summary>描画物のアニメータ</summary>
        public Animator m_SeereAnimator;
        /// <summary>本体のColliderの判定</summary>
        public Collider2D m_ColliderDefault;
    }

    /// <summary>
    /// Built once in NotifyManagerSetupEnded in the same order as m_ChandelierGOArray. Indices 0–3
    /// are used directly (0 slugs, 1 parasite, 2 spider, 3 opening), so at least four entries are
    /// needed.
    /// </summary>
    private Chandelier[] m_ChandelierArray;

    //参照保持変数
    protected PlayerControler m_PlayerControler;
    protected Collider2D m_PlayerBody;
    protected UIManager m_UIManager;
    protected Stage m_Stage;
    protected Dictionary<string, BT_Object> m_DictParam;
    private SoundManager m_SoundManager;

    /// <summary>
    /// Fills every reference field and the chandelier array before starting ExecCoroutine, so the
    /// coroutine and IgnoreArrowEvent must not run before this.
    /// </summary>
    public void NotifyManagerSetupEnded() {
        GameObject rootObj = GameObject.FindGameObjectWithTag("Root");
        m_Stage = rootObj.GetComponent<Stage>();
        m_DictParam = m_Stage.paramsControler.dictBtParam;

        m_UIManager = Finder.GetManager<UIManager>();

        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();
        m_SoundManager = Finder.GetManager<SoundManager>();

        //アニメーター系の準備
        m_MashroomParent.Play("wait_born");
        m_Mashroom.gameObject.SetActive(false);

        //シャンデリアの配列を構築
        m_ChandelierArray = new Chandelier[m_ChandelierGOArray.Length];
        // Sorts each chandelier's colliders: the one named "collider_ground" becomes the platform,
        // and any other collider overwrites m_ColliderDefault, so the last non-ground collider
        // wins. Example: children [body, collider_ground, hit] give ground = collider_ground and
        // default = hit. With no collider of that name, the ground stays null.
        for (int i = 0; i < m_ChandelierGOArray.Length; i++) {
            Chandelier chandelier = new Chandelier();
            GameObject currentGO = m_ChandelierGOArray[i];
            Collider2D[] colliderArray = currentGO.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D currenCol in colliderArray) {
                if (currenCol.name == "collider_ground") {
                    //足場の判定
                    chandelier.m_ColliderGround = currenCol;
                    continue;
                } else {
                    chandelier.m_ColliderDefault = currenCol;
                }
            }
            // Takes the first Animator found on the chandelier object or its children as its
            // visual.
            chandelier.m_SeereAnimator = currentGO.GetComponentInChildren<Animator>();
            m_ChandelierArray[i] = chandelier;
        }

        // Slugs stay hidden until ExecMiddleSlugBattle activates them one by one.
        for (int i = 0; i < m_SlugObjArray.Length; i++) {
            m_SlugObjArray[i].gameObject.SetActive(false);
        }
        m_SmallSlugParentTrs.gameObject.SetActive(false);

        // Makes fading in this scene manual; both opening coroutines call FadeIn themselves.
        Finder.GetManager<SequenceManager>().manualFadeIn = true;
        m_Eye.gameObject.SetActive(false);

        StartCoroutine(ExecCoroutine());

    }

    /// <summary>
    /// Waits one frame, then runs the opening chosen by the stage flag, then each battle in order,
    /// each step starting only after the previous one has returned.
    /// </summary>
    private IEnumerator ExecCoroutine() {
        //初期化が走るまで待機
        yield return null;

        //初期のイベント
        if (!Finder.GetManager<DataManager>().StageHash.GetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_4)) {
            yield return StartCoroutine(ExecBossStartEvent());
        } else {
            yield return StartCoroutine(ExecFlagEndStartEvent());
        }

        //ゾンビとの戦闘
        yield return StartCoroutine(ExecZombieBattle());

        yield return new WaitForSeconds(m_IntervalTime);

        //キノコとの戦闘
        yield return StartCoroutine(ExecMashroomBattle());

        yield return new WaitForSeconds(m_IntervalTime);

        //蜘蛛とのバトル
        yield return StartCoroutine(ExecSpiderBattle());

        yield return new WaitForSeconds(m_IntervalTime);

        //村の寄生虫とのバトル
        yield return StartCoroutine(ExecVillagerParasiteBattle());

        yield return new WaitForSeconds(m_IntervalTime);

        yield return StartCoroutine(ExecMiddleSlugBattle());

        yield return new WaitForSeconds(m_IntervalTime);

        yield return StartCoroutine(ExecSmallSlugBattle());

        yield return new WaitForSeconds(m_IntervalTime);

        yield return StartCoroutine(ExecLastBattle());

    }

    /// <summary>
    /// ボス開始時のイベント
    /// </summary>
    /// <returns></returns>
    private IEnumerator ExecBossStartEvent() {
        // Swaps the UI sprite for the opening; ResumeSprite restores it at the end of this event.
        m_UIManager.UiLabine.SetDeadSprite(m_OpSprite);
        TransitionManager trasitionManager = Finder.GetManager<TransitionManager>();
        SequenceManager sequenceManager = Finder.GetManager<SequenceManager>();
        UIManager uiManager = Finder.GetManager<UIManager>();
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        GroundChecker plyGroundCheck = m_PlayerControler.GetComponent<GroundChecker>();
        m_PlayerControler.GetComponent<DirectionHandler>();
        DelegatableControl plyDelegate = m_PlayerControler.GetComponent<DelegatableControl>();
        MoveAction plyMoveAction = m_PlayerControler.GetComponent<MoveAction>();

        // Takes control from the player and zeroes movement for the event; delegated is cleared
        // again only after Bind_Release.
        plyDelegate.delegated = true;
        plyMoveAction.Move(0);
        m_PlayerControler.transform.position = m_TrsInitPosition.position;
        // Holds the eye animator on the first frame of "op" by setting speed to 0, and releases it
        // only after the title animation.
        m_EyeAnimator.Play("op", 0, 0.0f);
        m_EyeAnimator.speed = 0.0f;
        //ラグビアンを戦場に設置
        Chandelier rabianChandelier = m_ChandelierArray[3];
        rabianChandelier.m_SeereAnimator.Play("wait_born");

        //Playerが地面についている事を確認する
        yield return new WaitWhile(() => {
            return plyGroundCheck.isSky;
        });

        m_PlayerControler.Bind(gameObject, false);
        trasitionManager.FadeIn();

        // On the first entry into the stage only, waits until the background title animation is
        // halfway through (normalizedTime 0.5).
        if (sequenceManager.firstInStage) {
            uiManager.AnimatorBg.Play("title", 0, 0.0f);
            yield return new WaitWhile(() => {
                return uiManager.AnimatorBg.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f;
            });
        }

        m_EyeAnimator.speed = 1.0f;

        rabianChandelier.m_SeereAnimator.Play("rabiane", 0, 0.0f);
        // Play takes effect on the next frame, so this frame is skipped before reading state info;
        // otherwise the previous state's normalizedTime would be checked.
        yield return null;
        yield return new WaitWhile(() => {
            return rabianChandelier.m_SeereAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
        });
        // Disables the platform while the chandelier plays "dead" and the player is placed again,
        // then re-enables it only once the player is grounded.
        rabianChandelier.m_ColliderGround.enabled = false;
        rabianChandelier.m_SeereAnimator.Play("dead", 0, 0.0f);

        m_PlayerControler.transform.position = m_TrsInitPosition.position;
        m_PlayerControler.Bind_Release();
        //NOTE:ここはStageManagerの処理との兼ね合いでcorutinにせざるを得なかったヨ！
        yield return null;

        plyDelegate.delegated = false;

        //Playerが地面についている事を確認する
        yield return new WaitWhile(() => {
            return plyGroundCheck.isSky;
        });
        rabianChandelier.m_ColliderGround.enabled = true;

        m_UIManager.UiLabine.ResumeSprite();

        // Setting the flag last makes later entries take ExecFlagEndStartEvent.
        Finder.GetManager<DataManager>().StageHash.SetBool(HashConst.StageBoolConst.ID.END_BOSS_EVENT_4, true);
    }

    /// <summary>
    /// 既にボス戦を終えた後の初期化イベント
    /// </summary>
    /// <returns></returns>
    private IEnumerator ExecFlagEndStartEvent() {
        // Short opening: it jumps the "op" and "dead" animations to their end (normalizedTime
        // 1.0), leaving the scene as the full event ends, then fades in.
        m_PlayerControler.ResumeParameter();
        GroundChecker plyGroundCheck = m_PlayerControler.GetComponent<GroundChecker>();
        Chandelier rabianChandelier = m_ChandelierArray[3];
        rabianChandelier.m_ColliderGround.enabled = false;
        m_PlayerControler.transform.position = m_TrsInitPosition.position;

        //Playerが地面についている事を確認する
        yield return null;
        yield return new WaitWhile(() => {
            return plyGroundCheck.isSky;
        });

        m_EyeAnimator.Play("op", 0, 1.0f);
        rabianChandelier.m_SeereAnimator.Play("dead", 0, 1.0f);
        rabianChandelier.m_ColliderGround.enabled = true;

        TransitionManager trasitionManager = Finder.GetManager<TransitionManager>();

        trasitionManager.FadeIn();

        // Skips a frame so the fade has begun before isPlayingAnimation is polled.
        yield return null;
        yield return new WaitWhile(() => {
            return trasitionManager.isPlayingAnimation;
        });
    }

    private IEnumerator ExecZombieBattle() {
        // Sets the behaviour-tree parameter, then waits until every zombie under m_ZombiesRefs is
        // gone.
        m_Stage.paramsControler.UpdateBool("disapear_zombie", "true");

        yield return new WaitWhile(() => {
            return m_ZombiesRefs.childCount > 0;
        });
    }

    private IEnumerator ExecMashroomBattle() {
        m_MashroomParent.Play("wake");
        yield return null;
        yield return new WaitWhile(() => {
            return m_MashroomParent.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
        });

        // Hides the parent's sprite and activates the real mushroom. Because of Unity's overloaded
        // equality, m_Mashroom reads as null after being destroyed, and that ends the wait.
        m_MashroomParent.GetComponent<SpriteRenderer>().enabled = false;
        m_Mashroom.gameObject.SetActive(true);

        yield return new WaitWhile(() => {
            return m_Mashroom != null;
        });

    }

    private IEnumerator ExecSpiderBattle() {
        Chandelier chandelier = m_ChandelierArray[2];
        Animator spiderAnimator = chandelier.m_SeereAnimator;
        spiderAnimator.Play("grow", 0, 0.0f);
        yield return null;
        yield return new WaitWhile(() => {
            return spiderAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
        });
        // The spider battle starts only after the chandelier's "grow" animation finishes; the step
        // ends once the spider object is destroyed.
        m_Spider.StartBattle();

        yield return new WaitWhile(() => {
            return m_Spider != null;
        });
    }

    #region 蜘蛛の矢が当たらなようにするためのコールバック
    /// <summary>
    /// Returns true to ignore the hit when the given transform is above y = 0.7 or the collider
    /// belongs to any chandelier. Example: y = 1.0 gives true for any collider; y = 0 with a
    /// chandelier ground collider also gives true; anything else gives false.
    /// </summary>
    public bool IgnoreArrowEvent(Transform inTrans, Collider2D collider) {
        if (inTrans.position.y > 0.7f) {
            return true;
        }

        for (int i = 0; i < m_ChandelierArray.Length; i++) {
            Chandelier chandelier = m_ChandelierArray[i];
            if (collider == chandelier.m_ColliderGround) {
                return true;
            }
            if (collider == chandelier.m_ColliderDefault) {
                return true;
            }
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Ends as soon as the "parasite_shoot" animation completes and its chandelier visual is
    /// destroyed; nothing here waits on an enemy.
    /// </summary>
    private IEnumerator ExecVillagerParasiteBattle() {
        Chandelier chandelier = m_ChandelierArray[1];
        Animator animator = chandelier.m_SeereAnimator;
        animator.Play("parasite_shoot");
        yield return null;
        yield return new WaitWhile(() => {
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
        });
        Destroy(animator.gameObject);
    }

    private IEnumerator ExecMiddleSlugBattle() {

        // Destroys every chandelier visual except index 0, which is still used to fire slugs.
        for (int i = 0; i < m_ChandelierArray.Length; i++) {
            if (i != 0) {
                Chandelier _chandelier = m_ChandelierArray[i];
                if (_chandelier.m_SeereAnimator != null) {
                    Destroy(_chandelier.m_SeereAnimator.gameObject);
                }
            }
        }

        Destroy(m_ZombiesRefs.gameObject);

        Chandelier chandelier = m_ChandelierArray[0];

        // Waits m_SlugInterval before each spawn except the first. With 3 slugs and a 2 s interval
        // that gives two waits, plus one "slug_shoot" animation length per slug.
        for (int i = 0; i < m_SlugObjArray.Length; i++) {
            //徐々に出現させる
            if (i != 0) {
                yield return new WaitForSeconds(m_SlugInterval); ;
            }

            chandelier.m_SeereAnimator.Play("slug_shoot");
            GameObject currentSlugObj = m_SlugObjArray[i];
            currentSlugObj.SetActive(true);
            Slug currentSlug = currentSlugObj.GetComponentInChildren<Slug>();
            currentSlug.Setup();
            currentSlug.GetComponent<DirectionHandler>().Right();
            currentSlug.SpawnJump();
            
            yield return null;
            yield return new WaitWhile(() => {
                return chandelier.m_SeereAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
            });
            // Returns the launcher to its idle state between shots so the next Play restarts
            // "slug_shoot".
            chandelier.m_SeereAnimator.Play("wait_born");
        }

        // After the last slug, plays "dead" and then waits for the slugs rather than for the
        // animation alone.
        chandelier.m_SeereAnimator.Play("dead");
        yield return null;
        yield return new WaitWhile(() => {
            return chandelier.m_SeereAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
        });


        yield return new WaitWhile(() => {
            return _CheckChildCound(m_MiddleSlugParentTrs);
        });
    }

    /// <summary>
    /// Returns whether any child is above y = -5 and destroys the children at or below it, so
    /// WaitWhile both polls and cleans up. nodeArray holds only the fallen ones; the rest stay
    /// null. Example: children at y 0 and -6 return true and destroy the -6 child. An empty parent
    /// returns false.
    /// </summary>
    private bool _CheckChildCound(Transform parentNode) {
        bool isExistValidNode = false;
        Transform[] nodeArray = new Transform[parentNode.childCount];
        for (int i = 0; i < parentNode.childCount; i++) {
            Transform currentTrans = parentNode.GetChild(i);
            if (currentTrans.transform.position.y > -5.0f) {
                isExistValidNode = true;
            } else {
                nodeArray[i] = currentTrans;
            }
        }

        for (int i = 0; i < nodeArray.Length; i++) {
            Transform currentTrans = nodeArray[i];
            if (currentTrans != null) {
                Destroy(currentTrans.gameObject);
            }
        }

        return isExistValidNode;
    }

    /// <summary>
    /// Clears leftovers of earlier steps. Unity's null check makes objects already destroyed read
    /// as null, so each Destroy is skipped for them.
    /// </summary>
    private IEnumerator ExecSmallSlugBattle() {
        for (int i = 0; i < m_ChandelierArray.Length; i++) {
            Chandelier _chandelier = m_ChandelierArray[i];
            if (_chandelier.m_SeereAnimator != null) {
                Destroy(_chandelier.m_SeereAnimator.gameObject);
            }
        }

        if (m_ZombiesRefs != null) {
            Destroy(m_ZombiesRefs.gameObject);
        }

        if (m_MiddleSlugParentTrs != null) {
            Destroy(m_MiddleSlugParentTrs.gameObject);
        }

        if (m_MashroomParent != null) {
            Destroy(m_MashroomParent.gameObject);
        }

        // Activates the small slugs, runs Setup before SetAwakeState on each, and waits until all
        // are destroyed or have fallen below y = -5.
        m_SmallSlugParentTrs.gameObject.SetActive(true);
        Slug_S[] slugSArray = m_SmallSlugParentTrs.GetComponentsInChildren<Slug_S>();
        foreach (Slug_S currentSlugS in slugSArray) {
            currentSlugS.Setup();
            currentSlugS.SetAwakeState();
        }

        yield return new WaitWhile(() => {
            return _CheckChildCound(m_SmallSlugParentTrs);
        });
    }

    /// <summary>
    /// Repeats the same guarded cleanup before the final fight.
    /// </summary>
    private IEnumerator ExecLastBattle() {
        for (int i = 0; i < m_ChandelierArray.Length; i++) {
            Chandelier _chandelier = m_ChandelierArray[i];
            if (_chandelier.m_SeereAnimator != null) {
                Destroy(_chandelier.m_SeereAnimator.gameObject);
            }
        }

        if (m_ZombiesRefs != null) {
            Destroy(m_ZombiesRefs.gameObject);
        }

        if (m_MiddleSlugParentTrs != null) {
            Destroy(m_MiddleSlugParentTrs.gameObject);
        }

        if (m_MashroomParent != null) {
            Destroy(m_MashroomParent.gameObject);
        }

        // The Eye object is activated and set up only after the "in" animation finishes; Setup
        // runs before StartBattle.
        m_EyeAnimator.Play("in");

        yield return null;
        yield return new WaitWhile(() => {
            return m_EyeAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
        });

        m_Eye.gameObject.SetActive(true);
        m_Eye.Setup();
        m_Eye.StartBattle();

        DeadAction deadAction = m_Eye.GetComponent<DeadAction>();
        // Waits on the eye's DeadAction flag rather than on its destruction.
        yield return new WaitUntil(() => {
            return deadAction.isDied;
        });

        // Fades the BGM over 2 seconds and waits the same 2 seconds before continuing.
        m_SoundManager.FadeOutBGM(2.0f);

        yield return new WaitForSeconds(2.0f);

        yield return new WaitWhile(() => {
            return m_EyeAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
        });

        SaveData saveData = Finder.GetManager<DataManager>().saveData;
        // Checked before ClearFinalBoss is set below, so MentionGallery is raised only on the
        // first clear.
        if (!saveData.IsFlag(FlagID.ClearFinalBoss)) {
            // 一番最初にクリアした時だけギャラリーがアンロックされた事にいさせる
            saveData.SetFlag(FlagID.MentionGallery, true);
        }

        saveData.SetFlag(FlagID.ClearFinalBoss, true);

        TransitionManager transitionManager = Finder.GetManager<TransitionManager>();
        // Overrides the fade-out duration for this transition only; ResetSpeed restores it before
        // the scene changes.
        transitionManager.uiTrasition.fadeOutTime = m_FadeOutTimeAllEnd;
        transitionManager.FadeOut();

        yield return null;
        yield return new WaitWhile(() => {
            return transitionManager.isPlayingAnimation;
        });
        transitionManager.uiTrasition.ResetSpeed();
        Finder.GetManager<SequenceManager>().ChangeScene("Ending", null);
    }

    /// <summary>
    /// Runs every frame; the null check covers frames before NotifyManagerSetupEnded assigns the
    /// player. Example: the player at y = -3 is moved to m_ErrorPosition.
    /// </summary>
    private void Update() {
        if (m_PlayerControler != null && m_PlayerControler.transform.position.y < -2.0f) {
            m_PlayerControler.transform.position = m_ErrorPosition.position;
        }
    }
}
