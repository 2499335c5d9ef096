/*
 * Moves a homing projectile toward the player and ends it on contact or death. Start finds the
 * player's body collider, aims at it with speed m_InitMag and records whether that first shot went
 * left or right. Each Update, once setup is complete and while in Shoot, it moves the bullet and
 * turns it toward the player only while the player stays inside a cone of m_LimitAngle around that
 * side. A trigger contact on a listed layer switches to Spred, which plays a burst animation and
 * then destroys the bullet. Dying instead spawns a supply arrow and switches to Break.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

/// <summary>
/// スラッグ（砲台系）（弾）
/// </summary>
public class Slug_Bullet : EnemyBase
{
    /// <summary>
    /// Only Shoot lets Update move the bullet and lets trigger contacts start the burst; the other
    /// two states leave the bullet still.
    /// </summary>
    public enum State
    {
        Shoot,  // 撃ち出し
        Spred,  // 爆発
        Break   // 銃にダメージ与えて消滅
    }

    [LabelText("初速")]
    public float  m_InitMag;
    [LabelText( "オフセットY")]
    public float  m_ShootOffsetY;
    public Collider2D m_DamageCollider;
    
    [LabelText( "アイテム")]
    public SupplyArrow m_SupplyArrow;
    [LabelText( "アイテム発生場所")]
    public Transform   m_SupplyPosition;
    [LabelText( "アイテム速度")]
    public Vector2 m_VelocitySupply;
    [LabelText( "限界角度")]
    public float   m_LimitAngle;

    /// <summary>
    /// Start looks up the first object with this tag, so a scene without it makes the following
    /// GetComponent call fail.
    /// </summary>
    const  string PARTNER_TAG = "Player";

    // 速度
    Vector3 velocity    = Vector3.zero;
    /// <summary>
    /// Bitmask with one bit per layer index, built in Start and tested against each trigger
    /// contact.
    /// </summary>
    int     m_ActionLayer;
    State   m_State;

    // 発射方向
    float m_DirectionValue;

    void Start()
    {
        // 自分の機体と プレイヤーの機体を取得
        m_PlayerControler = GameObject.FindGameObjectWithTag( PARTNER_TAG ).GetComponent<PlayerControler>();
        m_PlayerBody      = m_PlayerControler.transform.Find( "body" ).GetComponent<Collider2D>();

        // 初速度設定
        GetBulletToPlayer();
        // The length is always m_InitMag, e.g. an offset of (-3, 4) normalizes to (-0.6, 0.8) and
        // with m_InitMag 5 gives (-3, 4) per second.
        velocity = GetBulletToPlayer().normalized * m_InitMag;
        // Fixed for the bullet's life; Update measures the homing cone around this horizontal
        // side, not around the current velocity.
        m_DirectionValue = ( velocity.x >= 0f ) ? 1f : -1f;

        // 反応する障害物
        m_ActionLayer |= 1 << LayerMask.NameToLayer( "Ground" );
        // With layers 8, 9 and 10 the mask becomes 0b111_0000_0000, and a contact on layer 9 gives
        // (1 << 9) & mask > 0.
        m_ActionLayer |= 1 << LayerMask.NameToLayer( "PlayerBody" );
        m_ActionLayer |= 1 << LayerMask.NameToLayer( "EatingPoint" );
    }

    /// <summary>
    /// イベント処理設定
    /// </summary>
    protected override void SetupAll()
    {
        // ダメージ与えるとき
        m_DamageCollider.OnTriggerEnter2DAsObservable()
            // 反応するレイヤーを限定
            .Where( collider => ( ( 1 << collider.gameObject.layer ) & m_ActionLayer ) > 0 )
            // 撃ち出し状態
            .Where( ( _ ) => ( m_State == State.Shoot ) )
            // 爆発状態に移行
            .Subscribe( ( collider ) => 
            {
                // Spred disables the damage collider, and the state filter above drops any contact
                // already queued in the same frame.
                _SetState( State.Spred );
            } );

        // 自分が死んだら
        m_DeadAction.isDiedUxProp
            .Where( isDead => isDead )
            .Subscribe( ( _ ) =>
            {
                // The arrow is made before the state change because Break stops all coroutines,
                // including a burst already under way.
                _CreateArrow();
                _SetState( State.Break );
            } );

        // 撃ち出し状態に設定
        _SetState( State.Shoot );
    }

    void _SetState( State inState )
    {
        // Clears a running _Burst so it cannot destroy the bullet after a later state change.
        StopAllCoroutines();
        m_State = inState;

        switch( inState )
        {
            case State.Shoot:   //  撃ち出し
            break;

            case State.Spred:   //  爆発
            StartCoroutine( _Burst() );
            break;

            case State.Break:   //  銃にダメージ与えて消滅
            break;

        }
    }

    void _CreateArrow()
    {
        var arrow = Instantiate( m_SupplyArrow );
        arrow.transform.position = m_SupplyPosition.position;
        arrow.transform.parent = transform.parent;
        arrow.GetComponent<Rigidbody2D>().velocity = m_VelocitySupply;
        
        // 進行方向に回転
        if( velocity.x > 0f )
        {
            // Mirrors the arrow only for rightward travel; leftward travel keeps the prefab's
            // scale.
            arrow.transform.localScale = new Vector3( -1f, 1f, 1f );
        }
    }

    IEnumerator _Burst()
    {
        m_Animator.Play( "spred" );
        m_DamageCollider.enabled = false;

        // One frame passes so the Animator reports the new "spred" state; otherwise the old
        // state's normalizedTime could already be 1 and end the wait at once.
        yield return null;
        yield return new WaitWhile( () => 
        { 
            return m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1f;
        } );

        Destroy( gameObject );
    }


    public override void Update()
    {
        base.Update();

        // セットアップが完了していなければ実行しない
        if( !IsSetupComplete ) { return; }

        // 撃ち出しでなければ実行しない
        if( m_State != State.Shoot ) { return; }

        // プレイヤーが発射の角度に入っていたら発射にする
        Vector3 dirBulletToPlayer = GetBulletToPlayer().normalized;
        // Compares the cosine of the angle to the player against the cosine of the limit, e.g.
        // m_LimitAngle 30 gives about 0.866, so a player 45 degrees off (dot about 0.707) is not
        // followed.
        if( Vector3.Dot( dirBulletToPlayer, m_DirectionValue * Vector3.right )
            >= Mathf.Cos( m_LimitAngle * Mathf.Deg2Rad ) )
        {
            // Turns the whole velocity onto the player direction in one frame while keeping its
            // length, so inside the cone the bullet aims straight at the target every frame.
            velocity = Quaternion.FromToRotation( velocity.normalized, dirBulletToPlayer ) * velocity;
        }

        // 移動実行
        transform.position += velocity * Time.deltaTime;
    }

    /// <summary>
    /// プレイヤーの体位置への方向ベクトルを返す関数
    /// </summary>
    Vector3 GetBulletToPlayer()
    {
        // Aims at a point m_ShootOffsetY above the body collider's transform rather than at the
        // body itself.
        Vector3 vecBulletToPlayer = m_PlayerBody.transform.position + Vector3.up * m_ShootOffsetY - transform.position;
        return vecBulletToPlayer;
    }
}
