/*
 * Base for enemies: Awake caches the player's and this object's components and the physics layers,
 * while setup that needs scene managers waits until the sequence reaches its game state. Update
 * polls SequenceManager for that state and NotifyManagerSetupEnded offers a direct path; Setup
 * runs at most once, fetches the managers, calls the SetupAll hook and only then sets
 * IsSetupComplete. It also holds coroutines subclasses run: timed movement, the grab-and-struggle
 * hold and the victory sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class EnemyBase : MonoBehaviour
        , ISequenceObserver
{
    /// <summary>
    /// Settings for CommonHold: m_LoopHoldAnimName and m_BindPlyPos are always used; m_FirstAttack,
    /// when set, damages the player as the grab lands, and m_HoldReleseWeapon damages the player
    /// when the struggle ends unless manualRelease is set.
    /// </summary>
    [System.Serializable]
    public class HoldData
    {
        [Sirenix.OdinInspector.BoxGroup("ガチャガチャ挙動")]
        public GachaGachaSystem.Data m_HoldData;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("再生対象")]
        [Tooltip("何も入れなければこのコンポーネント自体")]
        public Animator m_TargetAnimator;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("ホールド開始")]
        [Tooltip("何も入れなければ無視します")]
        public string m_StartHoldAnimName;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("ホールド中")]
        public string m_LoopHoldAnimName;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("抜けられたとき")]
        [Tooltip("何も入れなければ無視します")]
        public string m_HoldRelaseAnimName;
        [Sirenix.OdinInspector.BoxGroup("アニメーション")]
        [Sirenix.OdinInspector.LabelText("抜けられ終わってステートを戻すとき")]
        [Tooltip("何も入れなければ無視します")]
        public string m_WaitAnimName;
        [Sirenix.OdinInspector.BoxGroup("ダメージ")]
        public Weapon m_HoldReleseWeapon;
        [Sirenix.OdinInspector.BoxGroup("ダメージ")]
        public Weapon m_FirstAttack;
        [Sirenix.OdinInspector.BoxGroup("その他")]
        [Sirenix.OdinInspector.LabelText("拘束中基準位置")]
        [Tooltip("拘束されている間、プレイヤーはこの位置にいるようになります")]
        public Transform m_BindPlyPos;
    }

    [Sirenix.OdinInspector.LabelText("自動ソートオフ")]
    public bool m_IgnoreAutoEnemySort;
    [Sirenix.OdinInspector.LabelText("制動カリングオフ")]
    public bool m_IgnoreAutoEnemyDCulling;

    /// <summary>
    /// Backs IsSetupComplete; as a reactive property it lets observers react when setup finishes.
    /// </summary>
    public ReactiveProperty<bool> isSetupCompleteProp = new();

    protected DamageManager m_DamageManager;
    protected EnemyManager m_EnemyManager;
    protected SequenceManager m_SequenceManager;
    protected DataManager m_DataManager;
    protected DamagedAction m_DamagedAction;
    protected DirectionHandler m_DirectionHandler;
    protected PlayerControler m_PlayerControler;
    protected Collider2D m_PlayerBody;
    protected DamagedAction m_PlayerDamagedAction;
    protected KnockBackAction m_PlayerKnockBack;
    protected Animator m_Animator;
    protected GroundChecker m_GroundChecker;
    protected Rigidbody2D_Controler m_RigidbodyControler;
    protected DeadAction m_PlayerDeadAction;
    protected BindedAction m_PlayerBindedAction;
    protected DeadAction m_DeadAction;
    protected WeaponOwner m_WeaponOwner;
    protected MoveAction m_MoveAction;
    protected AreaMover m_AreaMover;

    protected GachaGachaSystem CommonGachaGachaSystem
    {
        get; private set;
    }

    protected int PLAYER_LAYER
    {
        get; private set;
    }

    /// <summary>
    /// Bit mask of the Ground and GlideGround layers; for example layers 8 and 9 give
    /// (1&lt;&lt;8)|(1&lt;&lt;9) = 768.
    /// </summary>
    protected int GROUND_LAYER_MASK
    {
        get; private set;
    }

    public bool IsSetupComplete
    {
        get => this.isSetupCompleteProp.Value;
        set => this.isSetupCompleteProp.Value = value;
    }

    public virtual void Awake()
    {
        // Awake throws unless an object tagged Player exists with a child named body.
        this.m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        this.m_PlayerBody = this.m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();
        this.m_PlayerDamagedAction = this.m_PlayerControler.GetComponent<DamagedAction>();
        this.m_PlayerDeadAction = this.m_PlayerControler.GetComponent<DeadAction>();
        this.m_PlayerBindedAction = this.m_PlayerControler.GetComponent<BindedAction>();
        this.m_PlayerKnockBack = this.m_PlayerControler.GetComponent<KnockBackAction>();
        this.m_DeadAction = this.GetComponent<DeadAction>();
        this.m_DamagedAction = this.GetComponent<DamagedAction>();
        this.m_DirectionHandler = this.GetComponent<DirectionHandler>();
        this.m_GroundChecker = this.GetComponent<GroundChecker>();
        this.m_RigidbodyControler = this.GetComponent<Rigidbody2D_Controler>();
        this.m_WeaponOwner = this.GetComponent<WeaponOwner>();
        this.m_MoveAction = this.GetComponent<MoveAction>();
        this.m_AreaMover = this.GetComponent<AreaMover>();

        this.PLAYER_LAYER = LayerMask.NameToLayer("PlayerBody");
        this.GROUND_LAYER_MASK = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("GlideGround"));

        this.SetAnimator();
    }

    public void OnDisable()
    {

    }

    protected virtual void SetAnimator()
    {
        this.m_Animator = this.GetComponent<Animator>();
    }

    public void NotifyManagerSetupEnded()
    {
        this.Setup();
    }

    /// <summary>
    /// Runs once: repeat calls return early, and an inactive object returns without marking setup
    /// done, so a later call can retry.
    /// </summary>
    public void Setup()
    {
        if (this.IsSetupComplete)
        {
            return;
        }
        if (!this.isActiveAndEnabled)
        {
            return;
        }
        this.m_DamageManager = Finder.GetManager<DamageManager>();
        this.m_EnemyManager = Finder.GetManager<EnemyManager>();
        this.m_SequenceManager = Finder.GetManager<SequenceManager>();
        this.m_DataManager = Finder.GetManager<DataManager>();

        this.SetAnimator();

        this.SetupAll();
        // Set after SetupAll, so code that checks the flag never runs before subclass setup has
        // finished.
        this.IsSetupComplete = true;
    }

    /// <summary>
    /// Does nothing once set up; until then it polls each frame for the game state, fetching
    /// SequenceManager while the reference is null.
    /// </summary>
    public virtual void Update()
    {
        if (this.IsSetupComplete)
        {
            return;
        }
        if (this.m_SequenceManager == null) this.m_SequenceManager = Finder.GetManager<SequenceManager>();
        if (this.m_SequenceManager != null && this.m_SequenceManager.isStateGame)
        {
            this.Setup();
        }
    }

    /// <summary>
    /// Activates or deactivates every descendant object, inactive ones included, whose layer is
    /// EnemyBody. It walks components, so an object with several components is set more than once
    /// to the same value.
    /// </summary>
    protected void SetEnableBody(bool isEnable)
    {
        int bodyLayer = LayerMask.NameToLayer("EnemyBody");
        foreach (var child in this.GetComponentsInChildren<Component>(true))
        {
            if (child.gameObject.layer == bodyLayer)
            {
                child.gameObject.SetActive(isEnable);
            }
        }
    }

    /// <summary>
    /// Moves at speed each frame until time seconds of frame time have passed; for example time 1
    /// at 60 frames per second lasts about 60 frames. It ends at once when time is zero or less,
    /// and early when MoveUseDirection returns false.
    /// </summary>
    protected IEnumerator CommonMove(float time, float speed)
    {
        float timer = 0f;
        while (timer < time)
        {
            if (!this.m_MoveAction.MoveUseDirection(speed))
            {
                yield break;
            }

            timer += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Binds the player, pins them to bindPos each frame while the GachaGachaSystem struggle runs,
    /// then deals release damage, frees them and plays the release and wait clips. offBody goes to
    /// Bind and offCollisionFunc to the player's knockback on release; manualRelease stops right
    /// after the struggle with no damage or release, and inverseRelease flips facing first.
    /// </summary>
    protected IEnumerator CommonHold(HoldData data, System.Func<KnockBackAction, bool> offCollisionFunc = null, bool offBody = true, bool manualRelease = false, bool inverseRelease = false)
    {
        var waitAnimName = data.m_WaitAnimName;
        var startHoldAnimName = data.m_StartHoldAnimName;
        var holdAnimNameLoop = data.m_LoopHoldAnimName;
        var bindPos = data.m_BindPlyPos;
        var holdData = data.m_HoldData;
        var releaseWeapon = data.m_HoldReleseWeapon;
        var releaseDamageAnimName = data.m_HoldRelaseAnimName;
        var animator = data.m_TargetAnimator;
        if (animator == null)
        {
            animator = this.m_Animator;
        }

        // 拘束開始
        if (!this.m_PlayerControler.Bind(gameObject, offBody))
        {
            // If Bind refuses, the sequence ends before anything else changes.
            yield break;
        }
        // プレイヤー見た目拘束開始
        this.m_PlayerControler.SetPosition((Vector2)bindPos.position);

        // 抜け判定開始
        this.CommonGachaGachaSystem = new GachaGachaSystem(holdData);

        // The struggle object stays in CommonGachaGachaSystem for the whole hold and is cleared on
        // each exit after the struggle loop; the enemy's own movement, if it has a MoveAction, is
        // stopped.
        this.m_MoveAction?.MoveUseDirection(0f);

        // 拘束ダメージ
        if (data.m_FirstAttack != null)
        {
            this.m_DamageManager.CalcDamage(this.m_PlayerControler.GetComponent<AttackTarget>(), data.m_FirstAttack);
        }

        // The first hit can kill the player; then the routine ends here without starting the
        // struggle.
        if (this.m_PlayerDeadAction.isDied)
        {
            yield break;
        }

        // 拘束開始アニメーション
        if (!string.IsNullOrEmpty(startHoldAnimName))
        {
            animator.Play(startHoldAnimName);
            yield return null;
            yield return new WaitWhile(
                () => (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            );
        }
        animator.Play(holdAnimNameLoop);
        yield return null;

        // 抜け判定終了待ち
        while (this.CommonGachaGachaSystem.Update() == GachaGachaSystem.TypeStatus.Running)
        {
            // Re-pinned every frame so the player stays at the bind point while struggling.
            this.m_PlayerControler.SetPosition((Vector2)bindPos.position);
            yield return null;
        }
        // 抜け判定終了
        if (this.m_PlayerDeadAction.isDied)
        {
            this.CommonGachaGachaSystem = null;
            yield break;
        }
        if (manualRelease)
        {
            this.CommonGachaGachaSystem = null;
            yield break;
        }

        if (inverseRelease && this.m_DirectionHandler != null)
        {
            this.m_DirectionHandler.Inverse();
        }

        this.m_DamageManager.CalcDamage(this.m_PlayerControler.GetComponent<AttackTarget>(), releaseWeapon);
        this.m_PlayerControler.SetPosition((Vector2)bindPos.position);
        this.m_PlayerControler.Bind_Release();
        if (offCollisionFunc != null)
        {
            this.m_PlayerKnockBack.SetOffBody(offCollisionFunc, this.gameObject);
        }

        if (!string.IsNullOrEmpty(releaseDamageAnimName))
        {
            animator.Play(releaseDamageAnimName);
            yield return null;
            yield return new WaitWhile(
                () => (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            );
        }
        if (!string.IsNullOrEmpty(waitAnimName))
        {
            animator.Play(waitAnimName);
        }
        this.CommonGachaGachaSystem = null;
    }

    /// <summary>
    /// Victory sequence: makes the player invincible, plays the clear clip and fades out the BGM,
    /// waits for the clip plus three seconds, marks the player's DelegatableControl as delegated
    /// and stops its movement, waits until it is grounded, plays its victory clip, then saves
    /// flagID as set and loads the Home scene.
    /// </summary>
    protected IEnumerator CommonClear(Animator inAnimator, string name, FlagID flagID)
    {
        this.m_PlayerDamagedAction.programableInvincibble = true;
        inAnimator.Play(name, 0, 0f);
        Finder.GetManager<SoundManager>().FadeOutBGM(2f);

        yield return null;
        yield return new WaitWhile(
            () => (inAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        );
        yield return new WaitForSeconds(3f);

        this.m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
        this.m_PlayerControler.GetComponent<MoveAction>().Move(0f);

        yield return new WaitUntil(
            () => (this.m_PlayerControler.GetComponent<GroundChecker>().isGround)
        );

        Animator playerAnimator = this.m_PlayerControler.GetComponent<Animator>();
        playerAnimator.Play("ra_victory");
        yield return null;
        yield return new WaitWhile(
            () => (playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        );

        Finder.GetManager<DataManager>().saveData.SetFlag(flagID, true);
        Finder.GetManager<SequenceManager>().ChangeScene("Home");
    }

    /// <summary>
    /// Subclass hook called once from Setup after the managers are fetched.
    /// </summary>
    protected virtual void SetupAll()
    {

    }
};
