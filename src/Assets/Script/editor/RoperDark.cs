/*
 * Runs a stationary enemy that grabs the player, driven entirely from Update. While the player's
 * body touches the occurrence area it plays "attack" once per contact. When the body touches the
 * bind area, it binds the player at its own position, plays "hold_start" and then "hold_loop", and
 * creates a new GachaGachaSystem from m_GachaGachaData. While the player is bound, that system is
 * updated each frame. On Success the player is released, each release weapon damages one side, and
 * the enemy goes back to "wait". m_isAttacking and m_isBind keep these animations and setups from
 * restarting every frame.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class RoperDark : EnemyBase
{
    [LabelText("RoperDarkが攻撃を発生させる領域")]
    public Collider2D m_OccurrenceArea = null;
    [LabelText("拘束処理をする場所")]
    public Collider2D m_BindArea = null;
    [LabelText("拘束時のデータ")]
    public GachaGachaSystem.Data m_GachaGachaData;
    [LabelText("解放されるときにプレイヤーが受けるダメージ")]
    public Weapon m_PlayerReceiveAttackWhenReleased = null;
    [LabelText("解放されるときに自分が受けるダメージ")]
    public Weapon m_EnemyReceiveAttackWhenReleased = null;

    /// <summary>
    /// Shows the threshold in the inspector, and reads 0 between binds because the system is null
    /// then.
    /// </summary>
    [ShowInInspector]
    private float _gachaCountThreshold
    {
        get
        {
            if(m_GachaGachaSystem == null)
            {
                return 0;
            }
            return m_GachaGachaSystem._countThreshold;
        }
    }

    bool m_isAttacking = false;
    bool m_isBind = false;
    
    // ガチャギミック
    public GachaGachaSystem m_GachaGachaSystem = null;

    public override void Awake()
    {
        base.Awake();
        m_Animator.Play("wait");
    }

    protected override void SetupAll()
    {
    }

    public override void Update()
    {
        base.Update();
        if (IsSetupComplete == false)
        {
            return;
        }

        // アニメーション１サイクルなら再生
        if (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            // Runs before the damage check, so attack → wait and hold_start → hold_loop still
            // happen while damaged.
            _AnimationPlayed1Cycle();
        }
        // 攻撃を受けているなら食事処理を無効に
        if (m_DamagedAction.isDamaged == true)
        {
            // This return also skips the bound block below, so escape progress is not updated on
            // damaged frames.
            return;
        }

        // 攻撃発生区域にプレイヤーが触れたか
        if (m_OccurrenceArea.IsTouching(m_PlayerBody))
        {
            _PlayerContactedToOccurrenceArea();
        }
        else
        {
            // Clearing the flag on exit lets the next contact play "attack" again.
            m_isAttacking = false;
        }

        // プレイヤーがRoperDarkの食べている領域の内部にいるか
        if (m_BindArea.IsTouching(m_PlayerBody))
        {
            _WithInRestraintArea();
        }

        // プレイヤーを拘束状態の時の処理
        if(m_isBind == true)
        {
            // ガチャを終えた判定
            if (m_GachaGachaSystem.Update() == GachaGachaSystem.TypeStatus.Success)
            {
                _FinishedRestraintState();
            }
        }
    }

    // プレイヤーが攻撃発生区域に触れたときの処理
    void _PlayerContactedToOccurrenceArea()
    {
        
        // No new attack while the player is held, and only one Play per contact.
        if(m_isBind == false && m_isAttacking == false)
        {
            // 捕食処理
            m_Animator.Play("attack");
            m_isAttacking = true;
        }
        
    }

    // アニメーションが終了したときの処理
    void _AnimationPlayed1Cycle()
    {
        // ガチャが終了していないかつ攻撃アニメーションが再生された場合
        if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("attack"))
        {
            m_Animator.Play("wait");
        }

        // 拘束開始アニメーションが再生された場合
        if(m_Animator.GetCurrentAnimatorStateInfo(0).IsName("hold_start"))
        {
            m_Animator.Play("hold_loop");
        }
    }
    
    // 拘束領域に辿り着いたときの処理
    void _WithInRestraintArea()
    {
        // Contact with the bind area persists across frames, so this guard keeps the bind setup
        // and the system from being recreated.
        if (m_isBind == false)
        {
            // 固まるアニメーション再生
            m_Animator.Play("hold_start");
            // プレイヤーを拘束しているOB
            m_PlayerControler.Bind(gameObject, false);
            // プレイヤーをこの位置に固定
            m_PlayerControler.SetPosition(transform.position);


            // ガチャガチャスタート
            m_GachaGachaSystem = new GachaGachaSystem(m_GachaGachaData);

            m_isAttacking = false;
            m_isBind = true;
        }
    }

    // 拘束処理が終わったときの処理
    void _FinishedRestraintState()
    {
        // Cleared first, so the inspector threshold reads 0 after release.
        m_GachaGachaSystem = null;

        m_PlayerControler.Bind_Release();
        m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), m_PlayerReceiveAttackWhenReleased, 1f, null);
        m_DamageManager.CalcDamage(GetComponent<AttackTarget>(), m_EnemyReceiveAttackWhenReleased, 1f, null);
        m_Animator.Play("wait");

        // If the player still touches the bind area on the next frame, the bind starts again at
        // once.
        m_isAttacking = false;
        m_isBind = false;
    }
}
