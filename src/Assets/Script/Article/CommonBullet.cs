/*
 * Acts as a bullet-like enemy that waits in Shoot state until its damage collider enters a trigger
 * on the Ground, PlayerBody or EatingPoint layer. The first hit that passes the filters switches
 * it to Spred, which plays the burst animation and destroys the object when that animation ends.
 * If the dead action fires, it drops a supply arrow and moves to Break instead. Start records the
 * spawn velocity and builds the layer mask, and Update removes the object once a positive lifetime
 * runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;

public class CommonBullet : EnemyBase
{
    public enum State
    {
        Shoot,
        Spred,
        Break,
    }

    // ぶつかったら消滅する　-1で永続的に存在
    [LabelText("生存時間")]
    public float m_LifeTime = -1;

    [LabelText("破裂アニメーション名")]
    public string m_AnimationName;

    public Collider2D m_DamageCollider;

    [LabelText("アイテム")]
    public SupplyArrow m_SupplyArrow;

    [LabelText("アイテム発生場所")]
    public Transform m_SupplyPosition;

    [LabelText("アイテム速度")]
    public Vector2 m_VelocitySupply;

    [LabelText("地面とは判定しない")]
    public bool m_IgnoreGroundHit;
    [LabelText("ぶつかったら止まる")]
    public bool m_IsBurstAttach;

    //　方向
    private Vector3 velocity = Vector3.zero;

    /// <summary>
    /// Bit mask of layers that can trigger the burst, built in Start; a layer with index 8 adds 1
    /// &lt;&lt; 8 = 256.
    /// </summary>
    int m_ActionLayer = 0;

    State m_State;

    float m_LifeTimer;

    float m_DirectionValue;

    /// <summary>
    /// 攻撃処理行わない条件の追加デリゲート(引数 : 自分のトランスフォーム　相手のコライダー)
    /// </summary>
    public System.Func<Transform, Collider2D, bool> isIgnoreEvent;

    private void Start()
    {
        // プレイヤーのオブジェクト
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();

        // Read once at Start, so later changes in speed or direction do not change how the dropped
        // arrow faces.
        velocity = GetComponent<Rigidbody2D>().velocity;
        m_DirectionValue = velocity.x >= 0 ? 1 : -1;

        if (m_IgnoreGroundHit == false)
        {
            m_ActionLayer |= 1 << LayerMask.NameToLayer("Ground");
        }
        m_ActionLayer |= 1 << LayerMask.NameToLayer("PlayerBody");
        m_ActionLayer |= 1 << LayerMask.NameToLayer("EatingPoint");
    }

    protected override void SetupAll()
    {
        // 攻撃処理
        m_DamageCollider.OnTriggerEnter2DAsObservable()
            .Where(collider =>
            {
                // Shift binds tighter than &, so this tests whether the collider's layer bit is
                // set in the mask.
                return (1 << collider.gameObject.layer & m_ActionLayer) > 0;
            })
            .Where(collider =>
            {
                // With no delegate every hit counts; a delegate that returns true cancels this
                // hit.
                return isIgnoreEvent == null ? true : isIgnoreEvent(transform, collider) == false;
            })
            .Where(_ => m_State == State.Shoot)
            .Subscribe(collider =>
            {
                _SetState(State.Spred);
            });

        // 当たってきたら消滅
        if (m_DeadAction != null)
        {
            m_DeadAction.isDiedUxProp
                .Where(isDead => isDead == true)
                .Subscribe(_ =>
                {
                    _CreateArrow();
                    _SetState(State.Break);
                });
        }

        // With the default of -1 the timer still counts down below zero, but Update's m_LifeTime >
        // 0 check keeps the object alive.
        m_LifeTimer = m_LifeTime;

        _SetState(State.Shoot);
    }

    // ステート設定
    void _SetState(State inState)
    {
        // Cancels a running _Burst first, so entering Break stops the pending Destroy from the
        // burst.
        StopAllCoroutines();

        m_State = inState;
        switch (inState)
        {
            case State.Shoot:
                break;
            case State.Spred:
                StartCoroutine(_Burst());
                break;
            case State.Break:
                break;
        }
    }

    void _CreateArrow()
    {
        // 矢を生成
        var arrow = Instantiate(m_SupplyArrow);
        arrow.transform.position = m_SupplyPosition.position;
        arrow.transform.parent = transform.parent;
        arrow.GetComponent<Rigidbody2D>().velocity = m_VelocitySupply;
        // 左用に反対にする
        if (velocity.x > 0)
        {
            // Flips the arrow when the bullet was moving right; a spawn velocity of exactly zero
            // keeps the default scale.
            arrow.transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    IEnumerator _Burst()
    {
        // 指定アニメーション
        m_Animator.Play(m_AnimationName, 0, 0f);
        // 空中で止まる
        if(m_IsBurstAttach)
        {
            // 移動不可、停止
            m_RigidbodyControler.mode = Rigidbody2D_Controler.Mode.Fly;
            m_RigidbodyControler._rigidbody2D.gravityScale = 0;
            m_RigidbodyControler._rigidbody2D.velocity = Vector2.zero;
        }
        m_DamageCollider.enabled = false;
        // Waits one frame so the state info read below reflects the animation just started by
        // Play.
        yield return null;

        // normalizedTime reaches 1 when one full pass of the burst animation has played.
        yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

        // 破裂時消滅
        Destroy(gameObject);
    }

    public override void Update()
    {
        base.Update();
        if(IsSetupComplete == false)
        {
            return;
        }
        // 生存時間を超えているなら消滅
        m_LifeTimer -= Time.deltaTime;
        // With m_LifeTime = 2 the object is destroyed on the first frame after about 2 seconds of
        // updates that run once setup is complete.
        if (m_LifeTime > 0 && m_LifeTimer < 0)
        {
            Destroy(gameObject);
        }
    }
}
