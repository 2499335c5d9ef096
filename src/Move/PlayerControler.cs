/*
 * Reads input each frame and drives the player's movement, sitting, jumping, hammer and bow
 * components. It does nothing while input is not ready, while control is delegated to a script, or
 * while the game is paused. The Disable flags block single actions, and SetAllDisable sets all
 * five at once. It also fronts binding through BindedAction, visibility, and HP and stamina
 * refills, and it owns the current status effect, removing the old one before a new one is set up.
 */
using NORROVIO_Extension;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// プレイヤーの操作
/// 入力から移動、ジャンプ、ハンマー、弓、しゃがみの各動作を動かす
/// </summary>
[RequireComponent(typeof(MoveAction))]
[RequireComponent(typeof(JumpAction))]
[RequireComponent(typeof(BindedAction))]
[RequireComponent(typeof(DelegatableControl))]
public class PlayerControler : MonoBehaviour
{
    [SerializeField, LabelText("移動速度")]
    private float m_MoveSpeed = 3.0f;

    [SerializeField, LabelText("ジャンプ初速")]
    private float m_JumpSpeedInit = 6.0f;

    [SerializeField, LabelText("ジャンプ長押し時の加速")]
    private float m_JumpSpeedSustain = 4.0f;

    [LabelText("食べられる位置の判定")]
    public Collider2D m_EatingPoint;

    [SerializeField, LabelText("食べられるときの幅")]
    private float m_EatingWidth;

    private InputManager m_InputManager;
    private TimeManager m_TimeManager;
    private MoveAction m_MoveAction;
    private JumpAction m_JumpAction;
    private HammerAction m_HammerAction;
    private ShootAction m_ShootAction;
    private SitAction m_SitAction;
    private DelegatableControl m_DelegatableControl;
    private DirectionHandler m_DirectionHandler;
    private HP_Status m_HP_Status;
    private Stamina_Status m_StaminaStatus;
    private AttackTarget m_AttackTarget;
    private Animator m_Animator;
    private bool m_InputDirection;

    #region プロパティ

    public float moveSpeed
    {
        get { return m_MoveSpeed; }
    }

    public float jumpSpeedInit
    {
        get { return m_JumpSpeedInit; }
        set { m_JumpSpeedInit = value; }
    }

    public float jumpSpeedSustain
    {
        get { return m_JumpSpeedSustain; }
        set { m_JumpSpeedSustain = value; }
    }

    public float eatingWidth
    {
        get { return m_EatingWidth; }
    }

    /// <summary>
    /// The Animator is fetched on first use and cached.
    /// </summary>
    public Animator animator
    {
        get
        {
            if (m_Animator == null)
            {
                m_Animator = GetComponent<Animator>();
            }
            return m_Animator;
        }
    }

    public BindedAction bindedAction { get; private set; }

    /// <summary>
    /// False when no BindedAction was found.
    /// </summary>
    public bool isBinded
    {
        get { return bindedAction != null && bindedAction.isBinded; }
    }

    /// <summary>
    /// 付いている状態異常
    /// </summary>
    public AdditiveStatus additiveStatus { get; private set; }

    /// <summary>
    /// スクリプトに操作を委譲しているか
    /// </summary>
    public bool delegated
    {
        // Reading gives false without a DelegatableControl; the setter passes the value on, so
        // every observer of that component is notified.
        get { return m_DelegatableControl != null && m_DelegatableControl.delegated; }
        set { m_DelegatableControl.delegated = value; }
    }

    public bool DisableMove { get; set; }
    public bool DisableJump { get; set; }
    public bool DisableHammer { get; set; }
    public bool DisableShoot { get; set; }
    public bool DisableSit { get; set; }

    /// <summary>
    /// 向きを移動方向ではなく入力方向に合わせる
    /// </summary>
    public bool InputDirection
    {
        get
        {
            return m_InputDirection;
        }
        // Setting this true clears m_HandleDirection on the controller from
        // GetRigidbody2D_Controler, so facing follows input in Update instead; setting it false
        // restores that controller's handling.
        set
        {
            m_InputDirection = value;
            this.GetRigidbody2D_Controler().m_HandleDirection = !value;
        }
    }

    #endregion

    void Awake()
    {
        // MoveAction, JumpAction, BindedAction and DelegatableControl are required components,
        // while the hammer, bow, sit and direction components may be missing and are null-checked
        // in Update.
        m_MoveAction = GetComponent<MoveAction>();
        m_JumpAction = GetComponent<JumpAction>();
        m_HammerAction = GetComponent<HammerAction>();
        m_ShootAction = GetComponent<ShootAction>();
        m_SitAction = GetComponent<SitAction>();
        m_DelegatableControl = GetComponent<DelegatableControl>();
        m_DirectionHandler = GetComponent<DirectionHandler>();
        m_HP_Status = GetComponent<HP_Status>();
        m_StaminaStatus = GetComponent<Stamina_Status>();
        m_AttackTarget = GetComponent<AttackTarget>();
        bindedAction = GetComponent<BindedAction>();
    }

