/*
 * Runs a spawned enemy through a state machine built on coroutines. It stays hidden until
 * EnterForEvent or StartBattle, plays an entry animation, then alternates between waiting and
 * attacking until a death signal knocks it Down. Every transition goes through _SetState, which
 * stops the running coroutine before starting the one for the new state, so one state routine runs
 * at a time. From Down the enemy either stays as a fallen body, moves to Dead once the counter
 * given to SetCounter reports no priests left, or goes back to its Awake position through Respawn
 * and enters again.
 */
using System.Collections;
using NORROVIO.AnimationSupport.Function;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

namespace Enemy.Laboratory
{

	public class PriestIns : EnemyBase
	{
	
		private enum State
		{
			Hide = 0, 	// 出現前
			EventIn, 	// イベント侵入
			EventWait, 	// イベント待機
			NormalIn, 	// 戦場侵入
			Wait, 		// 戦場待機
			Attack, 	// 攻撃
			Down,		// ダウン
			Respawn, 	// リスポーン
			Dead, 		// 死亡
		}

		/// <summary>
		/// Set once the event entry animation has finished; nothing in this class resets it.
		/// </summary>
		public bool IsEndEnterEvent{ get ; private set ; }
		/// <summary>
		/// True only after _Down found no priests left; Dead starts no coroutine, so the enemy
		/// stays in its down pose.
		/// </summary>
		public bool IsEndOrder{ get { return m_State == State.Dead ; } }
		
		/// <summary>
		/// Used for the first Wait after StartBattle, and again after each respawn entry, because
		/// _NormalIn also sets m_IsInitWait.
		/// </summary>
		float InitialWaitTime{ get ; set ; }
		
		[BoxGroup("アニメーション")]
		[LabelText("入場")]
		public string m_StateNameIn = "in" ;
		[BoxGroup("アニメーション")]
		[LabelText("待機")]
		public string m_StateNameWait = "wait" ;
		[BoxGroup("アニメーション")]
		[LabelText("攻撃")]
		public string m_StateNameAttack = "attack" ;
		[BoxGroup("アニメーション")]
		[LabelText("ダウン")]
		public string m_StateNameDown = "down" ;
		[BoxGroup("アニメーション")]
		[LabelText("死亡")]
		public string m_StateNameDead = "dead" ;
	
		[LabelText("魔法")]
		public PriestInsMagic m_MagicWeapon ;
		[LabelText("体")]
		public GameObject m_Body ;
		[LabelText("頭")]
		public PriestInsHead m_PriestInsHeadOriginal ;
	
		[LabelText("通常時の待機時間")]
		public float m_CommonWaitTime = 2.0f ;
		[LabelText("追従時間")]
		public float m_FollowTime = 0.5f ;
		/// <summary>
		/// Passed to the magic as the exponent that shapes how quickly its tracking weakens.
		/// </summary>
		[LabelText("追従停止強度")]
		[Range(1,5)]
		public int m_PowRate = 1 ;
		[LabelText("新しく湧き出るまでの時間")]
		public float m_RespawnTime = 2.0f ;
		
		/// <summary>
		/// Emits each head instance from PriestInsHeadOut, after that head has been set up and has
		/// started its attack.
		/// </summary>
		public readonly Subject<PriestInsHead> m_OnGenerateInsHead = new Subject<PriestInsHead>() ; 
	
		
		/// <summary>
		/// Selects InitialWaitTime over m_CommonWaitTime for the next Wait only; _Wait clears it.
		/// </summary>
		bool m_IsInitWait = false ;
		/// <summary>
		/// Captured in Awake; _Respawn moves the enemy back here.
		/// </summary>
		Vector3 m_InitPosition ;
		Rigidbody2D m_Rigidbody2D ;
		State m_State ;
		bool m_EndOfPriest ;
		/// <summary>
		/// Supplied through SetCounter; _Down reads RemainPriestNum when the down animation ends,
		/// so it must be set before then.
		/// </summary>
		IPriestInsCounter m_PriestInsCounter ;

		public void SetCounter(IPriestInsCounter counter)
		{
			this.m_PriestInsCounter = counter ;
		}

