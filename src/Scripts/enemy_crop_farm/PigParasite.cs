/*
 * Runs a pig enemy that walks toward the player, shoots a parasite and crawls in to hold the
 * player. Update chooses states only in Wait and Walk, based on which nested area touches the
 * player body. Subscriptions handle the rest: an animation event launches the parasite during
 * Shot, and a bind by a VillagerParasite triggers HoldMove. HoldMove crawls until the hold area
 * touches a player who is not invincible, which leads to Hold, or until the player stays behind
 * it, which leads back to Wait. Hold removes the binding parasite and runs CommonHold, and death
 * freezes the body.
 */
using UniRx;
using UniRx.Triggers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;


namespace Enemy.Farm
{
	/// <summary>
	///  豚寄生
	/// </summary>
	// |-----------------------------------------------------------------------
	///  Area2D間構成
	/// 
	///  FindPlayer  | Parasite |  Hold  |    
	///  Hold        | Parasite | Player |      
	/// 
	///  足：
	///  4 Foot : Enemy.| FindPlayer |2 Foot.| Parasite | Hold | Player |
	///  2 Foot : Enemy | Hold |_____Player _        
	///  
	///  足（汚穢）：
	///  4 Foot : Enemy.| FindPlayer |2 Foot.| Parasite | Hold | Player |
	///  2 Foot : Enemy | Hold |_____Player _        
	///  
	// |-----------------------------------------------------------------------
	public class PigParasite : EnemyBase
	{
		enum State
		{
			Wait,		//!< 待機
			Walk,		//!< プレイヤーに近づく
			Shot,		//!< 寄生
			HoldMove,	//!< 移動確保
			Hold,		//!< 確保
			Dead,		//!< 死亡
		}


		[BoxGroup( "コリジョン" ), LabelText( "移動開始エリア" )]
		public Collider2D	m_FindPlayerArea;	//!< プレイヤーを発見するエリア
		[BoxGroup( "コリジョン" ), LabelText( "寄生体射出開始エリア" )]
		public Collider2D	m_ShotParasiteArea;	//!< 射出エリア
		[BoxGroup( "コリジョン" ), LabelText( "ホールド移動エリア" )]
		public Collider2D	m_HoldMoveArea;		//!< ホールド移動エリア
		[BoxGroup( "コリジョン" ), LabelText( "ホールドエリア" )]
		public Collider2D	m_HoldArea;			//!< ホールド発生エリア
		[BoxGroup( "被ダメ判定" ), LabelText( "四本足時" )]
		public Collider2D	m_4FootCol;			//!< 足4本時
		[BoxGroup( "被ダメ判定" ), LabelText( "二本足時" )]
		public Collider2D	m_2FootCol;			//!< 足2本時

		// Animation /////////////
		[BoxGroup( "アニメーション" ), LabelText( "待機" )]
		public string m_WaitStateName;			//!< [CACHE] 待機
		[BoxGroup( "アニメーション" ), LabelText( "歩行" )]
		public string m_WalkStateName;			//!< [CACHE] 歩行
		[BoxGroup( "アニメーション" ), LabelText( "寄生体発射" )]
		public string m_ShotStateName;			//!< [CACHE] 寄生体発射
		[BoxGroup( "アニメーション" ), LabelText( "拘束移動示唆" )]
		public string m_HoldMoveInitStateName;	//!< [CACHE] 拘束移動近づく
		[BoxGroup( "アニメーション" ), LabelText( "拘束移動" )]
		public string m_HoldMoveStateName;	//!< [CACHE] 拘束移動状態
		[BoxGroup( "アニメーション" ), LabelText( "拘束移動示唆(逆)" )]
		public string m_HoldMoveInitInvStateName;	//!< [CACHE] 拘束表情の逆再生
		[BoxGroup( "移動スピード" ), LabelText( "歩き" )]
		public float	m_WalkSpeed;		//!< [CACHE] 歩きスピード
		[BoxGroup( "移動スピード" ), LabelText( "拘束移動" )]
		public float	m_HoleMoveSpeed;	//!< [CACHE] 拘束移動時の速さ
		[BoxGroup( "インターバル" ), LabelText( "Shot" )]
		public float	m_ShotInterval;		//!< [CACHE] 射出インターバル
		[BoxGroup( "寄生体" ), LabelText( "本体参照" )]
		public VillagerParasite m_VillagerParasite;	//!< [CACHE] 寄生体本体
		[BoxGroup( "寄生体" ), LabelText( "射出固定時間" )]
		public float	m_ParasiteTime;	//!< [CACHE] 射出固定時間
		[BoxGroup( "寄生体" ), LabelText( "射出トリガー" )]
		public string	m_ParasiteVAEName;	//!< 射出のアニメトリガー名
		[BoxGroup( "寄生体" ), LabelText( "射出位置" )]
		public Transform m_ParasiteShootTransform;	//!< 射出位置
		[BoxGroup( "ホールド" ), LabelText( "拘束情報" )]
		public EnemyBase.HoldData	m_HoldData;	//!< 確保情報

