/*
 * Runs a turret enemy that waits, walks, shoots homing bullets and falls onto the player at close
 * range. It idles until the player touches m_MoveStartArea and then walks. The player entering the
 * shoot or close-attack area arms a random countdown, and when it runs out Update picks a close
 * attack, a shot or a return to waiting from where the player is. Each attack stops walking, plays
 * its animation to the end, rearms the countdown and walks on. Animation callbacks spawn the
 * bullet and swap colliders for the fall, and the enemy's own death or the player's death halts
 * everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// Slug_L型 雑魚敵（砲台系）
/// </summary>
public class Slug_L : EnemyBase
{
    /// <summary>
    /// PlayerDied has no case in _SetState, so entering it only stops coroutines and records the
    /// state.
    /// </summary>
    public enum State
    {
        Wait,   // 待機
        Move,   // 移動
        Shoot,  // 撃つ
        Attack, // 倒れて殴りつける

        PlayerDied,     // プレイヤーが死んだ
        Dead,           // 死んだ
    }

    [LabelText("移動開始範囲")]
    public Collider2D m_MoveStartArea;

    [LabelText("移動スピード")]
    public float m_MoveSpeed;

    /// <summary>
    /// x is the shortest and y the longest delay in seconds before an attack fires.
    /// </summary>
    [LabelText("攻撃エリアに入っていつ攻撃するか")]
    [MinMaxSlider(0f, 5f)]
    public Vector2 m_ThinkTime;

    [LabelText("攻撃エリア")]
    public Collider2D m_ShootArea;

    [LabelText("倒れ攻撃エリア")]
    public Collider2D m_AttackArea;
    
    /// <summary>
    /// Chance from 0 to 1 that a finished shot is followed at once by one more.
    /// </summary>
    [LabelText("2連続攻撃をする確率")]
    [MinMaxSlider(0f, 1f)]
    public float m_RateDouble;

    [LabelText("倒れ攻撃")]
    public Collider2D m_Attack;
    [LabelText("体（通常）")]
    public Collider2D m_Body;
    [LabelText("体（倒れ）")]
    public Collider2D m_BodyDown;

    [LabelText("弾の元")]
    public Slug_Bullet m_SlugBulletOriginal;
    [LabelText("弾の発射位置")]
    public Transform m_SlugShootPoint;
    [LabelText("初速")]
    public float m_ShootInitMag;
    [LabelText("オフセットY")]
    public float m_ShootOffsetY;

    State m_State;
    /// <summary>
    /// A negative value means no countdown; Update skips its timing while it stays below zero.
    /// </summary>
    float m_AttackTimer;
    /// <summary>
    /// Counts extra shots since the last rearm; the check in _Shot allows one, so at most two shots
    /// come in a row.
    /// </summary>
    int   m_AttackCount;

    /// <summary>
    /// イベント処理設定
    /// </summary>
    protected override void SetupAll()
    {
        int playerLayer = LayerMask.NameToLayer( "PlayerBody" );

        // 攻撃エリアに入ってタイマー更新
        m_ShootArea.OnTriggerEnter2DAsObservable()
            .Where( collider => ( collider.gameObject.layer == playerLayer ) )
            // 攻撃中は発生しない
            .Where( _ => ( m_State != State.Shoot ) )
            // 攻撃中は発生しない
            .Where( _ => ( m_State != State.Attack ) )
            .Subscribe( ( _ ) => 
            {
                _UpdateTimer();
            } );

        // 自分が死んだら停止
        m_DeadAction.isDiedUxProp
            .Where( isDead => isDead )
            .Subscribe( ( _ ) =>
            {
                _SetState( State.Dead );
            } );

        // 倒れ攻撃エリアに入ってタイマー更新
        m_AttackArea.OnTriggerEnter2DAsObservable()
            .Where( collider => ( collider.gameObject.layer == playerLayer ) )
            // 攻撃中は発生しない
            .Where( _ => ( m_State != State.Shoot ) )
            // 攻撃中は発生しない
            .Where( _ => ( m_State != State.Attack ) )
            .Subscribe( ( _ ) =>
            {
                _UpdateTimer();
            } );

        // プレイヤーが死んだら待機
        m_PlayerDeadAction.isDiedUxProp
            .Where( isDead => isDead )
            .Subscribe( ( _ ) =>
            {
                // Clearing the countdown keeps Update from launching an attack; Update also
                // returns while the player is dead.
                m_AttackTimer = -1f;
                _SetState( State.PlayerDied );
            } );

        // Starts with the countdown off and the standing colliders on before waiting for the
        // player.
        m_AttackTimer = -1f;
        _ResetCollider();
        _SetState( State.Wait );
    }

    void _ResetCollider()
    {
        m_Body.enabled = true;
        m_BodyDown.enabled = false;
        m_Attack.enabled = false;
        m_AttackArea.enabled = true;
        m_ShootArea.enabled = true;
    }

    public override void Update()
    {
        base.Update();

        // セットアップが完了していなければ実行しない
        if( !IsSetupComplete ) { return; }

        // タイマー作動中でなければ実行しない
        if( m_AttackTimer < 0f ) { return; }

        // プレイヤーが死んでいる場合は動かない
        if( m_PlayerDeadAction.isDied ) { return; }

        // タイマー更新
        m_AttackTimer -= Time.deltaTime;
        // After picking a state the countdown goes back to -1; _Shot only writes 0 after its first
        // yields, so a double shot is not overwritten here.
        if( m_AttackTimer <= 0f )
        {
            _SelectAttackState();
            m_AttackTimer = -1f;
        }
    }

    void _SetState( State inState )
    {
        // When called from inside a coroutine this ends that coroutine too, which is why every
        // coroutine calls _SetState as its last step.
        StopAllCoroutines();
        // On an inactive object it returns before storing the new state, so m_State keeps its old
        // value.
        if( !isActiveAndEnabled ) { return; }

        switch( inState )
        {
            case State.Wait:   //  待機
            StartCoroutine( _Wait() );
            break;
            
            case State.Move:    // 移動
            m_Animator.Play( "walk" );
            m_MoveAction.MoveUseDirection( m_MoveSpeed );
            break;

            case State.Shoot:   // 撃つ
            StartCoroutine( _Shot() );
            break;
 
            case State.Attack:  // 倒れて殴りつける
            StartCoroutine( _Attack() );
            break;

            case State.Dead:    // 死んだ
            // Freezes the current animation pose; the coroutines were already stopped above.
            m_Animator.speed = 0f;
            break;
        }

        m_State = inState;
    }

    void _SelectAttackState()
    {
        // The close area is checked first, so a player touching both areas gets the fall attack.
        if( m_AttackArea.IsTouching( m_PlayerBody ) )
        {
            _SetState( State.Attack );
            return;
        }

        if( m_ShootArea.IsTouching( m_PlayerBody ) )
        {
            _SetState( State.Shoot );
            return;
        }

        _SetState( State.Wait );
        return;
    }

    void _UpdateTimer()
    {
        if( m_AttackArea.IsTouching( m_PlayerBody ) || m_ShootArea.IsTouching( m_PlayerBody ) )
        {
            // Picks a float delay between the slider ends, e.g. (1, 3) might give 2.2 seconds; a
            // player outside both areas leaves the countdown and count unchanged.
            m_AttackTimer = UnityEngine.Random.Range( m_ThinkTime.x, m_ThinkTime.y );
            m_AttackCount = 0;
        }
    }

    /// <summary>
    /// 待機
    /// </summary>
    IEnumerator _Wait()
    {
        _ResetCollider();
        m_Animator.Play( "wait" );

        yield return new WaitUntil( () => 
        { 
            return m_MoveStartArea.IsTouching( m_PlayerBody );
        } );

        _SetState( State.Move );
    }

    /// <summary>
    /// 攻撃1
    /// </summary>
    IEnumerator _Shot()
    {
        m_Animator.Play( "shoot" );
        // Speed 0 holds the enemy in place while it shoots; Move restarts walking afterwards.
        m_MoveAction.MoveUseDirection( 0f );

        // Waits a frame so the Animator reports "shoot" before its normalizedTime is read.
        yield return null;
        yield return new WaitWhile( () => 
        { 
            return m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1f;
        } );

        // 2撃目を撃つ判定
        if( ( UnityEngine.Random.value < m_RateDouble ) && ( m_AttackCount < 1 ) )
        {
            m_AttackTimer = 0f;
            ++m_AttackCount;
        }
        else
        {
            // If the player has left both areas the countdown stays at -1 and the enemy just keeps
            // walking.
            _UpdateTimer();
        }
        
        _SetState( State.Move );
    }

    /// <summary>
    /// 攻撃2
    /// </summary>
    IEnumerator _Attack()
    {
        m_Animator.Play( "attack" );
        m_MoveAction.MoveUseDirection( 0f );

        yield return null;
        yield return new WaitWhile( () => 
        { 
            return m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1f;
        } );

        // Rearms only while the player is still inside one of the areas.
        _UpdateTimer();
        _SetState( State.Move );
    }

    /// <summary>
    /// アニメーションが参照する関数
    /// </summary>
    public void Slug_L_Shot()
    {
        // 死亡時は弾を発射しない
        if( m_DeadAction.isDied ) { return; }

        // The bullet is parented to this enemy's parent, so it does not follow the enemy's later
        // movement.
        var slugBulletClone = Instantiate( m_SlugBulletOriginal );
        slugBulletClone.transform.position = m_SlugShootPoint.position;
        slugBulletClone.transform.parent = transform.parent;

        // ステータスコピー
        slugBulletClone.m_InitMag = m_ShootInitMag;
        // The stats are copied before Setup, and the bullet's own Start reads them when it first
        // runs.
        slugBulletClone.m_ShootOffsetY = m_ShootOffsetY;
        
        slugBulletClone.GetComponentInChildren<Weapon>().SetOwner( GetComponent<WeaponOwner>() );
        slugBulletClone.Setup();
    }

    /// <summary>
    /// アニメーションが参照する関数
    /// </summary>
    public void Slug_L_Down()
    {
        // 判定変更
        m_Attack.enabled = true;
        // Swaps the standing body for the lying one and turns on the fall hit; Slug_L_Down_End or
        // the Wait state restore them.
        m_Body.enabled = false;
        m_BodyDown.enabled = true;
    }

    /// <summary>
    /// 判定を元に戻す
    /// </summary>
    public void Slug_L_Down_End()
    {
        // Also re-enables both trigger areas along with the standing body.
        _ResetCollider();
    }
}
