/*
 * Runs a background enemy through a loop of wait, attack and hold, with each state run by one
 * coroutine that _SetState starts. In Wait, m_Timer counts down, then the enemy waits for the
 * start-attack collider to touch the player body. In Attack, the attack clip plays to the end, the
 * timer is reloaded and the enemy goes back to Wait. Entering the hold area during Attack switches
 * to Hold, which runs CommonHold with data built once in SetupAll.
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
	/// 背景ぶた
	/// </summary>
	public class PigBgEnemy : EnemyBase
	{
		enum State
		{
			Wait,	//!< 待機中
			Attack,	//!< 攻撃中
			Hold,	//!< 確保中
		}


		// Animation /////////////
		[BoxGroup( "アニメーション" ), LabelText( "待機" )]
		public string m_WaitStateName;		//!< [CACHE] 待機
		[BoxGroup( "アニメーション" ), LabelText( "攻撃" )]
		public string m_AttackStateName;	//!< [CACHE] 攻撃
		[BoxGroup( "アニメーション" ), LabelText( "ホールド" )]
		public string[]	m_HoldStateNameArray;	//!< [CACHE] ホールド リストで取る
		// Hold ////////////////
		[BoxGroup( "ホールド" ), LabelText( "攻撃開始エリア" )]
		public Collider2D	m_StartAttackCollider2D;	//!< 攻撃を開始する際のコリジョン
		[BoxGroup( "ホールド" ), LabelText( "ホールドエリア" )]
		public Collider2D	m_HoldArea;	//!< ホールドする条件を満たすコリジョン
		[BoxGroup( "ホールド" ), LabelText( "インターバル" )]
		public float	m_Interval; //!< 攻撃してくるインターバル
		[BoxGroup( "ホールド" ), LabelText( "解放座標" )]
		public Transform m_BaseTrs;	//!< 解放時に戻る座標
		[BoxGroup( "ホールド" ), LabelText( "ガチャガチャ挙動" )]
		public GachaGachaSystem.Data m_GachaGachaData;	//!< ホールドの際の挙動
		[BoxGroup( "ホールド" ), LabelText( "解放時ダメージ" )]
		public Weapon m_HoldReleaseWeapon;	//!< ホールド解放時のダメージ武器


		//!< [CACHE] ステート
		private State	m_State;
		//!< [CACHE] 攻撃開始からの時間
		private float	m_Timer;
		//!< [CACHE] ホールドのインデックス
		private int		m_HoldIndex;
		//!< [CACHE] 解放時のデータ
		private EnemyBase.HoldData	m_HoldData;

		//!< [CONST] 死亡回数
		const HashConst.StageIntConst.ID DeadCountID = HashConst.StageIntConst.ID.DEAD_COUNT;


		//============================================================
		//
		//  virtual methods
		//
		//============================================================
		protected override void SetupAll()
		{
			base.SetupAll();

			var stageHash = Finder.GetManager< DataManager >().StageHash;
			// The death count is read once at setup, and _Hold uses it to pick the hold animation.
			m_HoldIndex = stageHash.GetInt( DeadCountID );

			m_HoldData = new EnemyBase.HoldData();
			m_HoldData.m_HoldData			= m_GachaGachaData;
			m_HoldData.m_HoldReleseWeapon	= m_HoldReleaseWeapon;
			m_HoldData.m_BindPlyPos			= m_BaseTrs;

			// Every state change disables the hold area and StartPigHold enables it, so a touch
			// counts only while the area is on and the state is still Attack.
			m_HoldArea.OnTriggerEnter2DAsObservable().Where( _ => m_State == State.Attack ).Subscribe( _ => {
				_SetState( State.Hold );
			}).AddTo( gameObject );

			_SetState( State.Wait );
		}

		public override void Update()
		{
			base.Update();
		}


		//============================================================
		//
		//  private methods
		//
		//============================================================
		private void _SetState( State inState )
		{
			// Only one state coroutine runs at a time; a coroutine that calls this as its last
			// step is stopped too, with nothing left after the call.
			StopAllCoroutines();

			m_HoldArea.enabled = false;

			m_State = inState;
			switch( inState )
			{
				case State.Wait:	StartCoroutine( _Wait() );	break;
				case State.Attack:	StartCoroutine( _Attack() );	break;
				case State.Hold:	StartCoroutine( _Hold() );	break;
			}
		}

		private IEnumerator _Wait()
		{
			m_Animator.Play( m_WaitStateName, 0, 0.0f );

			// m_Timer starts at zero, so the first wait ends after one frame; later waits last
			// m_Interval seconds, as set after an attack or a hold.
			yield return new WaitUntil( () => {	
					m_Timer -= Time.deltaTime;
					return m_Timer < 0.0f;
				} );

			yield return new WaitUntil( () => {
					return m_StartAttackCollider2D.IsTouching( m_PlayerBody );
				} );

			_SetState( State.Attack );
		}


		private IEnumerator _Attack()
		{
			m_Animator.Play( m_AttackStateName, 0, 0.0f );

			// Waiting one frame lets the Animator enter the new state before its normalized time
			// is read; otherwise the previous state's time could end the wait at once.
			yield return null;

			yield return new WaitWhile( () => {
					return m_Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f;
				} );

			m_Timer = m_Interval;

			_SetState( State.Wait );
		}

		private IEnumerator _Hold()
		{
			// Clamps the death count into the array: with three names, a count of 5 uses index 2
			// and a count of 0 uses index 0.
			int holdIndex = Mathf.Clamp( m_HoldIndex, 0, m_HoldStateNameArray.Length - 1 );
			m_HoldData.m_LoopHoldAnimName = m_HoldStateNameArray[ holdIndex ];

			// The interval is reloaded only after the shared hold finishes, so the next attack
			// comes m_Interval seconds after the release.
			yield return StartCoroutine( CommonHold( m_HoldData ) );

			m_Timer = m_Interval;

			_SetState( State.Wait );
		}

		//============================================================
		//
		//  public methods
		//
		//============================================================
		public void StartPigHold()
		{
			m_HoldArea.enabled = true;
		}
		public void EndPigHold()	// アニメイベント
		{
			m_HoldArea.enabled = false;
		}
		public void EndAttack()	// アニメイベント
		{
			m_StartAttackCollider2D.enabled = false;
		}
	}
}
