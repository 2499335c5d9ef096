/*
 * Runs a boss that, once its battle starts, launches copies of an inactive slug template on a
 * fixed interval up to a cap. It tracks those copies in a slot array and drops them when they die
 * or fall below y = -2. State changes go through _SetState, which stops the one tracked state
 * coroutine before starting the next, so Wait, Damage and Dead never overlap. UniRx subscriptions
 * made in SetupAll switch to Damage or Dead from the damage and death components. A separate
 * coroutine can throw the player along an arc, and the Dead sequence ends by saving a clear flag
 * and loading Home.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class SlugBoss : EnemyBase
{
	/// <summary>
	/// In _SetState only Wait, Damage and Dead start a coroutine; the other values just stop the
	/// current one and are recorded.
	/// </summary>
	public enum State
	{
		EventIdle,
		Wait,
		Shoot,
		Dead,
		Damage,
		Respawn,
	}

	/// <summary>
	/// Seconds _Wait sleeps before each spawn attempt.
	/// </summary>
	[SerializeField, LabelText("ナメクジを発射する周期")] public float m_SlugSpawnInterval;
	[SerializeField, LabelText("召喚するナメクジ")] public GameObject m_Slug;
	[SerializeField, LabelText("ナメクジ射出位置")] public Transform m_SlugSpawnPoint;
	[SerializeField, LabelText("ナメクジ右手")] public SlugBossForward m_SlugBossForward;
	[SerializeField, LabelText("ナメクジ左手")] public SlugBossBackward m_SlugBossBackward;
	/// <summary>
	/// Cap checked by _Wait and also the length of m_ObserveSlugArray, fixed in Awake.
	/// </summary>
	[SerializeField, LabelText("最大ナメクジ生成数")] public int m_MaxSlugNum;
	/// <summary>
	/// Launch speed for ExecPlayerResumePosition; together with m_RespawnAttackAngle in degrees it
	/// sets both the arc and its duration.
	/// </summary>
	[SerializeField, LabelText("復活吹き飛ばしの速さ")] public float m_RespawnAttackSpeed;
	[SerializeField, LabelText("復活吹き飛ばしの角度")] public float m_RespawnAttackAngle;
	
	// ======== private ========

	private bool m_NowResumePlayerPosition;
	private State m_State;
	private int m_SlugNum;
	/// <summary>
	/// Only the state coroutine is stored here, so _SetState never stops the player repositioning
	/// coroutine.
	/// </summary>
	private Coroutine m_CurrentCoroutine;
	/// <summary>
	/// Slots for live spawned slugs; a null entry is free and m_SlugNum counts the filled ones.
	/// </summary>
	private Slug[] m_ObserveSlugArray;

	// ======== Property ========
	public bool isDead { get { return m_State == State.Dead; } }

	// ======== MonoBehaviour Methods ========

	public override void Awake()
	{
		// The template stays inactive; each spawn instantiates and activates a copy.
		m_Slug.SetActive(false);
		m_ObserveSlugArray = new Slug[m_MaxSlugNum];

		base.Awake();
	}


	// プレイヤー位置の補正
	public void ResumePlayerPosition()
	{
		if(m_NowResumePlayerPosition){ return; }

		m_NowResumePlayerPosition = true;
		StartCoroutine(ExecPlayerResumePosition());
	}

	/// <summary>
	/// Moves the player kinematically along a projectile path up to its apex, then hands motion
	/// back to physics. Gravity y is negative, so endTime = -v·sinθ / g is the time to the top:
	/// speed 10 at 30° with g = -9.81 gives 5 / 9.81 ≈ 0.51 s.
	/// </summary>
	private IEnumerator ExecPlayerResumePosition()
	{
		// プレイヤーに無敵付与
		m_PlayerDamagedAction.programableDamaged = true;
		m_PlayerDamagedAction.programableInvincibble = true;

		Vector3 initPos = m_PlayerControler.transform.position;

		// プレイヤーの投げ出し処理
		float time = 0.0f;
		float rot = Mathf.Deg2Rad * m_RespawnAttackAngle;
		float speed = m_RespawnAttackSpeed;
		float grad = Physics2D.gravity.y;
		float endTime = -1.0f * speed * Mathf.Sin(rot) / grad;
		Rigidbody2D_Controler controler = m_PlayerControler.GetComponent<Rigidbody2D_Controler>();
		Rigidbody2D rigidbody = m_PlayerControler.GetComponent<Rigidbody2D>();
		GroundChecker groundChecker = m_PlayerControler.GetComponent<GroundChecker>();
		// 物理挙動を無効化
		rigidbody.isKinematic = true;
		// プレイヤーを移動させる
		while(time < endTime)
		{
			// The offset is recomputed each frame from initPos and elapsed time instead of
			// accumulated, so frame rate changes the timing but not the curve; time grows after
			// the yield, so the first frame leaves the player at initPos.
			Vector3 pos = Vector3.zero;
			pos.x = speed * Mathf.Cos( rot ) * time;
			pos.y = speed * Mathf.Sin( rot ) * time + 0.5f * grad * time * time;
			m_PlayerControler.transform.position = initPos + pos;
			yield return null;
			time += Time.deltaTime;
		}
		// 物理挙動の動作を行う
		rigidbody.isKinematic = false;
		controler.SetUseUnityRigidbody2D();
		// Continues the motion without a jump: vertical speed v·sinθ + g·t is about zero at the
		// apex, so the player falls from there under gravity.
		rigidbody.velocity = new Vector2(speed * Mathf.Cos(rot), speed * Mathf.Sin(rot) + grad * time);
		// 接地するまで待機
		yield return new WaitUntil(() => { return groundChecker.isGround; });
		// Invincibility lasts until landing, not just until the scripted arc ends.
		m_PlayerDamagedAction.programableDamaged = false;
		m_PlayerDamagedAction.programableInvincibble = false;
		controler.UnUseUnityRigidbody2D();

		m_NowResumePlayerPosition = false;
	}

	// 初期化
	protected override void SetupAll()
	{
		base.SetupAll();

		_ResetCollider();

		// Only transitions to true trigger Damage; the return to Wait comes from _Damaged itself.
		m_DamagedAction.isDamagedUxProp
				.Where(isDamaged => isDamaged)
				.Subscribe(_ =>
				{
					_SetState(State.Damage);
				});
		
		m_DeadAction.isDiedUxProp
				.Where(isDead => isDead)
				.Subscribe(isDied =>
				{
					_SetState(State.Dead);
				});
	}

	/// <summary>
	/// Stops the previous state coroutine first; if the component is inactive it returns before
	/// recording inState, so m_State keeps the old value.
	/// </summary>
	private void _SetState(State inState)
	{
		if(m_CurrentCoroutine != null)
		{
			StopCoroutine(m_CurrentCoroutine);
			m_CurrentCoroutine = null;
		}
		if(!isActiveAndEnabled){ return; }

		switch( inState )
		{
		case State.Wait:
			m_CurrentCoroutine = StartCoroutine(_Wait());
			break;
		case State.Damage:
			m_CurrentCoroutine = StartCoroutine(_Damaged());
			break;
		case State.Dead:
			m_CurrentCoroutine = StartCoroutine(_Dead());
			break;
		}
		m_State = inState;
	}

	public void StartBossEvent()
	{
		_SetState(State.EventIdle);
	}
	public void StartBattle()
	{
		_SetState(State.Wait);
	}
	/// <summary>
	/// Loops until _SetState stops it. Every m_SlugSpawnInterval seconds it spawns one slug if
	/// fewer than m_MaxSlugNum are alive, otherwise it waits another interval.
	/// </summary>
	private IEnumerator _Wait() 
	{
		m_Animator.Play("h_wait");

		while( true )
		{
			yield return new WaitForSeconds( m_SlugSpawnInterval );

		// 最大数分いなければ
			if( m_SlugNum < m_MaxSlugNum )
			{
				// スポーン位置を取得しスポーン
				GameObject obj = Instantiate( m_Slug );
				obj.SetActive( true );

				var slug = obj.GetComponentInChildren<Slug>();

				slug.transform.position = m_SlugSpawnPoint.transform.position;
				var dirHndle = slug.GetComponent<DirectionHandler>();
				// 繋がっているものを消してから表示しないとダメージを受ける
				slug.gameObject.SetActive(true);
				slug.Setup();
				dirHndle.Right();
				slug.SpawnJump();
				// 親を決める
				slug.transform.parent = transform.parent;
				var pos = slug.transform.position;
				// Depth offset from the current count: with 0 alive z = 0.1, with 2 alive z = 0.3,
				// so slugs spawned at different counts sit at different depths.
				pos.z = ( m_SlugNum * 0.1f ) + 0.1f;
				slug.transform.position = pos;

				// Frees the slot when the slug dies so _Wait can spawn a replacement.
				slug.GetComponent<DeadAction>().isDiedUxProp
					.Where(isDied => isDied)
					.Subscribe(_ => 
					{
						_RemoveSlug(slug);
					});
		
				_AddSlug(slug);

				yield return null;
			}
		}
	}

	/// <summary>
	/// Fills the first free slot; if none is free the slug is not tracked and m_SlugNum is
	/// unchanged.
	/// </summary>
	private void _AddSlug(Slug slug)
	{
		for(int i = 0; i < m_ObserveSlugArray.Length; i++)
		{
			if(m_ObserveSlugArray[i] == null)
			{
				m_ObserveSlugArray[i] = slug;
				m_SlugNum++;
				break;
			}
		}
	}

	/// <summary>
	/// Matches by reference; a slug already removed is not found, so a second removal does not
	/// decrement m_SlugNum again.
	/// </summary>
	private void _RemoveSlug(Slug slug)
	{
		for(int i = 0; i < m_ObserveSlugArray.Length; i++)
		{
			if(m_ObserveSlugArray[i] == slug)
			{
				m_ObserveSlugArray[i] = null;
				m_SlugNum--;
				break;
			}
		}
	}

	public override void Update()
	{
		base.Update();

		for(int i = 0; i < m_ObserveSlugArray.Length; i++)
		{
			Slug slug = m_ObserveSlugArray[i];
			if(slug == null){ continue; }
			// Slugs below y = -2 are untracked before being destroyed, so the freed slot can be
			// reused on the next spawn.
			if(slug.transform.position.y < -2.0f)
			{
				_RemoveSlug(slug);
				Destroy(slug.gameObject);
			}
		}
	}

	/// <summary>
	/// Keeps the boss invincible during the damage animation, then resumes Wait, which restarts the
	/// spawn timer from zero. The one-frame yield lets the Animator enter h_damage before
	/// normalizedTime is read.
	/// </summary>
	private IEnumerator _Damaged()
	{
		m_DamagedAction.programableInvincibble = true;
		m_Animator.Play("h_damage");
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f );

		m_DamagedAction.programableInvincibble = false;
		_SetState(State.Wait);
	}

	/// <summary>
	/// Kills both hands and fades the music over 2 s. It then waits for the death animation plus 3
	/// s, takes control from the player and waits for them to land. Finally it plays their victory
	/// animation, saves the clear flag and switches to the Home scene.
	/// </summary>
	private IEnumerator _Dead()
	{
		m_Animator.Play("h_dead");
		m_SlugBossForward.ForceDead();
		m_SlugBossBackward.ForceDead();
		Finder.GetManager<SoundManager>().FadeOutBGM(2.0f);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f );
		yield return new WaitForSeconds(3.0f);
		
		// 操作権の割譲
		m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
		// Zero horizontal input so the player stops walking during the scripted ending.
		m_PlayerControler.GetComponent<MoveAction>().Move(0.0f);
		// 接地するまで待機
		yield return new WaitUntil(() => { return m_PlayerControler.GetComponent<GroundChecker>().isGround; });
		// 勝利モーション開始
		var playerAnimator = m_PlayerControler.GetComponent<Animator>();
		playerAnimator.Play("ra_victory");
		yield return null;
		yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f );
		// ハブに戻る処理
		Finder.GetManager<DataManager>().saveData.SetFlag(FlagID.ClearUnderGround, true);
		Finder.GetManager<SequenceManager>().ChangeScene("Home");
	}


	private void _ResetCollider()
	{
	}
}
