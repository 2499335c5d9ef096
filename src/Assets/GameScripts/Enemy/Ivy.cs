/*
 * An enemy that waits for a random time, then either attacks or walks toward the player. It breaks
 * off to react to damage, its own death or the player's death through reactive properties
 * subscribed in SetupAll. A player entering the attack area during Wait or Move triggers an
 * attack. With m_Zombie set it starts in a dormant Zombie pose and stays there until ZombieToIvy
 * is called. IvyStart reports false while the ivy is in either zombie state. Died is terminal:
 * _SetState ignores all later requests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class Ivy : EnemyBase
{
    /// <summary>
    /// x and y are the minimum and maximum of the random wait in seconds.
    /// </summary>
    [LabelText("待機時間")]
    public Vector2 m_WaitTime;
    [LabelText("移動時間"), MinMaxSlider(0, 5)]
    public Vector2 m_MoveTime;
    [LabelText("待機アニメ名")]
    public string m_WaitName;
    [LabelText("通常攻撃アニメ名")]
    public string m_AttackName;
    [LabelText("通常攻撃ダメージアニメ名")]
    public string m_DamageName;
    [LabelText("物理エリア")]
    public Collider2D m_AttackArea;
    /// <summary>
    /// A percentage. 30 gives 0.3 against Random.value, so roughly three out of ten damage
    /// recoveries end in an attack; 100 or more always attacks.
    /// </summary>
    [LabelText("攻撃後攻撃確率")]
    public float m_DamageEndAttackRate;
    [LabelText("移動スピード")]
    public float m_MoveSpeed;
    [LabelText("攻撃判定")]
    public Collider2D m_PysAttack;
    [LabelText("元ゾンビ")]
    public bool m_Zombie;

    public enum State
    {
        Wait,
        Move,
        Attack,
        Damage,
        Died,
        PlayerDead,
        Zombie,
        ZombieToIvy,
    }

    State m_State;


    public override void Awake()
    {
        base.Awake();
        // Plays the wait animation at Awake, before setup finishes and the first state is chosen.
        m_Animator.Play(m_WaitName); 
    }

    protected override void SetupAll()
    {
        base.SetupAll();

        // Each subscription reacts only when its property turns true.
        m_DamagedAction.isDamagedUxProp.Where(isDead => isDead).Subscribe(isDamaged => _SetState(State.Damage));
        m_DeadAction.isDiedUxProp.Where(isDead => isDead).Subscribe(isDead => _SetState(State.Died));
        m_PlayerDeadAction.isDiedUxProp.Where(isDead => isDead).Subscribe(_ => _SetState(State.PlayerDead));

        // The trigger only counts objects on PLAYER_LAYER, and it cannot interrupt Attack, Damage
        // or any zombie state.
        m_AttackArea.OnTriggerEnter2DAsObservable().Where(collider => collider.gameObject.layer == PLAYER_LAYER).Where(_ => m_State == State.Move || m_State == State.Wait).Subscribe(collider => _SetState(State.Attack));
        // The first state is set after the subscriptions exist, so events from then on are
        // handled.
        if (m_Zombie)
            _SetState(State.Zombie);
        else
            _SetState(State.Wait);
    }


    public override void Update()
    {
        base.Update();
        if (IsSetupComplete == false)
            return;

    }

    /// <summary>
    /// Plays "born" and then moves to Wait.
    /// </summary>
    public void ZombieToIvy()
    {
        _SetState(State.ZombieToIvy);
    }


    public bool IvyStart()
    {
        if (m_State == State.Zombie)
            return false;
        if (m_State == State.ZombieToIvy)
            return false;
        return true;
    }

    /// <summary>
    /// m_State is assigned before the coroutine starts, so the Died guard already applies during
    /// the dead animation.
    /// </summary>
    void _SetState(State inState)
    {
        if (m_State == State.Died)
            return;

        // Turns off a hit collider that an interrupted attack may have left enabled.
        DisablePhysAttack();

        StopAllCoroutines();
        m_State = inState;
        switch (inState)
        {
            case State.Wait:
                StartCoroutine(_Wait());
                break;
            case State.Move:
                StartCoroutine(_Walk());
                break;
            case State.Attack:
                StartCoroutine(_Attack());
                break;
            case State.Damage:
                StartCoroutine(_Damaged());
                break;
            case State.Died:
                StartCoroutine(_Died());
                break;
            case State.Zombie:
                StartCoroutine(_Zombie());
                break;
            case State.ZombieToIvy:
                StartCoroutine(_ZombieToIvy());
                break;
            // No coroutine is started here, so after StopAllCoroutines the ivy stays in its
            // current pose. A later damage or death event can still change the state.
            case State.PlayerDead:
                break;
        }
    }

    IEnumerator _Zombie()
    {
        m_Animator.Play("born_wait");
        yield break;
    }

    IEnumerator _ZombieToIvy()
    {
        m_Animator.Play("born");
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        _SetState(State.Wait);
    }

    IEnumerator _Wait()
    {
        m_Animator.Play("stand");
        m_MoveAction.Move(0);
        // Random.Range for floats can return either bound.
        yield return new WaitForSeconds(UnityEngine.Random.Range(m_WaitTime.x, m_WaitTime.y));
        // Turns to face the player, then attacks if the player is already inside the attack area
        // and walks otherwise.
        m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
        if (m_AttackArea.IsTouching(m_PlayerBody))
        {
            _SetState(State.Attack);
        }
        else
        {
            _SetState(State.Move);
        }
    }
    IEnumerator _Walk()
    {
        m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
        m_Animator.Play("walk", 0, 0f);
        // The walk time is used up by summing frame deltaTime. The walk ends early when
        // MoveUseDirection returns false.
        for (float time = UnityEngine.Random.Range(m_MoveTime.x, m_MoveTime.y); time > 0f; time -= Time.deltaTime)
        {
            if (m_MoveAction.MoveUseDirection(m_MoveSpeed) == false)
                break;
            yield return null;
        }

        _SetState(State.Wait);
    }

    IEnumerator _Attack()
    {
        m_Animator.Play(m_AttackName, 0, 0f);
        // Passes zero speed so the ivy does not keep sliding while the attack plays.
        m_MoveAction.MoveUseDirection(0);
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        _SetState(State.Wait);
    }

    IEnumerator _Damaged()
    {
        m_MoveAction.Move(0);
        m_Animator.Play("damage");
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        // After the animation ends, it keeps waiting for as long as the damaged flag stays set.
        yield return new WaitWhile(() => m_DamagedAction.isDamaged);
        if (UnityEngine.Random.value <= m_DamageEndAttackRate * 0.01f)
        {
            _SetState(State.Attack);
        }
        else
        {
            _SetState(State.Wait);
        }

    }


    

    IEnumerator _ToungueAttack()
    {
        m_MoveAction.Move(0);
        m_Animator.Play("attack");
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        _SetState(State.Wait);
    }

    IEnumerator _Died()
    {
        m_MoveAction.Move(0);
        m_Animator.Play("dead");
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        // The object is destroyed only after the full dead animation has played.
        Destroy(gameObject);
    }

    /// <summary>
    /// Every _SetState call switches this collider off again.
    /// </summary>
    public void EnablePhysAttack()
    {
        m_PysAttack.enabled = true;
    }

    public void DisablePhysAttack()
    {
        m_PysAttack.enabled = false;
    }
}
