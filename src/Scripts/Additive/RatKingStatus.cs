/*
 * Runs a thrown-and-pinned sequence on the player as a small state machine in Update. Start hands
 * control away from the player, plays the thrown animation and enters Fall. Landing plays the down
 * animation and starts a GachaGachaSystem. When that system reports Success, stand_normal plays
 * and the status either ends at once or waits m_ResumeWait in Recovering. Any damage ends the
 * status early through the isDamagedUxProp subscription. DestroyStatus restores the animations and
 * the control flag, and each path that calls it also sets Idle so Update does nothing more.
 */
using UnityEngine;
using UniRx;
using Sirenix.Utilities;
using Sirenix.OdinInspector;

public class RatKingStatus : AdditiveStatus
{
    /// <summary>
    /// 状態
    /// </summary>
    public enum State {
        Idle,       // 無
        Fall,       // 落下中
        Down,       // 着地.ガチャガチャ中
        Recovering, // ガチャガチャ終了.行動可能になるまで待機.
    }

    [LabelText("ガチャガチャパラメータ")]
    public GachaGachaSystem.Data m_HoldData;

    [LabelText("投げられている間")]
    public string m_PlayAnimNameThrown = "thrown";
    [LabelText("着地後")]
    public string m_PlayAnimNameThrownDown = "thrown_down";

    [LabelText("復帰後の硬直時間")]
    public float m_ResumeWait = 0.5f;

    /// <summary>
    /// Stays Idle until Start sets Fall. Idle is also the end state after DestroyStatus.
    /// </summary>
    private State m_State;

    /// <summary>
    /// Seconds spent in Recovering. It is reset to zero on entering that state.
    /// </summary>
    private float m_Timer;

    private PlayerControler m_PlayerControler;
    private Animator m_PlayerAnimator;
    private MoveAnimation m_MoveAnimation;
    private PinchAnimation m_PinchAnimation;
    private DamagedAnimation m_DamagedAnimation;
    private DamagedAction m_DamagedAction;
    private GroundChecker m_GroundChecker;
    private GachaGachaSystem m_GachaGacha;

    public override bool EnableAttach(AttackTarget inAttackTarget)
    {
        return true;
    }

    public override void Start()
    {
        base.Start();

        m_PlayerControler = target.GetComponent<PlayerControler>();
        m_PlayerAnimator = m_PlayerControler.GetComponent<Animator>();
        m_MoveAnimation = target.GetComponent<MoveAnimation>();
        m_DamagedAnimation = target.GetComponent<DamagedAnimation>();
        m_PinchAnimation = target.GetComponent<PinchAnimation>();
        m_GroundChecker = target.GetComponent<GroundChecker>();
        m_DamagedAction = target.GetComponent<DamagedAction>();

        m_DamagedAnimation.IsDisableDamageFromStatus = true;

        m_MoveAnimation.enabled = false;
        m_PinchAnimation.enabled = false;

        // Set for the whole duration of the status and cleared in DestroyStatus.
        m_PlayerControler.delegated = true;

        m_PlayerAnimator.Play(m_PlayAnimNameThrown, 0, 0.0f);

        // ダメージを受けたらQTEが終わる.
        m_DamagedAction.isDamagedUxProp.Where(isDamaged => isDamaged)
                                       .Subscribe(_ =>
                                       {
                                           // The Where filter passes only true values, so the
                                           // damaged flag turning false does not end the status.
                                           DestroyStatus();
                                           m_State = State.Idle;
                                       }
                                       ).AddTo(gameObject);

        m_State = State.Fall;
    }

    private void Update()
    {
        switch (m_State)
        {
            case State.Fall:
                if (m_GroundChecker.isGround)
                {
                    m_PlayerAnimator.Play(m_PlayAnimNameThrownDown, 0, 0.0f);
                    // A new GachaGachaSystem is made from m_HoldData on each landing, so its
                    // progress starts fresh.
                    m_GachaGacha = new GachaGachaSystem(m_HoldData);
                    m_State = State.Down;
                }
                break;

            case State.Down:
                var ret = m_GachaGacha.Update();
                if (ret == GachaGachaSystem.TypeStatus.Success)
                {
                    // With m_ResumeWait at 0 or less, the status ends in the same frame. With the
                    // default 0.5, it stays in Recovering for about half a second after
                    // stand_normal plays.
                    if (m_ResumeWait <= 0)
                    {
                        m_PlayerAnimator.Play("stand_normal");

                        DestroyStatus();
                        m_State = State.Idle;
                    }
                    else
                    {
                        m_PlayerAnimator.Play("stand_normal");
                        m_Timer = 0.0f;
                        m_State = State.Recovering;
                    }
                }
                break;

            case State.Recovering:
                m_Timer += Time.deltaTime;

                if (m_Timer >= m_ResumeWait)
                {
                    DestroyStatus();
                    m_State = State.Idle;
                }
                break;
        }
    }

    public override void DestroyStatus()
    {
        // Unity's Destroy takes effect at the end of the frame, so the lines below still run after
        // the base call.
        base.DestroyStatus();

        m_PlayerControler.delegated = false;

        m_DamagedAnimation.IsDisableDamageFromStatus = false;

        m_MoveAnimation.enabled = true;
        m_PinchAnimation.enabled = true;

        m_GachaGacha = null;
    }
}