		[BoxGroup( "その他" ), LabelText( "移動中止前時間" )]
		public float m_StopBeforeMoveTime; //!< 寄生体候に移動を止める時間
		//!< [CACHE] ステート
		private State	m_State;
		//!< [CACHE] 射出インターバルタイマー
		private float	m_ShotIntervalTimer;
		//!< [CACHE] プレイヤーを発見したかどうか
		private bool	m_FoundedPlayer;



		//============================================================
		//
		//  virtual methods
		//
		//============================================================
		protected override void SetupAll()
		{
			base.SetupAll();

			// Fires only when the animation event named m_ParasiteVAEName arrives during Shot, and
			// launches m_VillagerParasite from the shoot point toward where the player body is at
			// that moment.
			m_Animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp.Where( _ => m_State == State.Shot ).Where( eventName => eventName == m_ParasiteVAEName ).Subscribe( _ => {
				CommonUtillity.OutParasite(
						m_VillagerParasite,
						m_ParasiteShootTransform.position,
						m_PlayerBody.transform.position,
						transform.parent,
						m_ParasiteTime,
						CommonUtillity.OutParasiteTurnType.RightInverse
					);
			}).AddTo( gameObject );

			// Death switches to Dead from any state, which also stops every running coroutine.
			m_DeadAction.isDiedUxProp.Where( isDead => isDead ).Subscribe( _ => {
				_SetState( State.Dead );
			}).AddTo( gameObject );

			// A bind by a VillagerParasite during Wait, Walk or Shot starts the hold move; binds
			// by other objects, or in other states, are ignored.
			m_PlayerBindedAction.OnBinded.Where( isBinded => isBinded ).Where( _ => {
				return m_State == State.Wait || m_State == State.Shot || m_State == State.Walk;
			}).Where( _ => {
				return m_PlayerBindedAction.binder.GetComponent<VillagerParasite>() != null;
			}).Subscribe( _ => {
				_SetState( State.HoldMove );
			}).AddTo( gameObject );

			// Starts on four feet, so only the four-foot hurt collider is active.
			SetFootStateTwo( false );

			_SetState( State.Wait );
		}

		private void SetFootStateTwo( bool isTwo ) // 足の状態
		{
			// After each call exactly one of the two hurt colliders is enabled.
			m_2FootCol.enabled = isTwo;
			m_4FootCol.enabled = !isTwo;
		}

		//============================================================
		//
		//  private methods
		//
		//============================================================
		private void _SetState( State inState )
		{
			StopAllCoroutines();

			m_State = inState;
			switch( inState )
			{
				case State.Wait:		StartCoroutine( _Wait() );		break;
				case State.Walk:		StartCoroutine( _Walk() );		break;
				case State.Shot:		StartCoroutine( _Shot() );		break;
				case State.HoldMove:	StartCoroutine( _HoldMove() );	break;
				case State.Hold:		StartCoroutine( _Hold() );		break;
				case State.Dead:
					// Freezing the animator and stopping movement leave the body in place, and
					// with both hurt colliders off it can no longer be hit; no coroutine is
					// started.
					m_Animator.speed = 0.0f;
					m_MoveAction.Move( 0.0f );
					m_4FootCol.enabled = false;
					m_2FootCol.enabled = false;
					break;
			}
		}

		public override void Update()
		{
			base.Update();

			// Hold, Shot, Dead and HoldMove end only through their coroutines or subscriptions;
			// the area checks below run only in Wait and Walk.
			if( m_State == State.Hold )
			{
				return;		// ホールド中はなにもしない
			}
			else if( m_State == State.Shot )
			{
				return;		// ショット中
			}
			else if( m_State == State.Dead )
			{
				return;		// 死亡中
			}
			else if( m_State == State.HoldMove ) // ホールド状態移動と、侵入部判定
			{
				// The hold cannot start while the player is invincible, so the crawl goes on.
				if( !m_PlayerDamagedAction.isInvincible )
				{
					if( m_HoldArea.IsTouching( m_PlayerBody ) )
					{
						_SetState( State.Hold );
					}
				}

				return;	
			}

			// The interval counts down only in Wait and Walk, because Update returns earlier in
			// every other state.
			if( m_ShotIntervalTimer > 0.0f )
			{
				m_ShotIntervalTimer -= Time.deltaTime;
			}

			// m_FoundedPlayer is only ever set to true, so once the player has been found, the
			// fallback is Walk rather than Wait, even outside every area.
			State nextState = m_FoundedPlayer ? State.Walk : State.Wait; // 前状態に応じて変更

			// 1. 発見したか 
			if( m_FindPlayerArea.IsTouching( m_PlayerBody ) )
			{
				nextState = State.Walk;
			}

			// 2. 射出開始なら
			if( m_ShotIntervalTimer <= 0.0f && m_ShotParasiteArea.IsTouching( m_PlayerBody ) )
			{
				nextState = State.Shot;
			}

			// 3. ホールド移動エリアに入っているなら
			if( m_HoldMoveArea.IsTouching( m_PlayerBody ) )
			{
				// Later checks overwrite earlier ones. For example, with the timer at 0 and the
				// player in both the shot area and the hold-move area, the result is HoldMove.
				nextState = State.HoldMove;
			}

			// 4. プレイヤーがいるかどうか
			if( nextState != State.Wait )
			{
				m_FoundedPlayer = true;
			}

			// _SetState replays the clip from its start, so calling it every frame would pin the
			// walk clip to its first frame.
			if( nextState != m_State )
			{
				_SetState( nextState );
			}
		}

