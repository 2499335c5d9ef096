/*
 * Moves a magic effect sideways toward the player after StartMagic, then deactivates itself once
 * its current animation finishes. Its hit collider is switched on and off only by "Start" and
 * "End" animation events. NotifyManagerSetupEnded must run before StartMagic, since it fetches the
 * animator that StartMagic plays.
 */
using NORROVIO.AnimationSupport.Function;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

namespace Enemy.Laboratory
{

	public class PriestInsMagic : MonoBehaviour, ISequenceObserver
	{
		private enum State
		{
			Idle , 	// ポワーン
			Follow , 	// ポワーン突進　
			FollowEnd , 	// ポワーン突進終わり
		}
		
		[LabelText("魔法本体")]
		public Transform m_MagicMain ;
		
		[LabelText("当たり判定")]
		public Collider2D m_Collider2D ;
		
		// 魔法本体のアニメーター
		Animator m_MagicMainAnimator ;
		// プレイヤー参照用.
		Transform m_PlayerTransform ;
		
		// 追従時間
		float m_FollowTimer ;
		// 追従時間
		float m_FollowTimeMax ;
		float m_PowRate ;
		
		State m_State ;

		public void StartMagic(float followTime , float powRate)
		{
			this.m_MagicMainAnimator.Play( "spawn" , 0 , 0.0f ) ;
			// The collider stays off until the animation's "Start" event.
			this.m_Collider2D.enabled = false ;
			
			this.m_FollowTimer = followTime ;
			this.m_FollowTimeMax = followTime ;
			this.m_PowRate = powRate ;
			
			this.m_State = State.Follow ;
		}

		private void Awake()
		{
			this.m_PlayerTransform = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>().transform ;
			this.m_Collider2D.enabled = false ;
			
			this.m_State = State.Idle ;
		}

		private void Update()
		{
			switch( this.m_State )
			{
				case State.Follow :
					// Keeps the magic's own y, so only x tracks the player.
					Vector3 playerPosition = new Vector3( this.m_PlayerTransform.position.x , this.m_MagicMain.position.y ) ;
					this.m_FollowTimer -= Time.deltaTime ;
					
					// When the timer runs out, the magic does not move in that frame.
					if( this.m_FollowTimer <= 0.0f )
					{
						this.m_State = State.FollowEnd ;
						break ;
					}
					
					// The lerp fraction falls from near 1 toward 0; for example, with followTime
					// 0.5, powRate 2 and 0.25 seconds left, rate 0.5 becomes 0.25, so a quarter of
					// the remaining gap closes this frame.
					float rate = this.m_FollowTimer / this.m_FollowTimeMax ;
					rate = Mathf.Pow(rate , this.m_PowRate) ;
					this.m_MagicMain.position = Vector3.Lerp( this.m_MagicMain.position , playerPosition , rate ) ;
					break ;
				
				case State.FollowEnd :
					// Waits for the current animation to complete; deactivating then stops Update
					// until StartMagic is called again.
					if( this.m_MagicMainAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f )
					{
						this.m_MagicMainAnimator.Play( "wait" , 0 , 0.0f ) ;
						this.gameObject.SetActive(false) ;
						this.m_State = State.Idle ;
					}
					break ;
			}
		}

		public void NotifyManagerSetupEnded()
		{
			// Sets the animator that StartMagic and Update rely on.
			this.m_MagicMainAnimator = this.m_MagicMain.GetComponentInChildren<Animator>() ;
			this.m_MagicMainAnimator.Play( "wait" , 0 , 0.0f ) ;
			
			var ae = this.m_MagicMainAnimator.GetComponent<VariousAnimEvent>() ;
			ae.vaeStringFuncProp
			  .Where( label => label == "Start" )
			  .Subscribe( _ =>
			              {
				              this.m_Collider2D.enabled = true ;
			              } )
			  .AddTo( this.gameObject ) ;
			
			ae.vaeStringFuncProp
			  .Where( label => label == "End" )
			  .Subscribe( _ =>
			              {
				              this.m_Collider2D.enabled = false ;
			              } )
			  .AddTo( this.gameObject ) ;
		}
	}

}
