/*
 * Puts the target player into a slowed, restricted state while attached. Start disables hammer,
 * jump, shoot and sit, registers a movement-rate callback under statusName, turns off
 * MoveAnimation and the status damage animation, and then drives the Animator directly. Two UniRx
 * subscriptions keep the animation in step: movement changes switch between the move and wait
 * states, and the damaged flag plays the damaged state or falls back to the movement state.
 * DestroyStatus undoes each of these changes before the base class removes the status.
 */
using System;
using NORROVIO_Extension;
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;

public class FarmStatus : AdditiveStatus
{
    public float m_SlowScaleMove;

    private PlayerControler m_PlayerControler;
    private MoveAction m_MoveAction;
    private MoveAnimation m_MoveAnimation;
    private Animator m_PlayerAnimator;
    private DamagedAnimation m_DamagedAnimation;
    private DamagedAction m_DamagedAction;

    public string m_WaitAnimStateName;
    public string m_MoveAnimStateName;
    public string m_DamagedAnimStateName;

    public override bool EnableAttach(AttackTarget inAttackTarget)
    {
        return true;
    }

    public override void Start()
    {
        base.Start();

        m_PlayerControler = target.GetComponent<PlayerControler>();
        m_MoveAction = target.GetComponent<MoveAction>();
        m_MoveAnimation = target.GetComponent<MoveAnimation>();
        m_DamagedAnimation = target.GetComponent<DamagedAnimation>();
        m_DamagedAction = target.GetComponent<DamagedAction>();

        m_PlayerControler.DisableHammer = true;
        m_PlayerControler.DisableJump = true;
        m_PlayerControler.DisableShoot = true;
        m_PlayerControler.DisableSit = true;

        // The lambda reads m_SlowScaleMove each time it is called, so later changes to the field
        // affect the rate until UnsetRate runs in DestroyStatus.
        m_MoveAction.TrySetRate(statusName, () => m_SlowScaleMove);

        m_MoveAnimation.enabled = false;
        m_DamagedAnimation.IsDisableDamageFromStatus = true;

        m_PlayerAnimator = m_PlayerControler.GetComponent<Animator>();
        // Scales the rigidbody controller's minimum size by the slow factor. With m_SlowScaleMove
        // 0.5 this gives 0.05, and DestroyStatus sets it back to 0.1.
        m_PlayerControler.GetRigidbody2D_Controler().minSize = 0.1f * m_SlowScaleMove;

        // Plays the state that matches the current movement flag before any change notification
        // arrives.
        UpdateMoveAnimation(m_MoveAction.IsMovingLocal);

        // アニメーション再生.
        m_MoveAction.OnMovingChange.Subscribe(UpdateMoveAnimation).AddTo(gameObject);
        // AddTo(gameObject) disposes both subscriptions when this status object is destroyed, so
        // they stop together with DestroyStatus.
        m_DamagedAction.isDamagedUxProp.Subscribe(UpdateDamagedAnimation).AddTo(gameObject);
    }

    private void UpdateMoveAnimation(bool isMoving)
    {
        m_PlayerAnimator.Play(isMoving ? m_MoveAnimStateName : m_WaitAnimStateName, 0, 0.0f);
    }

    private void UpdateDamagedAnimation(bool isDamaged)
    {
        if (isDamaged)
        {
            m_PlayerAnimator.Play(m_DamagedAnimStateName, 0, 0.0f);
        }
        else
        {
            UpdateMoveAnimation(m_MoveAction.IsMovingLocal);
        }
    }

    private void Update()
    {

    }

    public override void DestroyStatus()
    {
        m_PlayerControler.DisableHammer = false;
        m_PlayerControler.DisableJump = false;
        m_PlayerControler.DisableShoot = false;
        m_PlayerControler.DisableSit = false;

        m_MoveAction.UnsetRate(statusName);

        m_MoveAnimation.enabled = true;
        m_DamagedAnimation.IsDisableDamageFromStatus = false;

        m_PlayerControler.GetRigidbody2D_Controler().minSize = 0.1f;

        base.DestroyStatus();
    }
}