    void Update()
    {
        if (m_InputManager == null)
        {
            m_InputManager = Finder.GetManager<InputManager>();
            if (m_InputManager == null)
            {
                return;
            }
        }

        // A delegated player ignores input entirely, so a script can move it without interference.
        if (!m_InputManager.setupOk || delegated)
        {
            return;
        }

        // ポーズ中は操作しない
        if (m_TimeManager == null)
        {
            m_TimeManager = Finder.GetManager<TimeManager>();
        }

        if (m_TimeManager != null && m_TimeManager.isPause)
        {
            return;
        }

        var axis = m_InputManager.GetAxisRawVec();

        // 移動
        float speed = DisableMove ? 0f : axis.x * moveSpeed;
        // Move still runs when DisableMove is set, with speed 0, so movement is driven to zero
        // each frame rather than skipped. Facing changes only when Move reports success and
        // InputDirection is on, and zero input keeps the current facing.
        if (m_MoveAction.Move(speed) && InputDirection && m_DirectionHandler != null)
        {
            if (speed > 0f)
            {
                m_DirectionHandler.Right();
            }
            else if (speed < 0f)
            {
                m_DirectionHandler.Left();
            }
        }

        // しゃがみ
        if (!DisableSit && axis.y < 0f && m_SitAction != null)
        {
            // Sit is requested on every frame the vertical axis is below zero.
            m_SitAction.Sit();
        }

        // ジャンプ(押している間伸びる)
        if (!DisableJump && m_InputManager.GetButton(InputValue.Jump))
        {
            // Both jump speeds are passed on each held frame, and how they are applied is left to
            // JumpAction.
            m_JumpAction.Jump(jumpSpeedInit, jumpSpeedSustain);
        }

        // ハンマー
        if (!DisableHammer && m_InputManager.GetButtonDown(InputValue.Attack) && m_HammerAction != null)
        {
            // The hammer uses the press edge, so holding the button attacks only once.
            m_HammerAction.Attack();
        }

        // 弓(押している間引き絞り、離して撃つ)
        if (m_ShootAction != null)
        {
            // The bow is updated every frame, even when shooting is disabled; in that case it
            // receives a not-pressed input rather than no update at all.
            m_ShootAction.UpdateShootInput(!DisableShoot && m_InputManager.GetButton(InputValue.Shoot), axis);
        }
    }

    #region 拘束

    /// <summary>
    /// 拘束する
    /// </summary>
    /// <param name="binder">拘束するオブジェクト</param>
    /// <param name="offBody">拘束中は体の判定を切る</param>
    /// <returns>拘束できたか</returns>
    public bool Bind(GameObject binder, bool offBody = true)
    {
        return bindedAction.Bind(binder, offBody);
    }

    /// <summary>
    /// 拘束して、姿を見せる
    /// </summary>
    public bool BindVisible(GameObject binder, bool offBody = true)
    {
        // Renderers are shown even when binding fails.
        var isBind = Bind(binder, offBody);
        Visible(true);
        return isBind;
    }

    public void Bind_Release()
    {
        bindedAction.Release();
    }

    #endregion

    #region 状態

    public void SetPosition(Vector2 position)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public void Visible(bool isVisible)
    {
        // Renderers on inactive children are not included, since GetComponentsInChildren skips
        // them by default.
        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = isVisible;
        }
    }

    /// <summary>
    /// 状態変化(異常)のアニメーションにする
    /// </summary>
    public void SetAbnormal(bool isAbnormal)
    {
        animator.SetBool("abnormal", isAbnormal);
    }

    public void SetAllDisable(bool isDisable)
    {
        DisableMove = isDisable;
        DisableJump = isDisable;
        DisableHammer = isDisable;
        DisableShoot = isDisable;
        DisableSit = isDisable;
    }

    /// <summary>
    /// 弓を引いていたらやめる
    /// </summary>
    public void CheckShootCancel(bool anim)
    {
        if (m_ShootAction != null && m_ShootAction.isShooting)
        {
            m_ShootAction.CancelShoot(anim);
        }
    }

    public void SetStamina(int stamina)
    {
        m_StaminaStatus.stamina = stamina;
    }

    public void ResumeHP()
    {
        m_HP_Status.ResetHP();
    }

    public void ResumeStamina()
    {
        m_StaminaStatus.ResumeStamina();
    }

    /// <summary>
    /// HPとスタミナを戻す
    /// </summary>
    public void ResumeParameter()
    {
        ResumeHP();
        ResumeStamina();
    }

    #endregion

    #region 状態異常

    /// <summary>
    /// 状態異常を複製して付ける
    /// </summary>
    public void SetAdditiveStatus(AdditiveStatus status, WeaponOwner owner = null)
    {
        // The given status acts as a template, and the player gets its own instance.
        SetAdditiveStatusInstance(Instantiate(status), owner);
    }

    /// <summary>
    /// 状態異常をそのまま付ける(付いていた状態異常は外す)
    /// </summary>
    public void SetAdditiveStatusInstance(AdditiveStatus status, WeaponOwner owner = null)
    {
        // The old status is destroyed before the new one is set up, so at most one status is
        // attached at a time.
        RemoveStatus();
        status.Setup(m_AttackTarget, owner);
        additiveStatus = status;
    }

    /// <summary>
    /// 状態異常を外す
    /// 引数なしは今の状態異常を止める。引数ありは止まった状態異常を外す
    /// </summary>
    public void RemoveStatus(AdditiveStatus status = null)
    {
        if (additiveStatus == null)
        {
            return;
        }

        if (status == null)
        {
            // The field is cleared before DestroyStatus runs, so a call back into RemoveStatus
            // during destruction returns early.
            var current = additiveStatus;
            additiveStatus = null;
            current.DestroyStatus();
            return;
        }

        // With an argument, only the reference is dropped, and only if it is the current status;
        // the status object itself is not destroyed here.
        if (status == additiveStatus)
        {
            additiveStatus = null;
        }
    }

    #endregion
}
