/*
 * Slows the target's movement with a rate registered under statusName, blocks hammer, jump and
 * shoot, and empties stamina in Start. DestroyStatus lifts the blocks and removes the rate, but
 * leaves stamina as it is.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class CageStatus : AdditiveStatus
{
    [LabelText("移動速度")]
    public float m_SlowScaleMove;

    private PlayerControler m_PlayerControler;
    private MoveAction      m_MoveAction;

    public override bool EnableAttach(AttackTarget inAttackTarget)
    {
        return true;
    }

    // Addtiveが付与された際に呼び出される.
    public override void Start()
    {
        base.Start();

        m_PlayerControler = target.GetComponent<PlayerControler>();
        m_MoveAction = target.GetComponent<MoveAction>();

        // このステータス付与中はハンマー、ジャンプ、撃つを禁止.
        m_PlayerControler.DisableHammer = true;
        m_PlayerControler.DisableJump = true;
        m_PlayerControler.DisableShoot = true;

        // 最初に処理の追加を要求して、
        m_MoveAction.TrySetRate(statusName, () => m_SlowScaleMove);

        // Runs once on attach. Stamina is not touched again when the status ends.
        m_PlayerControler.SetStamina(0);
    }

    private void Update()
    {

    }

    // Addtiveが破棄される際に呼ばれる.
    public override void DestroyStatus()
    {
        m_PlayerControler.DisableHammer = false;
        m_PlayerControler.DisableJump = false;
        m_PlayerControler.DisableShoot = false;

        m_MoveAction.UnsetRate(statusName);

        base.DestroyStatus();
    }
}
