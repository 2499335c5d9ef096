/*
 * Controls a spear enemy that thrusts at the player from a fixed battle position. It starts in
 * EventWait, invincible and with its post-death collider on. BattleStart begins a loop of Wait, a
 * random pause at the battle position, and Attack, a lunge to where the player stood followed by a
 * return. Damage knocks it back and brings it home, and death drops it to the ground. Every
 * transition goes through _SetState, which stops the running routine and switches both colliders
 * off first.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Collections;
using Sirenix.OdinInspector;

public class IronmaidenSpear : EnemyBase
{
    public enum State
    {
        EventWait,

        // Common
        Wait,
        Attack,
        Dead,
        Damage,
        PlayerDead,
    }

    [LabelText("戦闘開始位置")]
    public Transform m_GamePositionTransform;

    /// <summary>
    /// While set, each Wait is followed by another Wait instead of an attack.
    /// </summary>
    public bool StopNewAction { get; set; }

    // Attack
    [LabelText("攻撃開始前待機時間")]
    public float m_BeforeAttackTime;
    [LabelText("攻撃初速度")]
    public float m_InitSpeed;
    [LabelText("攻撃の加速度")]
    public float m_Accel;
    [LabelText("戻り始めるまでの待機時間")]
    public float m_BeforeBackTime;
    [LabelText("戻りの初速度")]
    public float m_InitSpeedBack;
    [LabelText("戻りの加速度")]
    public float m_AccelBack;
    [LabelText("戻ってから待機になるまでの時間")]
    public float m_BeforeWaitTime;
    [LabelText("攻撃間隔"), MinMaxSlider(0, 10)]
    public Vector2 m_Interval;


    // Knockback
    [LabelText("どんだけ吹き飛ぶか")]
    public float m_KnockBackDist;
    [LabelText("吹き飛び時間")]
    public float m_TimeKnockBack;
    [LabelText("吹き飛び角度")]
    public float m_KnockBackAngle;
    [LabelText("ノックバック速度")]
    public float m_InitSpeedKnockBack;


    // Dead
    [LabelText("死亡初速度")]
    public float m_DeadSpeed;
    [LabelText("死亡加速度")]
    public float m_DeadAccel;
    [LabelText("死亡時落下位置高さ修正")]
    public float m_OffsetDeadPosY;

    [LabelText("通常攻撃判定")]
    public Collider2D m_Attack;
    [LabelText("死亡後判定")]
    public Collider2D m_DeadEndAttack;

    Vector3 m_GamePosition;

    State m_State;

    protected override void SetupAll()
    {
        base.SetupAll();
        m_GamePosition = m_GamePositionTransform.position;
        m_DamagedAction.isDamagedUxProp
            .Where(isDamaged => isDamaged)
            .Where((_) => m_State != State.Dead)
            .Subscribe((_) => { _SetState(State.Damage); });

        m_DeadAction.isDiedUxProp
            .Where(isDead => isDead)
            .Subscribe((_) => { _SetState(State.Dead); });

        m_WeaponOwner.m_SubjectSendDamage
            .Where((_) => m_State != State.Dead)
            .Subscribe((weapon) =>
            {
                // Once damage is sent, the thrust collider goes off, so the rest of that thrust
                // cannot hit again. The next Attack re-enables it.
                m_Attack.enabled = false;
            });

        _SetState(State.EventWait);
    }

    public void BattleStart()
    {
        if (!IsSetupComplete) return;
        m_DamagedAction.programableInvincibble = false;
        _SetState(State.Wait);
    }

    void _SetState(State inState)
    {
        StopAllCoroutines();
        _ResetParameter();
        if (!isActiveAndEnabled)
        {
            return;
        }

        // _ イベント対策
        switch (inState)
        {
            case State.EventWait:
                // Runs after _ResetParameter, so this collider stays on through the event phase.
                m_DeadEndAttack.enabled = true;
                m_DamagedAction.programableInvincibble = true;
                break;
            case State.Wait:
                StartCoroutine(_Wait());
                break;
            case State.Attack:
                StartCoroutine(_Attack());
                break;
            case State.Damage:
                StartCoroutine(_Damage());
                break;
            case State.Dead:
                StartCoroutine(_Dead());
                break;
        }
        // Assigned after the routine starts, so anything a new routine does before its first yield
        // still sees the previous state.
        m_State = inState;
    }

    // damage
    IEnumerator _Damage()
    {
        m_Animator.Play("attack");
        m_DamagedAction.programableInvincibble = true;
        // Turns the right vector by m_KnockBackAngle and mirrors it when IsRight is false. At 30
        // degrees this gives about (0.87, 0.5), or (-0.87, 0.5) when mirrored.
        Vector3 knockbackDir = Quaternion.AngleAxis(m_KnockBackAngle, Vector3.forward) * Vector3.right;
        if (!CommonUtillity.IsRight(this.transform.position, m_PlayerControler.transform.position))
        {
            knockbackDir.x *= -1;
        }
        var toPosition = this.transform.position + knockbackDir * m_KnockBackDist;
        var fromPosition = this.transform.position;
        yield return StartCoroutine(AccMove(fromPosition, toPosition, m_InitSpeedKnockBack, 0f));
        this.transform.position = toPosition;
        yield return StartCoroutine(AccMove(toPosition, m_GamePosition, m_InitSpeedBack, m_AccelBack));
        m_DamagedAction.programableInvincibble = false;
        _SetState(State.Wait);
        yield return null;
    }

    // attack
    IEnumerator _Attack() {
        m_Animator.Play("attack");
        m_Attack.enabled = true;
        yield return new WaitForSeconds(m_BeforeAttackTime);
        // The player's position is sampled once, after the wind-up, so the lunge goes to where the
        // player was then.
        var toPosition = m_PlayerBody.transform.position;
        var fromPosition = this.transform.position;
        yield return StartCoroutine(AccMove(fromPosition, toPosition, m_InitSpeed, m_Accel));
        yield return new WaitForSeconds(m_BeforeBackTime);
        // Returns to the lunge's own start, and _Wait then snaps to m_GamePosition.
        yield return StartCoroutine(AccMove(toPosition, fromPosition, m_InitSpeedBack, m_AccelBack));
        yield return new WaitForSeconds(m_BeforeWaitTime);
        m_Attack.enabled = false;
        _SetState(State.Wait);
    }

    IEnumerator AccMove(Vector3 fromPosition, Vector3 toPosition, float speed, float acc)
    {
        Vector3 dir = toPosition - fromPosition;
        float dist = dir.magnitude;
        dir = dir.normalized;

        // Only the first component of DistToTime's result is used, as the move duration.
        var times = CommonUtillity.DistToTime(dist, speed, acc);
        float time = times.x;

        // _ 加速
        while (time > 0)
        {
            time -= Time.deltaTime;
            // Places the spear back from the target by the remaining distance. From 4 units away
            // at speed 2 with no acceleration, a 0.5 second frame leaves 3, one unit along the
            // line. Overshoot on the last frame is corrected by the snap after the loop.
            dist -= speed * Time.deltaTime;
            speed += Time.deltaTime * acc;
            this.transform.position = toPosition - dir * dist;
            yield return null;
        }
        this.transform.position = toPosition;
    }



    // wait
    IEnumerator _Wait()
    {
        m_Animator.Play("wait");
        this.transform.position = m_GamePosition;
        yield return new WaitForSeconds(Random.Range(m_Interval.x, m_Interval.y));
        if (StopNewAction)
        {
            _SetState(State.Wait);
        }
        else
        {
            _SetState(State.Attack);
        }
    }

    // dead
    public void StartDead()
    {
        // Ignored once the dead action reports death, since that already triggers Dead.
        if (m_DeadAction.isDied) return;
        _SetState(State.Dead);
    }

    IEnumerator _Dead()
    {
        // Probes 5 units down on the Ground layer. With no hit, the point is zero and the target
        // height becomes m_OffsetDeadPosY.
        var info = Physics2D.Linecast(this.transform.position, this.transform.position - Vector3.up * 5, 1 << LayerMask.NameToLayer("Ground"));
        var toPosition = this.transform.position.x * Vector3.right + (info.point.y + m_OffsetDeadPosY) * Vector3.up;
        yield return StartCoroutine(AccMove(this.transform.position, toPosition, m_DeadSpeed, m_DeadAccel));

        m_Animator.Play("dead");

        // After landing it stays invincible and switches on the post-death collider.
        m_DamagedAction.programableInvincibble = true;
        m_DeadEndAttack.enabled = true;
    }

    // _ 死んでもなにかしてくる

    // _ ------------------------------
    void _ResetParameter()
    {
        m_Attack.enabled = false;
        m_DeadEndAttack.enabled = false;
    }

}
