/*
 * Runs a boss enemy as a state machine of coroutines. BattleStart gives the follower its target
 * and enters Contact, and every switch goes through _SetState, which cancels the bow, stops all
 * coroutines and starts the one coroutine for the new state. Once setup is complete, Update counts
 * down the arrow timer to trigger Shoot and runs a per-frame sword machine that can force Escape.
 * A damage subscription tracks total HP lost and repeated arrow hits, stores a pending CallFor and
 * enters Damaged; when Damaged ends it routes to the slug-bullet, mukade or counter-shot phase.
 * Death plays effects, waits for the player's victory pose, sets save flags and changes scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;
using VsRabiane;
using AreaSearch;

namespace Enemy.Laboratory {

	/// <summary>
	/// ダークラビアン
	/// </summary>
	public class DarkRabiane : EnemyBase{

		/// <summary>
		/// Each Vector2 range below is used as Random.Range(x, y). This one sets how many seconds
		/// Contact follows before switching.
		/// </summary>
		[MinMaxSlider(0, 10, true)]
		[LabelText("接近時間")]
		public Vector2 m_ContactTime;
		/// <summary>
		/// Seconds of Escape movement, counted until the escape destination is first reached.
		/// </summary>
		[MinMaxSlider(0, 10, true)]
		[LabelText("逃げる時間")]
		public Vector2 m_EscapeTime;
		/// <summary>
		/// When the destination is first reached, the remaining escape time is replaced by a value
		/// picked from this range.
		/// </summary>
		[MinMaxSlider(0, 10, true)]
		[LabelText("逃げ先での待機時間")]
		public Vector2 m_EscapeEndWaitTime;
		/// <summary>
		/// Countdown between Shoot states. It is re-picked in Awake, when any state is left while
		/// in Shoot, and at the end of _Shoot.
		/// </summary>
		[BoxGroup("弓")]
		[MinMaxSlider(0, 10, true)]
		[LabelText("弓を使いだす時間")]
		public Vector2 m_ShootTime;
		/// <summary>
		/// Aiming wait before the fine-aim loop. It ends early if the enemy stops facing the
		/// player.
		/// </summary>
		[BoxGroup("弓")]
		[MinMaxSlider(0, 5, true)]
		[LabelText("狙い定めはじめまでの時間")]
		public Vector2 m_ShootTimeRange;
		/// <summary>
		/// Burst size is Random.Range(1, m_ShootMax) on ints, so the max is excluded: with 3, a
		/// burst is 1 or 2 arrows.
		/// </summary>
		[BoxGroup("弓")]
		[LabelText("最大連射数")]
		public int m_ShootMax = 3;
		/// <summary>
		/// Compared against Random.value * 100 in CheckNextState: with 65, a roll below 65 goes to
		/// Escape and any other roll goes to Contact.
		/// </summary>
		[BoxGroup("弓")]
		[Range(0,100)]
		[LabelText("弓を打った後に逃げる率")]
		public float m_AfterShootEscapeRate = 65.0f;
		/// <summary>
		/// Set only by the counter-shot path. It zeroes the next aiming wait once and then clears
		/// itself.
		/// </summary>
		private bool m_IsNoTimeShoot = false;

		/// <summary>
		/// Seconds the player must keep touching the sword area before UpdateHammerAttack swings.
		/// </summary>
		[BoxGroup("剣")]
		[LabelText("射程内に入ってからの反応までの時間")]
		public float m_AttackWait = 0.5f;
		/// <summary>
		/// Wait used when the player is still in range after a swing.
		/// </summary>
		[BoxGroup("剣")]
		[LabelText("二回目以降の攻撃までの時間")]
		public float m_AttackWaitSecond = 1.0f;

		[BoxGroup("コリジョン")]
		[LabelText("剣を振る間合い")]
		public Collider2D m_SwordAttackArea;

		/// <summary>
		/// Threshold of total HP lost: crossing 1x requests slug bullets, crossing 2x requests
		/// mukade. With 60, loss going from 50 to 70 gives slug, and 110 to 125 gives mukade.
		/// </summary>
		[LabelText("ステート以降ダメージ量")]
		public int m_DamageHp = 60;

		/// <summary>
		/// Seconds since the last arrow hit. A value of -1 means no hit yet, and Update only
		/// advances it once it is 0 or more.
		/// </summary>
		private float m_LatestArrowDamageTimer = -1;
		[BoxGroup("弓反撃")]
		[LabelText("反撃猶予")]
		public float m_ArrowCounterTime = 2.0f;
		[BoxGroup("弓反撃")]
		[Range(0,100)]
		[LabelText("確率")]
		public float m_ArrowCounterRate = 50;

		[BoxGroup("ジャンプ演出")]
		[LabelText("飛び上がる高さ")]
		public Transform m_TransformJumpUpHeight = null;
		[BoxGroup("ジャンプ演出")]
		[LabelText("ジャンプのカーブ")]
		public AnimationCurve m_JumpCurve;
		[BoxGroup("ジャンプ演出")]
		[LabelText("ジャンプにかかる時間")]
		public float m_JumpTime;
		[BoxGroup("ジャンプ演出")]
		[LabelText("追うカメラの移動開始時間(Out)")]
		public float m_StartCameraMoveTime = 0.8f;
		[BoxGroup("ジャンプ演出")]
		[LabelText("追うカメラの移動時間")]
		public float m_CameraMoveTime = 0.5f;
		[BoxGroup("ジャンプ演出")]
		[LabelText("追うカメラの移動開始時間(In)")]
		public float m_StartCameraMoveTimeIn = 0.1f;
		[BoxGroup("ジャンプ演出")]
		[LabelText("ダミーの偽ラビアン")]
		public Animator m_DummyDarkRabiane = null;
		[BoxGroup("ジャンプ演出")]
		[LabelText("ジャンプ時無効か")]
		public Collider2D[] m_JumpOffColliderArray = null;

		[BoxGroup("ナメクジ弾")]
		[LabelText("オリジナルプレハブ")]
		public CommonBullet m_SlugBulletOriginal = null;
		[BoxGroup("ナメクジ弾")]
		[LabelText("発射座標リスト")]
		public Transform[] m_BulletShotPositions = null;
		[BoxGroup("ナメクジ弾")]
		[LabelText("弾と弾のインターバル")]
		public float m_BulletInterval = 0.5f;
		[BoxGroup("ナメクジ弾")]
		[LabelText("復路開始インターバル")]
		public float m_ReverseStartInterval = 1.0f;
		[BoxGroup("ナメクジ弾")]
		[LabelText("ナメクジ弾の重力スケール")]
		public float m_SlugGravityScale = 1.0f;

		[BoxGroup("ムカデシスター")]
		[LabelText("AttackGroup")]
		public Transform[] m_MukadeSisterRootArray = null;

		[LabelText("シーンチェンジャー")]
		public SceneChangeAndDead m_SceneChangeAndDead = null;
		[LabelText("死亡エフェクト")]
		public GameObject m_DeadEffect = null;
		[LabelText("死亡演出示唆ポッド")]
		public Animator m_PodAnimator = null;

		/// <summary>
		/// Built in Awake: row i holds the MukadeAttack components found under
		/// m_MukadeSisterRootArray[i].
		/// </summary>
		private MukadeAttack[][] m_MukadeAttackJagArray = null;
		private SitAction m_SitAction = null;
		private RabianeFollower m_RabianeFollower = null;
		private ShootAction m_ShootAction = null;
		private float m_ArrowTimer = -1;
		private HammerAction m_HammerAction = null;
		private HP_Status m_Hp_Status = null;
		private Rigidbody2D m_Rigidbody2D = null;
		private CameraTransform m_CameraTransform = null;
		/// <summary>
		/// Camera position saved when the jump starts and lerped back to in _GetOnTheStage.
		/// </summary>
		private Vector3 m_InitCameraPosition = Vector3.zero;
		private float m_NextActionTime;
		/// <summary>
		/// Weapon of the latest damaging hit; it decides Contact or Escape after an ordinary
		/// Damaged state.
		/// </summary>
		private Weapon.WeaponType LatestWeaponType {
			set;
			get;
		}
		/// <summary>
		/// Pending request set by the damage subscription and consumed once by
		/// CheckDamagedNextState. Within one hit, threshold checks run after the counter check, so
		/// a phase request overwrites CounterShoot.
		/// </summary>
		enum CallFor {
			None,
			ShootSlugBullet,
			MukadeSister,
			CounterShoot
		}
		private CallFor m_CallFor = CallFor.None;


		/// <summary>
		/// 戦闘開始
		/// </summary>
		public void BattleStart( Transform inTarget, AreaSearchManager searchManager ){
			// The follower gets its area and target before Contact starts its movement.
			m_RabianeFollower.m_AreaSearchManager = searchManager;
			m_RabianeFollower.m_Target = inTarget;

			// Ends the invincibility that SetupAll applied for Idle.
			m_DamagedAction.programableInvincibble = false;
			m_PodAnimator.Play("slug_in");
			_SetState(State.Contact);
		}


		/// <summary>
		/// ステート管理
		/// </summary>
		private enum State{
			Idle,
			Contact,
			Escape,
			Shoot,
			Damaged,
			ShootSlugBullet,
			MukadeSister,

			Dead,
		}
		private State m_State = State.Idle;
		/// <summary>
		/// ステート切り替え
		/// </summary>
		/// <param name="inState">In state.</param>
		void _SetState( State inState ){
			// Any bow draw is cancelled and input released so a shot does not carry into the next
			// state. Sword permission is cleared, and Contact and Escape set it again.
			m_ShootAction.CancelShoot(true);
			m_ShootAction.UpdateShootInput(false, Vector2.zero);
			m_IsApplyHammerAttack = false;

			// m_State still holds the old state here, so a Shoot interrupted by damage still
			// re-arms the arrow timer.
			if( m_State == State.Shoot ){
				m_ArrowTimer = Random.Range( m_ShootTime.x, m_ShootTime.y );
			}

			// Must run before StartCoroutine so that only the new state's coroutine stays running.
			StopAllCoroutines();

			m_State = inState;
			switch( inState ){
			// Idle starts no coroutine; it only makes the enemy invincible.
			case State.Idle:
				m_DamagedAction.programableInvincibble = true;
				break;
			case State.Contact:     StartCoroutine( _Contact() ); break;
			case State.Escape:      StartCoroutine( _Escape() ); break;
			case State.Shoot:       StartCoroutine( _Shoot() ); break;
			case State.Damaged:     StartCoroutine( _Damaged() ); break;
			case State.ShootSlugBullet: StartCoroutine( _ShootSlugBullet() ); break;
			case State.MukadeSister: StartCoroutine( _MukadeSister() ); break;
			case State.Dead: StartCoroutine( _Dead() ); break;
			}
		}


		/// <summary>
		/// 接近
		/// </summary>
		private IEnumerator _Contact(){
			// Swings are allowed only while this movement is active.
			m_IsApplyHammerAttack = true;
			m_RabianeFollower.Mode = RabianeFollower.EMode.Contact;
			m_RabianeFollower.Play();

			yield return new WaitForSeconds( Random.Range( m_ContactTime.x, m_ContactTime.y ) );

			m_IsApplyHammerAttack = false;
			m_RabianeFollower.Stop();

			// A swing already in progress finishes before the next state is chosen.
			yield return new WaitWhile(()=>{ return m_HammerAction.isAttacking; });
			CheckNextState();
		}


		/// <summary>
		/// 逃げる
		/// </summary>
		private IEnumerator _Escape(){
			m_IsApplyHammerAttack = true;
			m_RabianeFollower.Mode = RabianeFollower.EMode.Escape;
			m_RabianeFollower.Play();

			// Example: the escape pick is 4 s, the destination is reached at 1.5 s and the wait
			// pick is 2 s, so the loop exits at about 3.5 s.
			float timer = Random.Range( m_EscapeTime.x, m_EscapeTime.y );
			bool alreadyReached = false;
			while( timer > 0 ){
				yield return null;

				timer -= Time.deltaTime;
				if( m_RabianeFollower.IsReachDestination ){
					if( !alreadyReached ){
						alreadyReached = true;
						timer = Random.Range( m_EscapeEndWaitTime.x, m_EscapeEndWaitTime.y);
					}
					// Keeps facing the player while waiting at the destination.
					m_DirectionHandler.TurnToTarget( m_PlayerBody.transform.position );
				}
			}
			m_IsApplyHammerAttack = false;
			m_RabianeFollower.Stop();

			yield return new WaitWhile(()=>{ return m_HammerAction.isAttacking; });
			CheckNextState();
		}

		private IEnumerator _Damaged()
		{
			m_DamagedAction.programableInvincibble = true;
			m_RabianeFollower.Stop();
			yield return null;	//	ダメージを受けていることを確認するために1f待つ

			yield return new WaitWhile( () => m_DamagedAction.isDamaged );
			// Invincibility stays on while a slug or mukade phase is pending; those phases turn it
			// off when they end.
			if( m_CallFor == CallFor.None || m_CallFor == CallFor.CounterShoot ) m_DamagedAction.programableInvincibble = false;
			CheckDamagedNextState();
		}


		/// <summary>
		/// 弓で攻撃
		/// </summary>
		IEnumerator _Shoot(){
			// The bow's SpriteRenderer and its "center" child are needed to aim. If either is
			// missing, the enemy escapes without shooting.
			SpriteRenderer spriteSample = m_ShootAction.bowAnimator.GetComponent<SpriteRenderer>();
			Transform objCenter = m_ShootAction.bowAnimator.transform.Find("center");
			if( !objCenter || !spriteSample ){
				_SetState(State.Escape);
				yield break;
			}
			m_RabianeFollower.Stop();

			int rabidCount = Random.Range(1, m_ShootMax);

			do {
				//	現在装備している弓のアニメーションを取得
				//	"center" → 矢を射出する座標の親、なければ取得不可
				//	ラビアンを見て、ラビアンの少し上方向や下方向なら、必要に応じて「構え」もそれに合わせて変えてみる

				Vector3 toPlayer = m_PlayerControler.transform.position - objCenter.position;
				// The dot product with up is compared against sin 40° (about 0.643). More than 40°
				// above horizontal gives up input, more than 40° below gives down, and anything
				// else gives level. A player directly above gives a dot of 1, so the input is up.
				float dot = Vector3.Dot(toPlayer.normalized, Vector3.up);
				float mindot = Mathf.Sin(40.0f * Mathf.Deg2Rad);
				Vector2 input = dot > mindot ? Vector2.up : dot < -1 * mindot ? Vector2.down : Vector2.zero;

				m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
				m_ShootAction.UpdateShootInput( true, input );
				yield return null;

				float waitTime = Random.Range(m_ShootTimeRange.x, m_ShootTimeRange.y);
				if( m_IsNoTimeShoot ){
					waitTime = 0;
					m_IsNoTimeShoot = false;
				}
				float time = 0;
				// Aiming is cut short if the enemy no longer faces the player.
				while( time < waitTime ){
					if( m_DirectionHandler.IsAlreadyTurnTarget( m_PlayerControler.transform.position ) == false ){
						break;
					}
					time += Time.deltaTime;
					yield return null;
				}
				// time keeps the total from the aiming wait, so the aiming wait and this loop
				// together last at most 5 seconds.
				while( time < 5.0f ){	//	最大で5秒間待ち続ける
					time += Time.deltaTime;

					Sprite spriteBow = spriteSample.sprite;
					if( !spriteBow ){
						m_ShootAction.UpdateShootInput( true, input );
						yield return null;
						continue;
					}
					// A child named after the current bow sprite marks the arrow point for that
					// frame. While it is missing, the draw is just held.
					Transform objCenterPos = m_ShootAction.bowAnimator.transform.Find(spriteBow.name);
					if( !objCenterPos ){
						m_ShootAction.UpdateShootInput( true, input );
						yield return null;
						continue;
					}
					//	これでBowアニメーションから放つ矢の発射座標が取得できるはずだが…
					float arrowSpeed = m_ShootAction.arrowSpeed;
					// The center-to-point direction is taken as the arrow's launch direction.
					toPlayer = objCenterPos.position - objCenter.position;
					Vector3 arrowNormalizeVelocity = toPlayer.normalized;

					//	②ラビアン座標から逆算して判定する
					float deltaTime = 0.1f;
					float flightTime = 2.0f;//	最大2秒間飛ばす
					float elapseTime = 0;
					Vector3 shootPos = objCenter.transform.position;
					Vector3 targetPos = m_PlayerControler.transform.position + (Vector3.up * 0.2f);
					float frontDif = 0.3f;
					float yDif = 0.15f;
					bool isHit = false;

					float gScale = m_ShootAction.arrow.GetComponent<Rigidbody2D>().gravityScale;
					// Simulates the flight in 0.1 s steps for up to 2 s using x = x0 + vx·t and y
					// = y0 + vy·t + ½·gScale·g·t². Any sample within ±0.3 horizontally and ±0.15
					// vertically of a point 0.2 above the player counts as a hit.
					while( elapseTime < flightTime ){
						float x = shootPos.x + (arrowNormalizeVelocity * arrowSpeed).x * elapseTime;
						float y = shootPos.y + (gScale * 0.5f) * Physics2D.gravity.y * elapseTime * elapseTime + (arrowNormalizeVelocity * arrowSpeed).y * elapseTime;
						elapseTime += deltaTime;

						if( x-frontDif < targetPos.x && targetPos.x < x+frontDif &&
							y-yDif < targetPos.y && targetPos.y < y+yDif ){
							isHit = true;
						}
					}

					// The draw is released on a predicted hit or when the player is no longer in
					// the facing direction.
					if( isHit || !m_DirectionHandler.IsAlreadyTurnTarget( m_PlayerControler.transform.position ) ){
						break;
					}

					m_ShootAction.UpdateShootInput( true, input );
					yield return null;
				}
				// Releases the draw input. The next frame then waits until isShooting is false
				// before the burst continues.
				m_ShootAction.UpdateShootInput( false, input );

				yield return null;
				yield return new WaitWhile(()=>{ return m_ShootAction.isShooting; });
			} while( --rabidCount > 0 );

			//	次の矢のための時間を再度設定する
			m_ArrowTimer = Random.Range( m_ShootTime.x, m_ShootTime.y );
			CheckNextState();
		}


		/// <summary>
		/// 大剣攻撃
		/// </summary>
		IEnumerator _AttackHammer(){
			// Requires the player to touch the sword area through m_AttackWait and then again,
			// with no swing running and permission set. It then waits m_AttackWait more, swings,
			// waits for the swing to end, and switches to Escape.
			for(float timer = m_AttackWait; timer > 0; timer -= Time.deltaTime ){
				if( !m_PlayerBody.IsTouching(m_SwordAttackArea) ){
					yield break;
				}
				yield return null;
			}

			if( !m_PlayerBody.IsTouching(m_SwordAttackArea) ){
				yield break;
			}

			if( m_HammerAction.isAttacking ){
				yield break;
			}
			if( !m_IsApplyHammerAttack ){
				yield break;
			}
			yield return new WaitForSeconds( m_AttackWait );

			m_DirectionHandler.TurnToTarget( m_PlayerBody.transform.position );
			m_HammerAction.Attack();
			yield return null;

			yield return new WaitWhile(()=>{ return m_HammerAction.isAttacking; });

			_SetState(State.Escape);
		}


		/// <summary>
		/// 死亡
		/// </summary>
		IEnumerator _Dead()
		{
			m_RabianeFollower.Stop();
			// The body is frozen in place with the damaged animation while the death effect plays.
			GetComponent<DamagedAnimation>().enabled = false;
			m_Animator.Play("damaged");
			m_Animator.SetBool(AnimStateDamaged, true);
			m_Rigidbody2D.isKinematic = true;
			m_Rigidbody2D.velocity = Vector2.zero;

			// The effect is moved to this object's parent, so it is no longer this object's child.
			m_DeadEffect.transform.SetParent(this.transform.parent);
			m_DeadEffect.SetActive(true);

			Finder.GetManager<SoundManager>().FadeOutBGM(2.0f);

			Animator effectAnimator = m_DeadEffect.GetComponent<Animator>();
			yield return null;
			// The frame yield lets the effect's current state be read after it starts;
			// normalizedTime reaches 1 when the first loop of that state ends.
			yield return new WaitWhile(() => (effectAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f));

			//delegatedじゃないとプレイヤーが重力で落ち続けるため
			m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
			// Stops horizontal movement, then waits for the player to be grounded before the
			// victory pose.
			m_PlayerControler.GetComponent<MoveAction>().Move(0.0f);
			GroundChecker playerGroundChecker = m_PlayerControler.GetComponent<GroundChecker>();
			yield return new WaitWhile(() => (!playerGroundChecker.isGround));

			Animator playerAnimator = m_PlayerControler.GetComponent<Animator>();
			playerAnimator.Play("ra_victory");
			yield return null;
			yield return new WaitWhile(() => (playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f));

			SaveData saveData = Finder.GetManager<DataManager>().saveData;
			// MentionGallery is set only on the first clear, because the check runs before
			// ClearLaboratory is set.
			if( !saveData.IsFlag(FlagID.ClearLaboratory) ){
				saveData.SetFlag(FlagID.MentionGallery, true);
			}
			saveData.SetFlag(FlagID.ClearLaboratory, true);
			
			Finder.GetManager<SequenceManager>().ChangeScene("Home");
		}
		
		/// <summary>
		/// ナメクジを出す
		/// </summary>
		/// <returns></returns>
		private IEnumerator _ShootSlugBullet(){
			// The body leaves the stage before any bullets are fired.
			yield return StartCoroutine(_GetOffTheStage());

			for(int forAndBack = 0; forAndBack < 2; ++forAndBack) {

				IEnumerable<Transform> enumerable = m_BulletShotPositions;
				if(forAndBack == 1) {
					enumerable = enumerable.Reverse();        // 往路は前から、復路は後ろから。
				}

				bool isFirst = true;
				foreach(Transform bulletShotPosition in enumerable) {
					// The interval runs only between bullets, not before the first bullet of a
					// pass.
					if(!isFirst) { yield return new WaitForSeconds(m_BulletInterval); }
					isFirst = false;

					// Spawned under the parent so bullets do not move with this body. Each bullet
					// gets this enemy's weapon owner and a gravity override.
					var bullet = Instantiate(m_SlugBulletOriginal, bulletShotPosition.position, Quaternion.identity, transform.parent);
					bullet.GetComponentInChildren<Weapon>().SetOwner(m_WeaponOwner);
					bullet.GetComponent<CommonBullet>().Setup();
					bullet.GetComponent<Rigidbody2D>().gravityScale = m_SlugGravityScale;
				}

				// This wait also runs after the second pass, before the return to stage.
				yield return new WaitForSeconds(m_ReverseStartInterval);
			}

			yield return StartCoroutine(_GetOnTheStage());

			// The next phase's game-over string and pod animation are set only if the player is
			// still alive.
			if(!m_PlayerDeadAction.isDied) {
				m_SceneChangeAndDead.param.m_GameOverStateString = "Mukade";
				m_PodAnimator.Play("mukade_in");
			}
			m_DamagedAction.programableInvincibble = false;

			CheckNextState();
		}

		/// <summary>
		/// ムカデシスター
		/// </summary>
		/// <returns></returns>
		private IEnumerator _MukadeSister()
		{
			// Set before leaving the stage, so a player death during this phase uses it.
			m_SceneChangeAndDead.param.m_GameOverStateString = "Mukade";
			yield return StartCoroutine(_GetOffTheStage());

			if(m_MukadeSisterRootArray != null) {
				// Groups run one at a time: the next root activates only when every MukadeAttack
				// in the current group reports IsEnd.
				for(int i = 0; i < m_MukadeAttackJagArray.GetLength(0); ++i) {
					m_MukadeSisterRootArray[i].gameObject.SetActive(true);
					var mukadeAttackArray = m_MukadeAttackJagArray[i];
					foreach(var mkdAtk in mukadeAttackArray) { mkdAtk.Attack(); }
					yield return new WaitUntil(() => mukadeAttackArray.Count(mkdAtk => !mkdAtk.IsEnd) == 0);
				}
			}

			yield return StartCoroutine(_GetOnTheStage());

			// After the phase, the game-over state is cleared and the scene changer gets a new
			// target scene.
			m_SceneChangeAndDead.param.m_GameOverStateString = string.Empty;
			m_SceneChangeAndDead.param.m_IsSetGameOverState = false;
			m_SceneChangeAndDead.param.targetScene = "laboratory5_go_yuri";
			m_PodAnimator.Play("mukade_out");
			
			m_DamagedAction.programableInvincibble = false;
			CheckNextState();
		}



		/// <summary>
		/// Waits until grounded, then disables the jump colliders and calls Sit every frame for 1
		/// s. It then goes kinematic and moves Y along m_JumpCurve for m_JumpTime, and the loop is
		/// skipped if m_JumpTime is 0 or less. Finally it waits for any camera lerp and the dummy's
		/// in clip to finish.
		/// </summary>
		private IEnumerator _GetOffTheStage()
		{

			m_RabianeFollower.Stop();
			yield return new WaitUntil(() => m_GroundChecker.isGround);

			//ジャンプする前に消すコライダーは消しておく
			foreach(var col in m_JumpOffColliderArray) { col.enabled = false; }

			float timer = 1.0f;
			while(timer > 0) { m_SitAction.Sit(); yield return null; timer -= Time.deltaTime; }

			float fromY = transform.position.y;
			float toY = m_TransformJumpUpHeight.position.y;

			m_Rigidbody2D.isKinematic = true;
			m_Animator.SetBool(Jump, true);
			m_Animator.Play("jump_up_start");
			m_InitCameraPosition = m_CameraTransform.position;

			// Scaling by (1, 0) keeps the saved camera x and sets y to 0.
			Vector2 followDarkRabianeCameraPosition = Vector2.Scale(m_InitCameraPosition, (Vector2.right));
			timer = m_JumpTime;
			var cameraTimer = this.m_StartCameraMoveTime;
			while(timer > 0 && m_JumpTime > 0)
			{
				// Example: with m_JumpTime 2 and timer 0.5, pertime is 0.75.
				float pertime = 1.0f - timer / m_JumpTime;
				float curveY = Mathf.Lerp(fromY, toY, m_JumpCurve.Evaluate(pertime));
				transform.SetPositionY(curveY);
				yield return null;
				timer -= Time.deltaTime;

				// The decrement runs only while cameraTimer is positive, so LerpMove is called at
				// most once, on the frame the delay runs out during the jump.
				if(cameraTimer > 0f && (cameraTimer -= Time.deltaTime) <= 0f)
				{
					m_CameraTransform.LerpMove(followDarkRabianeCameraPosition, this.m_CameraMoveTime, CameraTransform.LerpLogic.Sin);
				}
			}


			yield return new WaitWhile(() => m_CameraTransform.IsLerpMoving);
			m_DummyDarkRabiane.Play("dark_rabiane_in", 0);
			yield return null;
			yield return new WaitWhile(() => m_DummyDarkRabiane.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		}


		/// <summary>
		/// Reverses the exit: dummy out clip, jump flag cleared, physics back on, camera lerped
		/// back, then colliders restored after landing.
		/// </summary>
		private IEnumerator _GetOnTheStage()
		{
			m_DummyDarkRabiane.Play("dark_rabiane_out", 0);
			yield return null;
			yield return new WaitWhile(() => m_DummyDarkRabiane.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

			m_Animator.SetBool(Jump, false);
			m_Rigidbody2D.isKinematic = false;

			yield return null;


			yield return new WaitForSeconds(m_StartCameraMoveTimeIn);
			m_CameraTransform.LerpMove(m_InitCameraPosition, this.m_CameraMoveTime, CameraTransform.LerpLogic.Sin);

			yield return new WaitUntil(() => m_GroundChecker.isGround);

			foreach(var col in m_JumpOffColliderArray) { col.enabled = true; }
		}
		


		/// <summary>
		/// 状態遷移
		/// </summary>
		private void CheckNextState(){
			// Contact and Escape alternate, Shoot picks one at random, and the special phases
			// return to Contact. Idle, Damaged and Dead are not handled here, so calling this in
			// those states does nothing.
			switch( m_State ){
			case State.Contact:    _SetState(State.Escape); break;
			case State.Escape:     _SetState(State.Contact); break;
			case State.Shoot:{
				if (Random.value * 100 < m_AfterShootEscapeRate)
				{
					_SetState(State.Escape);
				}
				else
				{
					_SetState(State.Contact);
				}
				break;
			}

			case State.ShootSlugBullet: _SetState(State.Contact); break;

			case State.MukadeSister: _SetState(State.Contact); break;
			}
		}

		/// <summary>
		/// A pending CallFor takes priority and is cleared after use. Otherwise an arrow hit leads
		/// to Contact and any other weapon to Escape.
		/// </summary>
		private void CheckDamagedNextState()
		{
			if(m_CallFor != CallFor.None)
			{
				switch(m_CallFor)
				{
				case CallFor.ShootSlugBullet:
					_SetState(State.ShootSlugBullet);
					break;
				case CallFor.MukadeSister:
					_SetState(State.MukadeSister);
					break;
				case CallFor.CounterShoot:
					m_IsNoTimeShoot = true;
					_SetState(State.Shoot);
					break;
				}
				m_CallFor = CallFor.None;
			}
			else
			{
				if(LatestWeaponType == Weapon.WeaponType.Arrow)
				{
					_SetState(State.Contact);
				}
				else
				{
					_SetState(State.Escape);
				}
			}
		}

		
		/// <summary>
		/// With this attribute, calls to DebugLog are compiled only when DARK_RABIAN_DEBUG is
		/// defined.
		/// </summary>
		[System.Diagnostics.Conditional("DARK_RABIAN_DEBUG")]
		private void DebugLog(string text)
		{
			Debug.Log(text);
		}


		#region GraphicnalSequence

		static readonly int Jump = Animator.StringToHash("jump");
		static readonly int AnimStateDamaged = Animator.StringToHash("damaged");


		/// <summary>
		/// Total HP lost at the previous hit, used to detect when a threshold is crossed.
		/// </summary>
		int m_DamagedCurrent = 0;
		protected override void SetupAll()
		{
			base.SetupAll();
			m_CameraTransform = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTransform>();
			// Every child sequence observer except this object is told that setup has ended.
			var childObService = Finder.GetAllObjectsInChidren<ISequenceObserver>(this.gameObject, true);
			foreach(var partObserver in childObService)
			{
				if(partObserver is DarkRabiane) { continue; }
				partObserver.NotifyManagerSetupEnded();
			}

			m_NextActionTime = 2.0f;

			//	被ダメージイベントを登録しておく
			m_DamagedAction.isDamagedUxProp.Where( isDamaged => isDamaged ).Where( _ => m_Hp_Status.hp > 0 ).Subscribe( _ => {

				//続けて矢が刺さったら確率で即座に反撃する
				LatestWeaponType = m_DamagedAction.LatestWeaponType;
				if(LatestWeaponType == Weapon.WeaponType.Arrow) {
					// Only a second arrow within the window can trigger a counter, since the first
					// hit sees -1. Example: arrows at 0 s and 1.5 s with a 2 s window give a 50%
					// roll.
					if(0 <= m_LatestArrowDamageTimer && m_LatestArrowDamageTimer < m_ArrowCounterTime) {
						if(Random.value * 100 < m_ArrowCounterRate) {
							m_CallFor = CallFor.CounterShoot;
						}
					}
					m_LatestArrowDamageTimer = 0;
				}
				
				int   beforeDamaged = m_DamagedCurrent;
				int   currentDamaged = (m_Hp_Status.maxHP - m_Hp_Status.hp);
				// 2x is tested first, so a hit that crosses both thresholds requests mukade. With
				// 60, a loss going from 50 to 130 gives MukadeSister and skips the slug phase.
				if(beforeDamaged < m_DamageHp * 2 && currentDamaged >= m_DamageHp * 2) {
					m_CallFor = CallFor.MukadeSister;
				} else if(beforeDamaged < m_DamageHp && currentDamaged >= m_DamageHp) {
					m_CallFor = CallFor.ShootSlugBullet;
				}
				m_DamagedCurrent = currentDamaged;
			
				_SetState( State.Damaged );
			} ).AddTo( this.gameObject );
			m_DeadAction.isDiedUxProp.Where( isDead => isDead ).Subscribe( _ => {
				//	死亡演出に入る
				_SetState( State.Dead );
			});

			// The effect's "hide" animation event disables every SpriteRenderer on this object.
			m_DeadEffect.GetComponent<VariousAnimEvent>().vaeStringFuncProp
						.Where(eventName => eventName == "hide")
						.Subscribe(_ => {
							foreach(var sr in GetComponents<SpriteRenderer>()) { sr.enabled = false; }
						})
						.AddTo(this.gameObject);

			// The enemy stays invincible and idle until BattleStart is called.
			m_DamagedAction.programableInvincibble = true;
			_SetState( State.Idle );
		}

		public override void Awake()
		{
			base.Awake();
			m_SitAction = GetComponent<SitAction>();
			m_RabianeFollower = GetComponent<RabianeFollower>();
			m_HammerAction = GetComponent<HammerAction>();
			m_ShootAction = GetComponent<ShootAction>();
			m_Hp_Status = GetComponent<HP_Status>();

			//	次の矢のための時間を再度設定する
			m_ArrowTimer = Random.Range(m_ShootTime.x, m_ShootTime.y);

			m_Rigidbody2D = GetComponent<Rigidbody2D>();

			// Built once here, so m_MukadeSisterRootArray must be assigned before Awake runs.
			m_MukadeAttackJagArray = new MukadeAttack[m_MukadeSisterRootArray.Length][];
			for( int i = 0 ; i < m_MukadeSisterRootArray.Length ; i++ ){
				m_MukadeAttackJagArray[i] = m_MukadeSisterRootArray[i].GetComponentsInChildren<MukadeAttack>();
			}
		}


		public override void Update()
		{
			base.Update();

			// Nothing is counted or triggered until the base setup reports complete.
			if( !IsSetupComplete ){
				return;
			}
			if(m_LatestArrowDamageTimer >= 0) {
				m_LatestArrowDamageTimer += Time.deltaTime;
			}
			UpdateArrowAttack();
			UpdateHammerAttack();
		}

		enum HammerAttackState {
			OutOfRange,	//	範囲外
			InRangeWait,//	範囲内でも待機
			Attack,		//	攻撃
		}
		private HammerAttackState m_HammerAttackState = HammerAttackState.OutOfRange;
		private float m_HammerAttackTimer = 0;
		private bool m_IsApplyHammerAttack = false;
		/// <summary>
		/// 大剣の攻撃の更新
		/// </summary>
		void UpdateHammerAttack(){
			// Resetting to OutOfRange means a return to Contact or Escape starts the range wait
			// from the beginning.
			if(!m_IsApplyHammerAttack) {
				m_HammerAttackState = HammerAttackState.OutOfRange;
				return;
			}
			if( m_State != State.Contact && m_State != State.Escape ){
				m_HammerAttackState = HammerAttackState.OutOfRange;
				return;
			}
			// OutOfRange becomes InRangeWait on contact. InRangeWait counts m_AttackWait down and
			// swings below 0, or resets if contact is lost. Attack waits for the swing to end.
			switch( m_HammerAttackState ){
			case HammerAttackState.OutOfRange:
				if( m_PlayerBody.IsTouching(m_SwordAttackArea) ){
					m_HammerAttackState = HammerAttackState.InRangeWait;
					m_HammerAttackTimer = m_AttackWait;
				}
				break;
			case HammerAttackState.InRangeWait:
				if( m_PlayerBody.IsTouching(m_SwordAttackArea) == false ){
					m_HammerAttackState = HammerAttackState.OutOfRange;
					return;
				}
				m_HammerAttackTimer -= Time.deltaTime;
				if( m_HammerAttackTimer < 0 ){
					m_DirectionHandler.TurnToTarget( m_PlayerBody.transform.position );
					m_HammerAction.Attack();
					m_HammerAttackState = HammerAttackState.Attack;
				}
				break;
			case HammerAttackState.Attack:
				if( !m_HammerAction.isAttacking){
					m_HammerAttackState = HammerAttackState.OutOfRange;

					// If the player is still in range, the state is left in InRangeWait with the
					// shorter second wait. _SetState then clears permission, and the Escape
					// coroutine grants it again on start, so that wait resumes during Escape.
					if( m_PlayerBody.IsTouching(m_SwordAttackArea) ){
						m_HammerAttackTimer = m_AttackWaitSecond;
						m_HammerAttackState = HammerAttackState.InRangeWait;

						_SetState(State.Escape);
					} else {
						m_HammerAttackState = HammerAttackState.OutOfRange;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Counts down only in Contact or Escape and never mid-swing. While airborne the timer
		/// keeps going negative, so Shoot starts on the first grounded frame.
		/// </summary>
		void UpdateArrowAttack(){
			if( m_State != State.Contact && m_State != State.Escape ){
				return;
			}
			if( m_HammerAction.isAttacking ){
				return;
			}


			m_ArrowTimer -= Time.deltaTime;
			if( m_ArrowTimer < 0 && m_GroundChecker.isGround ){
				_SetState( State.Shoot );
			}
		}

		#endregion
	}
}
