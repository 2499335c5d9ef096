/*
 * Drives a small slug enemy through a coroutine state machine: after waking it alternates between
 * standing (Interval) and walking (Move), and jumps at the player in m_WithinRange (Found). If
 * m_BindArea touches the player during that jump, it binds them. The binder polls a
 * GachaGachaSystem until it stops running while renting more slugs from EnemyGenerator at timed
 * points; slugs reaching an already bound player attach to the binder. On escape the player takes
 * damage and the binder plus each attached slug is thrown clear in Release. _SetState calls
 * StopAllCoroutines first, so state coroutines hand over by calling _SetState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class Slug_S : EnemyBase
{
	/// <summary>
	/// A spawn point and delay used by _AwakeSlags during a bind; obj serves only as a position and
	/// isDone is per-bind progress reset at each start.
	/// </summary>
	[System.Serializable]
	public class AwakeData
	{
		public GameObject obj;
		public float time;
		public bool isDone { get; set; }
	}

	/// <summary>
	/// Dead starts no coroutine in _SetState; it only stops the running ones.
	/// </summary>
	public enum State
	{
		Interval,
		Move,
		Found,
		Bind,
		Awake,
		Release,
		Dead,
	}

	/// <summary>
	/// Key passed to EnemyGenerator.RentEnemy for the slugs spawned while binding.
	/// </summary>
	[SerializeField, LabelText("生成名")] public string m_SlugName = "slug_s";
	/// <summary>
	/// x and y are the minimum and maximum seconds given to Random.Range in _Interval; m_MoveTime
	/// works the same way for _Move.
	/// </summary>
	[SerializeField, LabelText("定期的な待機時間"), MinMaxSlider(0f,5f, ShowFields = false)] public Vector2 m_IntervalTime;
	[SerializeField, LabelText("移動する時間"), MinMaxSlider(0f,5f, ShowFields = false)] public Vector2 m_MoveTime;
	[SerializeField, LabelText("攻撃後のクールタイム( 他に0.5秒ある )")] public float m_CoolTime;
	[SerializeField, LabelText("移動速度")] public float m_MoveSpeed;
	const string JumpBoxGroupName = "ジャンプパラメータ";
	[SerializeField, LabelText("射程圏内")] public Collider2D m_WithinRange;				// 射程圏内
	[SerializeField, BoxGroup(JumpBoxGroupName), LabelText("初期速度")] public float m_JumpInitSpeed;
	[SerializeField, BoxGroup(JumpBoxGroupName), LabelText("押しっぱなし速度")] public float m_JumpSustainSpeed;
	[SerializeField, BoxGroup(JumpBoxGroupName), LabelText("横移動速度")] public float m_JumpAxis;

	[SerializeField, LabelText("拘束処理をする場所")] public Collider2D m_BindArea;			// プレイヤーを閉じ込める処理をする場所
	[SerializeField, LabelText("拘束時のデータ")] public GachaGachaSystem.Data m_GachaGachaData;
	[SerializeField, LabelText("解放ダメージ(Player)")] public Weapon m_PlayerReceiveAttackWhenReleased;
	[SerializeField, LabelText("死亡ダメージ")] public Weapon m_DeadAttack;
	/// <summary>
	/// Also caps how many extra slugs can advance the binder's hold animation.
	/// </summary>
	[SerializeField, LabelText("ナメクジの量産ポジションと発生時間")] public AwakeData[] m_AwakeDataArray;
	[SerializeField, LabelText("ナメクジの量産ポジションと発生時間")] public GameObject m_DummyPlayerBody;
	[SerializeField, LabelText("飛び出し開始位置 (y)"), MinMaxSlider(0f,2f, ShowFields = false)] public Vector2 m_ReleaseRange;
	[SerializeField, LabelText("飛び出し横速度"), MinMaxSlider(0f,4f, ShowFields = false)] public Vector2 m_ReleaseSpeed;
	[SerializeField, LabelText("飛び出し縦速度"), MinMaxSlider(0f,4f, ShowFields = false)] public Vector2 m_ReleasUpSpeed;
	[SerializeField, LabelText("地面についた後のInterval")] public float m_OnGroundInterval;
	[SerializeField, LabelText("自分のからだ")] public Collider2D m_Body;
	// ======== private ========

	List<Slug_S> m_SlugList; // ナメクジ
	JumpAction m_JumpAction;
	/// <summary>
	/// Raised by Slag_JumpTiming and polled by _Attack, which waits for it before watching the
	/// jump.
	/// </summary>
	bool m_applyJumpTrigger;
	bool m_isAttacking; // 攻撃中
	bool m_isBind;
	/// <summary>
	/// Hold-animation stage on the binding slug: 1 at bind start, raised by each slug that
	/// attaches, used as the N in s_holdN and reset to 0 on release.
	/// </summary>
	int m_SlagAnimCount;
	[ShowInInspector] private float _gachaCountThreshold { get { return m_GachaGachaSystem == null ? 0 : m_GachaGachaSystem._countThreshold; } }
	/// <summary>
	/// Created fresh for each bind and cleared after escape, so the inspector getter above shows
	/// threshold 0 outside a bind.
	/// </summary>
	public GachaGachaSystem m_GachaGachaSystem;
	EnemyGenerator m_EnemyGenerator;
	Manager.Costume.CostumeManager m_CostumeManager;
	Slug_S.State m_State { get; set; }
	[ShowInInspector] string _stateValuve { get { return m_State.ToString(); } }

	// ======== MonoBehaviour Methods ========

	public override void Awake()
	{
		base.Awake();
		m_Animator.Play("s_wait");
		m_SlugList = new List<Slug_S>();
		m_JumpAction = GetComponent<JumpAction>();
		m_DummyPlayerBody.SetActive( false );
		m_EnemyGenerator = Finder.GetScriptWithTag<EnemyGenerator>("EnemyGenerator");
	}

	// 初期化
	protected override void SetupAll()
	{
		int playerLayer = LayerMask.NameToLayer("PlayerBody");
		// ダメージを受けたら
		m_DamagedAction.ObserveEveryValueChanged(x => x.isDamaged)
				.Where(collider => m_State != State.Awake)
				.Subscribe(isDamaged =>
				{
					if (isDamaged)
					{
						m_MoveAction.Move( 0.0f );
						StopAllCoroutines();
					}
					else
					{
						_SetState(State.Interval);
					}
				});

		// プレイヤーを拘束する
		m_BindArea.OnTriggerStay2DAsObservable()
				.Where(collider => collider.gameObject.layer == playerLayer) // プレイヤー
				.Where(collider => !m_DamagedAction.isDamaged)
				.Where(collider => !m_PlayerDamagedAction.isInvincible)
				.Where(collider => m_State == State.Found)
				.Subscribe(collider => {
					_SetState(State.Bind);
				});

		// 何かあたったら
		m_WithinRange.OnTriggerStay2DAsObservable()
				.Where(collider => collider.gameObject.layer == playerLayer) // プレイヤー
				.Where(collider => !m_DamagedAction.isDamaged)
				.Where(collider => !m_PlayerDamagedAction.isInvincible)
				.Where(collider => m_State != State.Found)
				.Where(collider => m_State != State.Bind	)
				.Where(collider => m_State != State.Release	)
				.Where(collider => m_State != State.Awake	)
				.Subscribe(collider => {
					_SetState(State.Found);
				});
		m_CostumeManager = Finder.GetManager<Manager.Costume.CostumeManager>();

		// The guard keeps a wake-up that is already running from restarting.
		if( m_State != State.Awake )
		{
			_SetState(State.Awake);
		}
	}

	/// <summary>
	/// Stops all coroutines first, including _AwakeSlags. If inactive or damaged it returns before
	/// recording inState, so m_State keeps the old value; after damage ends the damage subscription
	/// restarts at Interval.
	/// </summary>
	private void _SetState(State inState)
	{
		StopAllCoroutines();
		if(!isActiveAndEnabled){ return; }
		if(m_DamagedAction.isDamaged){ return; }

		switch( inState )
		{
		case State.Interval:
			StartCoroutine(_Interval());
			break;
		case State.Found:
			StartCoroutine(_Attack());
			break;
		case State.Move:
			StartCoroutine(_Move());
			break;
		case State.Bind:
			StartCoroutine(_Bind());
			break;
		case State.Release:
			StartCoroutine(_Relase());
			break;
		case State.Awake:
			StartCoroutine( _Awake() );
			break;
		case State.Dead:
			break;
		}
		m_State = inState;
	}

	public override void Update()
	{
		base.Update();

		if (!IsSetupComplete)
		{
			return;
		}
	}

	/// <summary>
	/// Stands still for a random time, turns toward the player, then walks.
	/// </summary>
	IEnumerator _Interval()
	{
		m_Animator.Play("s_wait");
		m_MoveAction.MoveUseDirection(0.0f);
		yield return new WaitForSeconds( Random.Range( m_IntervalTime.x, m_IntervalTime.y ) );
		m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
		_SetState(State.Move);
	}

	/// <summary>
	/// Waits for Slag_JumpTiming to start the jump, one more frame so isJumping reflects it, then
	/// until landing; after m_CoolTime it returns to Interval.
	/// </summary>
	IEnumerator _Attack()
	{
		m_Animator.Play("s_attack");
		m_applyJumpTrigger = false;
		while (!m_applyJumpTrigger)
		{
			yield return null;
		}
		yield return null;
		while (m_JumpAction.isJumping)
		{
			yield return null;
		}
		m_Animator.Play("s_wait");
		m_MoveAction.MoveUseDirection(0.0f);
		yield return new WaitForSeconds( m_CoolTime );
		_SetState(State.Interval);
	}

	IEnumerator _Move()
	{
		m_MoveAction.MoveUseDirection(m_MoveSpeed);
		m_Animator.Play("s_walk");
		// Interval and Move call each other, so the slug keeps pausing and walking until something
		// else changes state.
		yield return new WaitForSeconds(Random.Range(m_MoveTime.x, m_MoveTime.y));
		_SetState(State.Interval);
	}

	/// <summary>
	/// If another Slug_S already holds the player, this slug hides as a child of that binder. With
	/// three AwakeData entries the binder starts at stage 1, the next two slugs raise it to 2 and
	/// 3, and any further slug deals the binder's m_DeadAttack to the player instead. If the binder
	/// is not a Slug_S, this slug is destroyed.
	/// </summary>
	IEnumerator _Bind()
	{
		// 過去に捕まえられている場合
		if( m_PlayerBindedAction.isBinded )
		{
			var slugSBase = m_PlayerBindedAction.binder.GetComponent<Slug_S>();
			if( slugSBase != null )
			{
				if( slugSBase.m_SlagAnimCount < m_AwakeDataArray.Length )
				{
					slugSBase.m_SlagAnimCount++;
					slugSBase.m_Animator.Play($"s_hold{slugSBase.m_SlagAnimCount}");
					transform.parent = slugSBase.transform;
					transform.localPosition = Vector3.zero;
					gameObject.SetActive( false );
					slugSBase.m_SlugList.Add( this );
					yield break;
				}
				else if( slugSBase.m_SlagAnimCount == m_AwakeDataArray.Length )
				{
					m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), slugSBase.m_DeadAttack);
					transform.parent = slugSBase.transform;
					transform.localPosition = Vector3.zero;
					gameObject.SetActive( false );
					slugSBase.m_SlugList.Add( this );
					yield break;
				}
			}
			Destroy(gameObject);
			yield break;
		}

		// 拘束できない場合は抜ける
		if( !m_PlayerControler.Bind(gameObject, true) )
		{
			_SetState(State.Interval);
			yield break;
		}

		m_DamagedAction.programableInvincibble = true;

		// 初期化
		m_SlugList.Clear();
		m_SlagAnimCount = 1;
		m_DummyPlayerBody.SetActive( true );
		
		m_Animator.Play("s_hold1");
		m_MoveAction.MoveUseDirection(0.0f);

		// Snaps the player onto the slug for the hold.
		m_PlayerControler.SetPosition( transform.position );

		m_GachaGachaSystem = new GachaGachaSystem( m_GachaGachaData );

		// Spawning runs alongside the hold; the _SetState call at the end stops it if it is still
		// going.
		StartCoroutine( _AwakeSlags() );
		// Polled once per frame, with the first Update before any yield, until it reports
		// something other than Running.
		var state = m_GachaGachaSystem.Update();
		while( state == GachaGachaSystem.TypeStatus.Running )
		{
			yield return null;
			state = m_GachaGachaSystem.Update();
		}

		// 死亡中は返す
		if( m_PlayerDeadAction.isDied )
		{
			yield break;
		}

		m_GachaGachaSystem = null;
		m_DummyPlayerBody.SetActive( false );
		
		m_DamageManager.CalcDamage( m_PlayerControler.GetComponent<AttackTarget>(), m_PlayerReceiveAttackWhenReleased );

		// Attached slugs are reparented beside the binder, reactivated and each thrown out by its
		// own Release.
		foreach( var slug in m_SlugList )
		{
			slug.transform.parent = transform.parent;
			slug.gameObject.SetActive( true );
			slug._SetState( State.Release );
		}
		m_SlagAnimCount = 0;
		m_PlayerControler.Bind_Release();

		_SetState( State.Release );
	}
	/// <summary>
	/// Spawns a slug at each AwakeData point once the timer passes its time. Each pending entry
	/// costs one frame and adds that frame's deltaTime, so entries are checked one per frame. A
	/// one-unit vertical linecast centred on the point looks for Ground; a hit spawns 0.2 units
	/// above the hit point, a miss marks the entry done without spawning.
	/// </summary>
	IEnumerator _AwakeSlags()
	{
		for( int i = 0 ; i < m_AwakeDataArray.Length ; ++i )
		{
			var awakeData = m_AwakeDataArray[i];
			awakeData.isDone = false;
		}
		
		bool isAllDone = false;
		float timer = 0.0f;
		while( !isAllDone )
		{
			isAllDone = true;
			for( int i = 0 ; i < m_AwakeDataArray.Length ; ++i )
			{
				var awakeData = m_AwakeDataArray[i];
				if( !awakeData.isDone )
				{
					isAllDone = false;
					if( awakeData.time < timer )
					{
						var hit = Physics2D.Linecast((Vector2)(awakeData.obj.transform.position + (Vector3.up * 0.5f)),(Vector2)(awakeData.obj.transform.position - (Vector3.up * 0.5f)), 1 << LayerMask.NameToLayer( "Ground" ));
						if( hit.collider != null )
						{
							var slug_s = m_EnemyGenerator.RentEnemy<Slug_S>( m_SlugName, hit.point + (Vector2)Vector3.up * 0.2f, Quaternion.identity );

							if( slug_s != null )
							{
								m_CostumeManager.CheckAllAnimatorFromCache(slug_s.gameObject);

								slug_s.GetComponent<Rigidbody2D_Controler>().SetGravityScale( 1.0f );
								slug_s.transform.parent = transform.parent;
								var dirHndle = slug_s.GetComponent<DirectionHandler>();
								// New slugs face the binder: a binder to their right makes them
								// face Right.
								if( ( transform.position.x - slug_s.transform.position.x ) > 0 )
								{
									dirHndle.Right();
								}
								else
								{
									dirHndle.Left();
								}
								slug_s.Setup();
								slug_s.SetAwakeState();
							}
						}
						awakeData.isDone = true;
					}
					yield return null;
					timer += Time.deltaTime;
				}
			}
		}
			yield return null;
	}

	/// <summary>
	/// Throws the slug off the player: lifts it a random height, hops with random side and up
	/// speeds, and disables m_BindArea so it cannot rebind in the air. After landing it faces where
	/// the player will be about 0.45 s ahead: a player at x = 5 moving 4 units/s predicts 6.8, so a
	/// slug at 6 faces Right.
	/// </summary>
	public IEnumerator _Relase()
	{
		m_BindArea.enabled = false;
		m_DamagedAction.programableInvincibble = true;

		transform.position += Vector3.up * Random.Range(m_ReleaseRange.x, m_ReleaseRange.y);
		m_Animator.Play("s_wait");
		m_DummyPlayerBody.SetActive( false );
		m_MoveAction.MoveUseDirection(Random.Range(m_ReleaseSpeed.x, m_ReleaseSpeed.y));
		m_JumpAction.Jump(Random.Range(m_ReleasUpSpeed.x, m_ReleasUpSpeed.y), 0.0f, true);
		
		yield return null;
		yield return new WaitWhile(() => m_JumpAction.isJumping );

		GetComponent<Rigidbody2D_Controler>().mode = Rigidbody2D_Controler.Mode.Ground;
		m_BindArea.enabled = true;
		m_MoveAction.Move( 0.0f );

		// プレイヤーの方向に
		float playerXVelocity = m_PlayerControler.GetComponent<Rigidbody2D>().velocity.x;
		float velocityScale = 0.45f;
		var futurePlayerPos = m_PlayerControler.transform.position.x + ( playerXVelocity * velocityScale );
		if( ( transform.position.x - futurePlayerPos ) > 0 )
		{
			m_DirectionHandler.Left();
		}
		else
		{
			m_DirectionHandler.Right();
		}

		m_DamagedAction.programableInvincibble = false;
		// After the ground pause it re-aims at the player's actual position.
		yield return new WaitForSeconds( m_OnGroundInterval );

		// プレイヤーの方向に
		if( ( transform.position.x - m_PlayerControler.transform.position.x ) > 0 )
		{
			m_DirectionHandler.Left();
		}
		else
		{
			m_DirectionHandler.Right();
		}

		_SetState( State.Interval );
	}

	/// <summary>
	/// Hides the sprite for 0.05 s, plays s_wakeup with the body collider and bind area off, then
	/// enables the body and starts Interval.
	/// </summary>
	private IEnumerator _Awake()
	{
		m_Body.enabled = false;
		m_BindArea.enabled = false;
		m_DirectionHandler.TurnToTarget(m_PlayerControler.transform.position);
		GetComponent<SpriteRenderer>().enabled = false;
		yield return new WaitForSeconds( 0.05f );
		GetComponent<SpriteRenderer>().enabled = true;
		m_Animator.Play("s_wakeup");
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		m_Body.enabled = true;

		_SetState(State.Interval);
	}

	/// <summary>
	/// Starts the attack jump with the configured speeds and side speed, and releases the wait in
	/// _Attack.
	/// </summary>
	public void Slag_JumpTiming()
	{
			m_JumpAction.Jump(m_JumpInitSpeed, m_JumpSustainSpeed);
			m_MoveAction.MoveUseDirection(m_JumpAxis);
			m_applyJumpTrigger = true; 
	}
	/// <summary>
	/// Public entry used by _AwakeSlags to start the wake-up of a rented slug.
	/// </summary>
	public void SetAwakeState()
	{
		_SetState( State.Awake );
	}
}
