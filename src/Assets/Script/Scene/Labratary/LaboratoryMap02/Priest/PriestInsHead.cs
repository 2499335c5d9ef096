/*
 * Runs a small walking enemy that wanders, jumps at the player and grabs them. Wait and Walk
 * alternate on random timers, a player inside m_JumpStartArea starts an Attack jump, and a player
 * inside m_HoldArea during that jump starts a Hold. The trigger subscriptions made in SetupAll
 * decide when outside events change state, while each state coroutine ends by choosing the next
 * state through _SetState. m_AcceptHoldTimer, counted down in Update, blocks Hold for the first
 * m_JumpStartHoldTime seconds of a jump, and a hit taken during Attack blocks Hold until the next
 * Attack. StartAttack shows the sprite and starts with a jump that skips the pre-attack pause.
 */
using System.Collections;
using NORROVIO.AnimationSupport.Function;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Enemy.Laboratory
{

	public class PriestInsHead : EnemyBase
	{

		private enum State
		{
			Wait = 0, 	// 待機
			Walk, 		// 歩行
			Attack, 	// 攻撃
			Hold, 		// 拘束
		}
		
		/// <summary>
		/// Each Wait lasts a random number of seconds between x and y.
		/// </summary>
		[BoxGroup("待機")]
		[LabelText("待機する時間")]
		[MinMaxSlider(0,10,true)]
		public Vector2 m_WaitTimeRange ;
		
		/// <summary>
		/// A percentage compared against Random.value * 100; for example, 25 flips direction after
		/// about one wait in four.
		/// </summary>
		[BoxGroup("待機")]
		[LabelText("向きをかえる確率")]
		[Range(0.0f,100.0f)]
		public float m_ChangeDirectionRate ;
		/// <summary>
		/// While this collider touches the Ground layer, the random direction flip is skipped.
		/// </summary>
		[BoxGroup("待機")]
		[LabelText("向きを変えない")]
		public Collider2D m_BackWallCheckArea ;
		
		[BoxGroup("移動")]
		[LabelText("スピード")]
		public float m_MoveSpeed ;
		[BoxGroup("移動")]
		[LabelText("移動する時間")]
		[MinMaxSlider(0,5,true)]
		public Vector2 m_MoveTimeRange ;
		/// <summary>
		/// Touching Ground while walking flips direction and switches to Wait.
		/// </summary>
		[BoxGroup("移動")]
		[LabelText( "壁チェック用" )]
		public Collider2D m_WallCheckArea ;
		
		private const string JumpBoxGroupName = "ジャンプパラメータ" ;
	
		[BoxGroup("攻撃")]
		[LabelText("開始エリア")]
		public Collider2D m_JumpStartArea ;
		
		/// <summary>
		/// Pause before every attack except the first one started by StartAttack.
		/// </summary>
		[BoxGroup("攻撃")]
		[LabelText("攻撃前待機時間")]
		public float m_AttackWaitTime = 0.5f ;

	
		[BoxGroup(JumpBoxGroupName)]
		[LabelText("初期速度")]
		public float m_JumpInitSpeed = 1.5f ;
		[BoxGroup(JumpBoxGroupName)]
		[LabelText("横移動速度")]
		public float m_JumpAxis = 1.5f ;	
	
		[BoxGroup("拘束")]
		[LabelText("拘束開始時の座標変更オフセット")]
		public float m_HoldStartOffsetY ;
		[BoxGroup("拘束")]
		[LabelText("拘束場所")]
		public Collider2D m_HoldArea ;
		[BoxGroup("拘束")]
		[LabelText("拘束パラメータ")]
		public HoldData m_HoldData ;
		
		/// <summary>
		/// Loaded into m_AcceptHoldTimer at the start of each attack jump.
		/// </summary>
		[BoxGroup("攻撃")]
		[LabelText("何秒後からホールド判定")]
		public float m_JumpStartHoldTime = 0.5f ;
		
		
		[BoxGroup("抜けられたとき")]
		[LabelText("自分の飛び出し縦速度")]
		public float m_ReleaseUpSpeed ;
		[BoxGroup("抜けられたとき")]
		[LabelText("自分の飛び出し横速度")]
		public float m_ReleaseSpeed ;
		[BoxGroup("抜けられたとき")]
		[LabelText("自分のオフセット")]
		public float m_ReleaseStartOffsetY ;
		
		[BoxGroup("アニメーション")]
		[LabelText("待機")]
		public string m_StateNameWait = "walk" ;
		[BoxGroup("アニメーション")]
		[LabelText("歩行")]
		public string m_StateNameWalk = "walk" ;
		[BoxGroup("アニメーション")]
		[LabelText("攻撃")]
		public string m_StateNameAttack = "attack" ;
	
		JumpAction m_JumpAction ;
		/// <summary>
		/// Counts down in Update; Hold can start only once it reaches zero or below.
		/// </summary>
		float m_AcceptHoldTimer = 0.0f ;
		/// <summary>
		/// True only for the attack begun by StartAttack, so that attack jumps at once.
		/// </summary>
		bool m_IsFirstAttack = false ;
		/// <summary>
		/// Set by a hit during Attack and cleared at the start of each _Attack; while true, that
		/// jump cannot start a Hold.
		/// </summary>
		bool m_IsDamagedAttack ;
		State m_State ;
		
		public void StartAttack()
		{
			this.GetComponent<SpriteRenderer>().enabled = true ;
			
			this.GetComponent<DamageSender>().NotifyManagerSetupEnded() ;
			
			this.m_RigidbodyControler.mode = Rigidbody2D_Controler.Mode.Ground ;
			
			this.m_IsFirstAttack = true ;
			this._SetState(State.Attack) ;
		}

		public override void Awake()
		{
			base.Awake() ;
			
			this.m_JumpAction = this.GetComponent<JumpAction>() ;
		}

		protected override void SetupAll()
		{
			// The sprite stays hidden until StartAttack enables it.
			this.GetComponent<SpriteRenderer>().enabled = false ;
			// 拘束開始
			this.m_HoldArea.OnTriggerStay2DAsObservable()
			               .Where( col => col.gameObject.layer == PLAYER_LAYER )
			               .Where( _ => !this.m_PlayerControler.isBinded && !this.m_PlayerDeadAction.isDied )
			               .Where( _ => this.m_State == State.Attack )
			               .Where( _ => this.m_AcceptHoldTimer <= 0.0f )
			               .Where( _ => !this.m_IsDamagedAttack )
			               .Subscribe( _ =>
			                           {
				                           // Every filter above must pass; for example, 0.3
				                           // seconds into a jump with m_JumpStartHoldTime 0.5 the
				                           // timer is still 0.2, so contact is ignored.
				                           this._SetState(State.Hold) ;
			                           } )
			               .AddTo( this.gameObject ) ;
			// 攻撃開始
			this.m_JumpStartArea.OnTriggerStay2DAsObservable()
			               .Where( col => col.gameObject.layer == PLAYER_LAYER )
			               .Where( _ => !this.m_PlayerControler.isBinded && !this.m_PlayerDeadAction.isDied )
			               .Where( _ => this.m_State == State.Walk
			                        ||
			                        this.m_State == State.Wait )
			               .Subscribe( _ =>
			                           {
				                           // Allowed only from Walk or Wait, so a trigger stay
				                           // that repeats every frame does not restart an Attack
				                           // or Hold already running.
				                           this._SetState(State.Attack) ;
			                           } )
			               .AddTo( this.gameObject ) ;
			
			this.m_WallCheckArea.OnTriggerStay2DAsObservable()
			               .Where( col => col.gameObject.layer == LayerMask.NameToLayer("Ground") )
			               .Where( _ => this.m_State == State.Walk )
			               .Subscribe( _ =>
			                           {
				                           this.m_DirectionHandler.Inverse() ;
				                           this._SetState(State.Wait) ;
			                           } )
			               .AddTo( this.gameObject ) ;
			
			
			// 被ダメ処理.
			this.m_DamagedAction.isDamagedUxProp
			    .Where( isDamaged => isDamaged )
			    .Where( _ => this.m_State == State.Attack )
			    .Subscribe( _ =>
			                {
				                this.m_IsDamagedAttack = true ;
			                } )
			    .AddTo( this.gameObject ) ;
		}

		public override void Update()
		{
			base.Update() ;
			
			// ホールド開始できるまでの時間.
			if( this.m_AcceptHoldTimer > 0.0f )
			{
				this.m_AcceptHoldTimer -= Time.deltaTime ;	
			}
		}

		private void _SetState(in State inState)
		{
			// Stopping first keeps an older state coroutine from running alongside the new one.
			this.StopAllCoroutines() ;
			this.m_State = inState ;
			
			switch(inState)
			{
				case State.Wait : this.StartCoroutine(this._Wait()) ; break ;
				case State.Walk : this.StartCoroutine(this._Walk()) ; break ;
				case State.Attack : this.StartCoroutine(this._Attack()) ; break ;
				case State.Hold : this.StartCoroutine(this._Hold()) ; break ;
			}
		}

		private IEnumerator _Wait()
		{
			this.m_Animator.Play( this.m_StateNameWait ) ;
			// Horizontal movement stops for the whole pause.
			this.m_MoveAction.Move(0.0f) ;
			
			// 小休憩
			for( float timer = Random.Range( this.m_WaitTimeRange.x , this.m_WaitTimeRange.y ) ; timer > 0.0f ; timer -= Time.deltaTime )
			{
				yield return null ;
			}
			
			// 再び待機時に向きかえる進行方向を変えるか
			if( Random.value * 100.0f < this.m_ChangeDirectionRate 
			 && !this.m_BackWallCheckArea.IsTouchingLayers(1 << LayerMask.NameToLayer("Ground")) )
			{
				this.m_DirectionHandler.Inverse() ;
			}
			
			this._SetState(State.Walk) ;
		}

		private IEnumerator _Walk()
		{
			this.m_Animator.Play( this.m_StateNameWalk ) ;
			this.m_MoveAction.MoveUseDirection(this.m_MoveSpeed) ;
			
			// 歩行時間
			for( float timer = Random.Range( this.m_MoveTimeRange.x , this.m_MoveTimeRange.y ) ; timer > 0.0f ; timer -= Time.deltaTime )
			{
				yield return null ;
			}
			
			this._SetState(State.Wait) ;
		}

		private IEnumerator _Attack()
		{
			if( !this.m_IsFirstAttack )
			{
				this.m_MoveAction.Move(0.0f) ;
				yield return new WaitForSeconds(this.m_AttackWaitTime) ;
			}
			this.m_IsFirstAttack = false ;
			this.m_IsDamagedAttack = false ;
			
			// Starts the window during which contact with m_HoldArea cannot start a Hold.
			this.m_AcceptHoldTimer = this.m_JumpStartHoldTime ;
			
			this.m_RigidbodyControler.SetGravityScale(1.0f) ;
			
			this.m_Animator.Play( this.m_StateNameAttack ) ;
			this.m_JumpAction.Jump( this.m_JumpInitSpeed , 0.0f , true , false ) ;     
			this.m_MoveAction.MoveUseDirection(this.m_JumpAxis) ;
			
			// One frame passes before checking isJumping, so the jump has had a frame to start.
			yield return null ;
			yield return new WaitWhile( () => this.m_JumpAction.isJumping ) ;
			
			this.m_MoveAction.Move(0.0f) ;
			
			this._SetState(State.Wait) ;
		}

		private IEnumerator _Hold()
		{
			// The player position is read once; the release placement later uses this same
			// snapshot, not where the player is after the hold.
			var playerPosition = this.m_PlayerControler.transform.position ;
			var myTransform = this.transform ;

			// 開始座標固定.
			myTransform.position = new Vector3(
				playerPosition.x ,
				playerPosition.y + this.m_HoldStartOffsetY ,
				myTransform.position.z
			) ;
			
			this.m_RigidbodyControler.ResetVelocity() ;
			
			// 拘束処理.
			yield return this.StartCoroutine(
				this.CommonHold(
					this.m_HoldData,
					offCollisionFunc:null ,
					offBody:true ,
					manualRelease:false ,
					inverseRelease:false
				)
			) ;
			
			// プレイヤーがしんだら、何もしない
			if( this.m_PlayerDeadAction.isDied ){ yield break ; }
			
			
			// Turned off for the release jump and turned back on after it lands.
			this.m_RigidbodyControler.m_HandleDirection = false ;
			
			
			myTransform.position = new Vector3(
				playerPosition.x ,
				playerPosition.y + this.m_ReleaseStartOffsetY ,
				myTransform.position.z
			) ;
			
			// 開始時のスピード
			this.m_MoveAction.MoveUseDirection( -this.m_ReleaseSpeed ) ;
			this.m_JumpAction.Jump( this.m_ReleaseUpSpeed , 0.0f , true , false ) ;
			
			yield return null ;
			yield return new WaitWhile( () => this.m_JumpAction.isJumping ) ;

			this.m_RigidbodyControler.m_HandleDirection = true ;
			this.m_MoveAction.Move(0.0f) ;
			this._SetState(State.Wait) ;
		}

	}

}
