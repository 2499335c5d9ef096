/*
 * Runs the weak point that BabyDan spawns during Down. It plays an appearance animation, idles,
 * and reacts to each hit with a short invincible damage animation. Update counts down ResumeTime,
 * which the owner sets before Setup. When the countdown reaches zero outside Damaged, Dead and
 * Resume, and the player is alive, the weak point retracts, emits subjectWeekpointResumeEnd and
 * destroys itself. Its death emits subjectWeekpointDeadEnd instead.
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class BabyDan_WeekPoint : EnemyBase
{
    public enum State
    {
        Appearance,
        Wait,
        Damaged,
        Dead,
        Resume,
    }

    public Subject<bool> subjectWeekpointDeadEnd     = new Subject<bool>();
    public Subject<bool> subjectWeekpointResumeEnd = new Subject<bool>();

    public float ResumeTime { get; set; }

    private State m_State;

    public override void Awake()
    {
        base.Awake();
    }

    protected override void SetupAll()
    {
        base.SetupAll();

        m_DamagedAction.isDamagedUxProp
        .Subscribe(isDamaged =>
        {
            if (isDamaged) _SetState(State.Damaged);
        });

        GetComponent<DeadAction>()
        .isDiedUxProp
        .Subscribe(isDead =>
        {
            if (isDead) _SetState(State.Dead);
        });

        _SetState(State.Appearance);
    }
    
    public override void Update()
    {
        base.Update();
        // Decremented every frame, even while damaged, so hits do not extend how long the weak
        // point stays out.
        ResumeTime -= Time.deltaTime;
        if (m_State == State.Resume) return;
        if (m_State == State.Damaged) return;
        if (m_State == State.Dead) return;
        if (m_PlayerDeadAction.isDied) return;
        if (ResumeTime <= 0f)
        {
            _SetState(State.Resume);
        }
    }
    
    /// <summary>
    /// Unlike BabyDan, running coroutines are not stopped here. m_State is written after the
    /// switch, so subscribers to the Dead subject still see the previous state during OnNext.
    /// </summary>
    private void _SetState(State inState)
    {
        switch (inState)
        {
            case State.Appearance:
                StartCoroutine(_Appearance());
                break;
            case State.Wait:
                m_Animator.Play("wait", 0, 0f);
                break;
            case State.Damaged:
                StartCoroutine(_Damaged());
                break;
            case State.Dead:
                subjectWeekpointDeadEnd.OnNext(true);
                break;
            case State.Resume:
                StartCoroutine(_Resume());
                break;
        }

        m_State = inState;
    }

    private IEnumerator _Appearance()
    {
        m_Animator.Play("appearance", 0, 0f);
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        _SetState(State.Wait);
    }

    private IEnumerator _Damaged()
    {
        // While the damage animation plays, further hits are not taken.
        m_DamagedAction.programableInvincibble = true;
        m_Animator.Play("damage", 0, 0f);
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        m_DamagedAction.programableInvincibble = false;
        _SetState(State.Wait);
    }

    private IEnumerator _Resume()
    {
        m_Animator.Play("appearance_back", 0, 0f);
        yield return null;
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        // The sprite is hidden before the owner is notified, and the object is then destroyed.
        GetComponent<SpriteRenderer>().enabled = false;
        subjectWeekpointResumeEnd.OnNext(true);
        Destroy(gameObject);
    }
}