		private IEnumerator _Wait()
		{
			m_MoveAction.Move( 0.0f );
			m_Animator.Play( m_WaitStateName, 0, 0.0f );
			yield break;
		}

		private IEnumerator _Walk()
		{
			m_Animator.Play( m_WalkStateName, 0, 0.0f );

			// Heading and speed are set once on entry and stay fixed until Update switches state.
			m_DirectionHandler.TurnToTarget( m_PlayerControler.transform.position );
			m_MoveAction.MoveUseDirection( m_WalkSpeed );
			yield break;
		}

		private IEnumerator _Shot()
		{
			m_MoveAction.Move( 0.0f );

			m_Animator.Play( m_ShotStateName, 0, 0.0f );

			// One frame lets the Animator enter the shot state before its normalized time is read.
			yield return null;

			yield return new WaitWhile( () => {
					return m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f;
				} );

			// The interval starts after the clip ends, so the Walk that follows cannot shoot again
			// at once.
			m_ShotIntervalTimer = m_ShotInterval;
			_SetState( State.Walk );
		}

		private IEnumerator _HoldMove()
		{
			// Switches to the two-foot hurt collider for the crawl.
			SetFootStateTwo( true );

			m_MoveAction.Move( 0.0f );
			m_Animator.Play( m_HoldMoveInitStateName, 0, 0.0f ); // 初動
			yield return null;
			yield return new WaitWhile( () => {
					return m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f;
				} );

			// While crawling, Update ends this coroutine by switching to Hold once the hold area
			// touches a player who is not invincible.
			m_MoveAction.MoveUseDirection( m_HoleMoveSpeed );
			m_Animator.Play( m_HoldMoveStateName, 0, 0.0f ); // 動作開始

			// ここで反対側を向くと場合、寝そべり解除になる。
			float timer = m_StopBeforeMoveTime;
			while( true )
			{
				// dirDiff is positive when the player is to the right, and the timer drains only
				// while the movement points away from the player. For example, with
				// m_StopBeforeMoveTime at 0.5, moving left with the player on the right for 0.5 s
				// in a row ends the crawl, and any frame moving toward the player refills the
				// timer.
				float dirDiff = ( m_PlayerControler.transform.position.x - this.transform.position.x );
				if( m_MoveAction.speed < 0 && dirDiff > 0 )
				{
					timer -= Time.deltaTime;
				}else if( m_MoveAction.speed > 0 && dirDiff < 0 )
				{
					timer -= Time.deltaTime;
				}else{
					timer = m_StopBeforeMoveTime;
				}

				if( timer < 0.0f )
				{
					// 寝そべりから起き上がる処理
					m_MoveAction.Move( 0.0f );// 止める
					m_Animator.Play( m_HoldMoveInitInvStateName, 0, 0.0f );
					yield return null;
					// Waits until the inverse clip's normalized time drops to zero or below, then
					// one more second, before returning to Wait.
					yield return new WaitWhile( () => {
							return m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime > 0.0f;
						} );
					yield return new WaitForSeconds( 1.0f );
					_SetState( State.Wait );
					break;
				}

				yield return null;
			}
		}

		private IEnumerator _Hold()
		{
			var holdingObj = m_PlayerBindedAction.binder;
			if( holdingObj != null )
			{
				var vill = holdingObj.GetComponent<VillagerParasite>();
				if( vill != null && vill.m_GachaGachaSystem != null )
				{
					// The binding parasite's GachaGachaSystem is set to IsForeverRunning before
					// the parasite is released and destroyed, after which this enemy's own hold
					// takes over.
					vill.m_GachaGachaSystem.IsForeverRunning = true;
				}

				m_PlayerBindedAction.Release();
				GameObject.Destroy( holdingObj );
			}

			// そのまま死亡ではだめ
			yield return StartCoroutine( CommonHold( m_HoldData, null, true ) );

			// If the player died during the hold, the state stays Hold, so Update keeps returning
			// early and nothing restarts.
			if( m_PlayerDeadAction.isDied )
			{
				yield break;
			}

			SetFootStateTwo( false );
			_SetState( State.Wait );
		}
	}
}