		/// <summary>
		/// イベント用の侵入要求.
		/// </summary>
		public void EnterForEvent()
		{
			this._SetState(State.EventIn) ;
		}

		/// <summary>
		/// イベント中にプレイヤー到着後の初期キャラ出るまで待機要求.
		/// </summary>
		public void StartEventWait()
		{
			// Renderers are turned back on here as well, because this can be called while _Hide
			// has them disabled and without going through EventIn.
			foreach(var r in this.GetComponents<Renderer>())
			{
				r.enabled = true ;
			}
			
			this._SetState(State.EventWait) ;
		}

		/// <summary>
		/// 戦闘スタート.(初回のみ待機時間 加算 )
		/// </summary>
		/// <param name="initialWaitTime"></param>
		public void StartBattle(float initialWaitTime)
		{
			this.InitialWaitTime = initialWaitTime ;
			this.m_IsInitWait = true ;
			
			this._SetState(State.Wait) ;
		}

		public void Respawn()
		{
			// Ignored unless the enemy is Down; for example, a call during Attack does nothing.
			if( this.m_State != State.Down ){ return ; }
			this._SetState(State.Respawn) ;
		}

		public override void Awake()
		{
			base.Awake() ;
			this.m_InitPosition = this.transform.position ;
		}

		protected override void SetupAll()
		{
			base.SetupAll() ;
			
			// 被ダメ 時 : 行動していた場合 →抜け殻状態. 行動してない場合 → 再出現.
			// DeadAction ではないので、effect はでない.
			this.m_DeadAction.isDiedUxProp
			                 .Where( isDead => isDead )
			                 .Subscribe( _ =>
			                             {
				                             // Any state, including Hide or Wait, is cut off here,
				                             // because _SetState stops the running coroutine.
				                             this._SetState( State.Down ) ;
			                             } )
			                 .AddTo( this.gameObject ) ;
			
			this.m_Rigidbody2D = this.GetComponent<Rigidbody2D>() ;
			// Kept kinematic while active; _Down makes it dynamic so it can fall, and _Respawn
			// makes it kinematic again.
			this.m_Rigidbody2D.isKinematic = true ;
	       
			// The head child serves as a template: it stays inactive and PriestInsHeadOut clones
			// it.
			this.m_PriestInsHeadOriginal.gameObject.SetActive(false) ;

			this._SetState(State.Hide) ;
		}

		private void _SetState(in State inState)
		{
			// Calls from inside a state coroutine are the last statement of that coroutine, so
			// stopping it here cuts off nothing still pending.
			this.StopAllCoroutines() ;
			this.m_State = inState ;
			
			switch(inState)
			{
				case State.Hide : this.StartCoroutine( this._Hide() ) ; break ;
				case State.EventIn : this.StartCoroutine( this._EventIn() ) ; break ;
				case State.EventWait : this.StartCoroutine( this._EventWait() ) ; break ;
				case State.NormalIn : this.StartCoroutine( this._NormalIn() ) ; break ;
				case State.Wait : this.StartCoroutine( this._Wait() ) ; break ;
				case State.Attack : this.StartCoroutine( this._Attack() ) ; break ;
				case State.Down : this.StartCoroutine( this._Down() ) ; break ;
				case State.Respawn : this.StartCoroutine( this._Respawn() ) ; break ;
				case State.Dead : break ;
			}
		}

		private IEnumerator _Hide()
		{
			foreach(var r in this.GetComponents<Renderer>())
			{
				r.enabled = false ;
			}
			yield break ;
		}

		private IEnumerator _EventIn()
		{
			foreach(var r in this.GetComponents<Renderer>())
			{
				r.enabled = true ;
			}
			
			this.m_Animator.Play( this.m_StateNameIn , 0 , 0.0f ) ;
			// Waiting one frame lets the Animator switch to the new state; otherwise
			// normalizedTime could still belong to the previous state and end the wait at once.
			yield return null ;
			yield return new WaitWhile( () => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f ) ;
			
			this.IsEndEnterEvent = true ;
			
			this._SetState(State.EventWait) ;
		}

