/*
 * Caches the combat components on the same GameObject once in Awake, so other battle code can
 * reach them from one place; any of them may be null. A target counts as the player only when it
 * has a PlayerControler, and a target without a DeadAction never reports itself as dead.
 */
using UnityEngine;

public class AttackTarget : MonoBehaviour
{
    public DamagedAction damagedAction { get; private set; }
    public HP_Status hpStatus { get; private set; }
    public DeadAction deadAction { get; private set; }
    public PlayerControler playerControler { get; private set; }
    public EnemyBase enemyBase { get; private set; }

    public bool isPlayer { get { return playerControler != null; } }

    public bool isDied { get { if(deadAction == null) { return false; } return deadAction.isDied; } }

    private void Awake()
    {
        damagedAction = GetComponent<DamagedAction>();
        hpStatus = GetComponent<HP_Status>();
        deadAction = GetComponent<DeadAction>();
        enemyBase = GetComponent<EnemyBase>();
        playerControler = GetComponent<PlayerControler>();
    }
}