		private IEnumerator _EventWait()
		{
			this.m_Animator.Play( this.m_StateNameWait , 0 , 0.0f ) ;
			yield break ;
		}

		private IEnumerator _NormalIn()
		{
			// Invincible for the whole entry animation; cleared only once the entry finishes.
			this.m_DamagedAction.programableInvincibble = true ;
			
			this.m_Animator.Play( this.m_StateNameIn , 0 , 0.0f ) ;
			yield return null ;
			yield return new WaitWhile( () => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f ) ;
			
			this.m_IsInitWait = true ;
			
			this.m_DamagedAction.programableInvincibble = false ;
			
			this._SetState(State.Wait) ;
		}

		private IEnumerator _Wait()
		{
			this.m_Animator.Play( this.m_StateNameWait , 0 , 0.0f ) ;
			
			// For example, after StartBattle(3) the first wait lasts 3 seconds and later ones last
			// m_CommonWaitTime (2 by default).
			if( this.m_IsInitWait ){ yield return new WaitForSeconds(this.InitialWaitTime) ; }
			else { yield return new WaitForSeconds(this.m_CommonWaitTime) ; }
			
			this.m_IsInitWait = false ;
			
			// ここでプレイヤーが死んでたら何もさせない.
			this._SetState( this.m_PlayerDeadAction.isDied ? State.Wait : State.Attack ) ;
		}

		private IEnumerator _Attack()
		{
			// Reparenting to this object's parent means the magic no longer moves with the
			// priest's own transform.
			this.m_MagicWeapon.transform.parent = this.transform.parent ;
			
			this.m_Animator.Play( this.m_StateNameAttack , 0 , 0.0f ) ;
			yield return null ;
			yield return new WaitWhile( () => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f ) ;
			
			this._SetState(State.Wait) ;
		}

		private IEnumerator _Down()
		{
			this.m_Animator.Play( this.m_StateNameDown , 0 , 0.0f ) ;
			this.m_Rigidbody2D.isKinematic = false ;
			this.m_Body.layer = LayerMask.NameToLayer("OnlyGround") ;
			
			yield return null ;
			yield return new WaitWhile( () => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f ) ;
			
			// If priests remain, the coroutine just ends and the enemy stays Down until Respawn is
			// called.
			if( this.m_PriestInsCounter.RemainPriestNum <= 0 )
			{
				this._SetState(State.Dead) ;
			}
		}

		private IEnumerator _Respawn()
		{
			// Invincibility lasts through the respawn delay and the following entry, until
			// _NormalIn clears it.
			this.m_DamagedAction.programableInvincibble = true ;
			
			yield return new WaitForSeconds(this.m_RespawnTime) ;
			
			this.m_DeadAction.Resume() ;
			
			this.m_Rigidbody2D.isKinematic = true ;
			this.m_Body.layer = LayerMask.NameToLayer("EnemyBody") ;
			// Restores the body layer, physics mode and position that _Down changed, before
			// entering again.
			this.transform.position = this.m_InitPosition ;
			
			this._SetState(State.NormalIn) ;
		}

		private void PriestInsHeadOut()
		{
			// Cloned under this object's parent, then placed at the template's world position.
			var inst = Object.Instantiate( this.m_PriestInsHeadOriginal , this.transform.parent , true ) ;
			inst.gameObject.SetActive(true) ;
			inst.transform.position = this.m_PriestInsHeadOriginal.transform.position ;
			inst.enabled = true ;
			inst.Setup() ;
			inst.StartAttack() ;
			
			this.m_OnGenerateInsHead.OnNext(inst) ;
			this.m_EnemyManager.SortEnemyRendererByTail( inst.GetComponent<SpriteRenderer>() ) ;
		}

		private void StartMagic()
		{
			// The object is activated before StartMagic, because the magic's Update runs only
			// while it is active.
			this.m_MagicWeapon.gameObject.SetActive(true) ;
			this.m_MagicWeapon.StartMagic( this.m_FollowTime , this.m_PowRate ) ;
		}

	}

}
