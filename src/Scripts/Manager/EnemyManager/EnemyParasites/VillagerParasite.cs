/*
 * Runs a parasite enemy through a small state machine driven by the contact subscriptions set up
 * in Start. A ground contact while Idle or Release plays "dead" and destroys the parasite, and the
 * player's body entering the hold area while Idle starts Hold. Hold binds the player and pins the
 * parasite's x position each physics step. It then updates a GachaGachaSystem until it stops
 * reporting Running, damages the player, releases the bind and launches the parasite away. In
 * crowd mode, a parasite that reaches a player already bound by another VillagerParasite hides
 * under that leader, raises the leader's m_CrowedSize, and is relaunched when the bind ends.
 */
using System;
using System.Collections;
using System.Linq;
using NORROVIO.AnimationSupport.Function;
using Manager.Costume;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class VillagerParasite : EnemyBase
{
	/// <summary>
	/// _SetState starts a coroutine only for Ground, Hold and CrowedIdle; Idle and Release have no
	/// entry work, and from Release a later ground contact still ends the parasite.
	/// </summary>
	enum State
	{
		Idle,
		Release,
		Ground,
		Hold,
		CrowedIdle
	}

		[BoxGroup("アニメーション設定")]
		[LabelText("出現時アニメーション")]
		public string m_BornAnimationName = string.Empty;

		[BoxGroup("アニメーション設定")]
		[LabelText("ホールド時")]
		[DisableIf("m_IsCrowedMode")]
		public string m_HoldAnimationName = string.Empty;

		[BoxGroup("アニメーション設定")]
		[LabelText("解放されたときのアニメーション")]
		public string m_OutAnimationName = string.Empty;

		[LabelText("拘束中も干渉を許可する")]
		[DisableIf("m_IsCrowedMode")]
		public bool m_IsApplyBody;

		[LabelText("設置判定")]
		public Collider2D m_GroundCollider;

		[LabelText("Hold Area")]
		public Collider2D m_HoldArea;

		[LabelText("拘束時のデータ")]
		public GachaGachaSystem.Data m_GachaGachaData;

		[LabelText("拘束位置")]
		public Transform m_BindPosition;

		[LabelText("解放ダメージ(Player)")]
		public Weapon m_PlayerReceiveAttackWhenReleased;

		[LabelText("離れた時の吹き飛ばし量")]
		public float m_OutMag;

		[LabelText("y方向速度チェック")]
		[Tooltip("速度が下方向になるまで地面判定をおこなわなくするフラグです")]
		public bool m_CheckUpperVelocity;

		[BoxGroup("Crowed")]
		[LabelText("密集Mode")]
		public bool m_IsCrowedMode;

		[BoxGroup("Crowed")]
		[EnableIf("m_IsCrowedMode")]
		[LabelText("密集モード時のアニメーション配列")]
		public string[] m_CrowedAnimationArray;

		[BoxGroup("Crowed")]
		[EnableIf("m_IsCrowedMode")]
		[LabelText("解放時の角度変化量")]
		[MinMaxSlider(0f, 90f, ShowFields = true)]
		public Vector2 m_CrowedReleaseAngleRange;

		[BoxGroup("Crowed")]
		[EnableIf("m_IsCrowedMode")]
		[LabelText("解放時の速度変化量")]
		[MinMaxSlider(0f, 10f, ShowFields = true)]
		public Vector2 m_CrowedReleaseSpeedRange;

		[BoxGroup("Crowed")]
		[EnableIf("m_IsCrowedMode")]
		[LabelText("死亡ダメージ")]
		public Weapon m_CrowedDeadAttack;

		[BoxGroup("無限沸き")]
		[EnableIf("m_IsCrowedMode")]
		[LabelText("無限沸き")]
		public bool m_IsInfCrowedMode;

		[BoxGroup("無限沸き")]
		[EnableIf("m_IsCrowedMode")]
		[EnableIf("m_IsInfCrowedMode")]
		[LabelText("無限沸き対象座標")]
		[Tooltip("ここに配置した座標を基準に湧き出します")]
		public Transform[] m_InfPointArray;

		[BoxGroup("無限沸き")]
		[EnableIf("m_IsCrowedMode")]
		[EnableIf("m_IsInfCrowedMode")]
		[LabelText("無限沸き時間間隔")]
		public float m_InfTime;

		[BoxGroup("無限沸き")]
		[EnableIf("m_IsCrowedMode")]
		[EnableIf("m_IsInfCrowedMode")]
		[LabelText("射出用オブジェクト")]
		public GameObject m_InfShooter;

		[BoxGroup("無限沸き")]
		[EnableIf("m_IsCrowedMode")]
		[EnableIf("m_IsInfCrowedMode")]
		[LabelText("射出用オブジェクトアニメーション名")]
		public string m_InfAnimName;

		[BoxGroup("無限沸き")]
		[EnableIf("m_IsCrowedMode")]
		[EnableIf("m_IsInfCrowedMode")]
		[LabelText("トリガーVAEFunc")]
		[Tooltip("射出用オブジェクトに仕込まれた、アニメーションイベント、VAE_Funcの文字列が何であれば新しい触手をだすか")]
		public string m_VaeFuncName;

		[BoxGroup("無限沸き")]
		[EnableIf("m_IsCrowedMode")]
		[EnableIf("m_IsInfCrowedMode")]
		[LabelText("参照触手")]
		public VillagerParasite m_InstanceParasite;

		[BoxGroup("無限沸き")]
		[EnableIf("m_IsCrowedMode")]
		[EnableIf("m_IsInfCrowedMode")]
		[LabelText("追尾時間")]
		public float m_InfAttackTime;
		const string InfCrowedGroup = "無限沸き";

		/// <summary>
		/// Stack count while this parasite holds the player: Hold sets it to 1, and each follower
		/// entering CrowedIdle adds one to its leader's count.
		/// </summary>
		int m_CrowedSize;

		public GachaGachaSystem m_GachaGachaSystem;
		/// <summary>
		/// Optional filter, used only by the trigger-type ground check; returning true for (this
		/// transform, touched collider) suppresses the switch to Ground, and null accepts every
		/// contact.
		/// </summary>
		public Func<Transform, Collider2D, bool> isIgnoreEvent;

		private State m_State;

		Rigidbody2D m_Rigidbody2D;
		/// <summary>
		/// X coordinate captured when Hold starts; FixedUpdate pins the parasite to it.
		/// </summary>
		float m_XPosition;
		SpriteRenderer m_Renderer;
		DirectionHandler DirectionHandler { get; set; }
		/// <summary>
		/// Zero-based animation index from the stack count, clamped at 0: size 1 gives 0, size 3
		/// gives 2, and an unset size 0 also gives 0.
		/// </summary>
		int CrowedIndex { get { return Mathf.Max(0, m_CrowedSize - 1); } }

	protected override void SetupAll()
	{
		base.SetupAll();
		// The born animation restarts from time 0 only when a name is set.
		if (!string.IsNullOrWhiteSpace(m_BornAnimationName))
			m_Animator.Play(m_BornAnimationName, 0, 0);
	}

	public override void Awake()
	{
		base.Awake();

		Finder.GetManager<CostumeManager>().CheckAllAnimatorFromCache(gameObject);
		m_Renderer = GetComponent<SpriteRenderer>();
        DirectionHandler = GetComponent<DirectionHandler>();
	}

	void Start()
	{
		int playerLayer = LayerMask.NameToLayer("PlayerBody");
		int groundLayer = LayerMask.NameToLayer("Ground");
		// A trigger collider also filters on the Ground layer, the optional falling check and
		// isIgnoreEvent; a solid collider accepts any collision.
		if (m_GroundCollider.isTrigger)
		{
			// With m_CheckUpperVelocity set, ground contacts are ignored until velocity.y is
			// negative, so touching ground while rising does not end the parasite.
			m_GroundCollider.OnTriggerEnter2DAsObservable()
				.Where(col => col.gameObject.layer == groundLayer)
				.Where(_ => m_State == State.Idle || m_State == State.Release)
				.Where(_ => !m_CheckUpperVelocity || m_Rigidbody2D.velocity.y < 0)
				.Where(col => isIgnoreEvent == null || !isIgnoreEvent(transform, col))
				.Subscribe(_ =>
				{
					_SetState(State.Ground);
				});
		}
		else
		{
			m_GroundCollider.OnCollisionEnter2DAsObservable()
			   .Where(_ => m_State == State.Idle || m_State == State.Release)
			   .Subscribe(_ =>
			   {
				   _SetState(State.Ground);
			   });
		}

		var debugManager = Finder.GetManager<DebugManager>();
		// Grabbing happens only from Idle, never in no-damage debug mode and only for PlayerBody
		// colliders, so a released or grounded parasite cannot grab again.
		m_HoldArea.OnTriggerEnter2DAsObservable()
			.Where(_ => m_State == State.Idle)
			.Where(_ => !debugManager.isNoDamageMode)
			.Where(collider => collider.gameObject.layer == playerLayer)
			.Subscribe(_ =>
			{
				_SetState(State.Hold);
			});
		GetComponent<DamageSender>().NotifyManagerSetupEnded();
		m_Rigidbody2D = GetComponent<Rigidbody2D>();
	}

	/// <summary>
	/// The state is assigned before its coroutine starts, so the state filters in Start reject
	/// repeated events, for example a second ground hit once Ground is set.
	/// </summary>
	void _SetState(State inState)
	{
		m_State = inState;
		switch (m_State)
		{
			case State.Ground:
				StartCoroutine(_GroundOut());
				break;
			case State.Hold:
				StartCoroutine(_Hold());
				break;
			case State.CrowedIdle:
				StartCoroutine(_CrowedIdle());
				break;
		}
	}

	void FixedUpdate()
	{
		if (m_Rigidbody2D == null)
			return;

		// While holding, horizontal velocity is zeroed and x is reset every physics step, which
		// keeps the parasite over the player; vertical motion is left to physics.
		if (m_State == State.Hold)
		{
			var velocityV2 = m_Rigidbody2D.velocity;
			velocityV2.x = 0;
			m_Rigidbody2D.velocity = velocityV2;

			var pos = transform.position;
			pos.x = m_XPosition;
			transform.position = pos;
		}
	}

	IEnumerator _GroundOut()
	{
		var rigidbody2D = GetComponent<Rigidbody2D>();
		rigidbody2D.isKinematic = true;
		rigidbody2D.velocity = Vector2.zero;

		m_Animator.Play("dead");
		// One frame is skipped so the state info reflects "dead" before normalizedTime is polled.
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
		
		Destroy(gameObject);
	}

	IEnumerator _Hold()
	{
		// The crowd check comes before binding: if the player is already held by another
		// VillagerParasite, this one joins it instead.
		if (CheckCrowedState())
		{
			_SetState(State.CrowedIdle);
			yield break;
		}

		// The second Bind argument is true only when neither m_IsApplyBody nor crowd mode is set.
		bool isWillApplyBody = true;

		if (m_IsApplyBody)
			isWillApplyBody = false;

		if (m_IsCrowedMode)
			isWillApplyBody = false;

		// A failed bind skips the hold and goes straight to Release.
		if (!m_PlayerControler.Bind(gameObject, isWillApplyBody))
		{
			_SetState(State.Release);
			yield break;
		}

		// Counting starts at 1 for this parasite itself, before any follower adds to it.
		m_CrowedSize = 1;
		if (m_IsInfCrowedMode)
			StartCoroutine(_InfinityCrowedSequence());

		transform.position = m_PlayerBody.transform.position;
		m_XPosition = transform.position.x;

		PlayHoldAnimation();

		m_GachaGachaSystem = new GachaGachaSystem(m_GachaGachaData);
		var rigidbody2D = GetComponent<Rigidbody2D>();
		// Copies the player's GroundPoint as a child of this parasite with the same world
		// transform and its collider enabled; the copy is destroyed on release.
		var collider = m_PlayerControler.GetComponentInChildren<GroundPoint>();
		var dummyPoint = Instantiate(collider);
		dummyPoint.transform.SetParent(transform);
		dummyPoint.transform.position = collider.transform.position;
		dummyPoint.transform.rotation = collider.transform.rotation;
		dummyPoint.transform.localScale = collider.transform.localScale;
		dummyPoint.GetComponent<Collider2D>().enabled = true;
		rigidbody2D.velocity = Vector2.zero;

		// Each frame updates the GachaGachaSystem and, while it is still Running, keeps the player
		// at m_BindPosition when one is set.
		while (m_GachaGachaSystem.Update() == GachaGachaSystem.TypeStatus.Running)
		{
			if (m_BindPosition != null)
				m_PlayerControler.SetPosition(m_BindPosition.position);

			yield return null;
		}

		// If the player died during the hold, the coroutine ends with the state left at Hold and
		// no damage, release or launch.
		if (m_PlayerDeadAction.isDied)
		{
			yield break;
		}

		m_GachaGachaSystem = null;

		// Gachaが終了した後は拘束も解除する
		m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), m_PlayerReceiveAttackWhenReleased);
		// The player is moved to the bind point once more before Bind_Release, so it is let go
		// from there.
		if (m_BindPosition != null)
			m_PlayerControler.SetPosition(m_BindPosition.position);
		m_PlayerControler.Bind_Release();
		PlayOutAnimation();
		SetReleasePhysicsSetting();
		Destroy(dummyPoint.gameObject);

		_SetState(State.Release);
	}

	IEnumerator _InfinityCrowedSequence()
	{
		// The spawn points are shuffled by sorting on random GUIDs, so each is used at most once,
		// and the state is checked both before and after each wait so spawning stops as soon as
		// Hold ends.
		var array = m_InfPointArray.OrderBy(i => Guid.NewGuid()).ToArray();
		for (int i = 0; i < array.Length; i++)
		{
			if (m_State != State.Hold)
				break;

			yield return new WaitForSeconds(m_InfTime);
			if (m_State != State.Hold)
				break;
			var pos = array[i].transform.position;
			// A 1-unit vertical line through the point, from 0.5 above to 0.5 below, is tested
			// against Ground, and a shooter is spawned at the hit point under this parasite's
			// parent only when ground is found.
			var ret = Physics2D.Linecast(pos + Vector3.up * 0.5f, pos - Vector3.up * 0.5f, 1 << LayerMask.NameToLayer("Ground"));
			if (ret.collider != null)
			{
				var shooter = Instantiate(m_InfShooter, ret.point, Quaternion.identity, transform.parent);
				var script = shooter.AddComponent<VillagerParasiteSimpleShooter>();
				script.Execution(m_InstanceParasite, m_InfAnimName, m_PlayerControler, m_InfAttackTime);
			}
		}
	}

    IEnumerator _CrowedIdle()
    {
		// The leader is the binder's VillagerParasite, which CheckCrowedState just confirmed
		// exists.
		var bindedAction = m_PlayerControler.bindedAction;
		var leaderParasite = bindedAction.binder.GetComponent<VillagerParasite>();
        leaderParasite.m_CrowedSize += 1;

		// With three crowd animations, followers raise the leader's size to 2 and then 3 (indices
		// 1 and 2), and a third follower makes it 4, which is greater than 3, so it deals
		// m_CrowedDeadAttack instead.
		if (leaderParasite.m_CrowedSize > m_CrowedAnimationArray.Length)
        {
            // 追加ダメージを発生させて拘束終了
            m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), leaderParasite.m_CrowedDeadAttack);
        }
        else
		    leaderParasite.PlayHoldAnimation();

        // The follower rides at the leader's origin, hidden and kinematic, until the bind ends.
        Transform parent = transform;
		parent.parent = leaderParasite.transform;
		parent.localPosition = Vector3.zero;
		m_Renderer.enabled = false;
		m_Rigidbody2D.isKinematic = true;

		// When the bind reports false, the follower is reparented to the leader's parent, made
		// visible and relaunched; AddTo disposes the subscription when this object is destroyed.
		bindedAction.OnBinded
			.Where(isBinded => isBinded == false)
			.Subscribe(isBinded =>
			{
				if (leaderParasite == null)
				{
					Debug.LogWarning("何故か主体がいない!");
				}
				else
				{
					parent.parent = leaderParasite.transform.parent;
				}

				SetReleasePhysicsSetting();
				m_Renderer.enabled = true;
				PlayOutAnimation();
				_SetState(State.Release);

            }).AddTo(gameObject);

		yield break;
    }

    void SetReleasePhysicsSetting()
	{
		if (m_IsCrowedMode)
		{
			// Example: an angle of 30 gives dir (0.866, 0.5) and a speed of 4 gives velocity
			// (3.46, 2.0) before the flip. The x component is multiplied by -directionValue, or by
			// localScale.x when there is no DirectionHandler.
			var angle = UnityEngine.Random.Range(m_CrowedReleaseAngleRange.x, m_CrowedReleaseAngleRange.y);
			var speed = UnityEngine.Random.Range(m_CrowedReleaseSpeedRange.x, m_CrowedReleaseSpeedRange.y);
			var dir = Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.right;
			if (this.DirectionHandler != null)
			{
				// 右向きが本来のスクリプト仕様
				dir.x *= -1.0f * this.DirectionHandler.directionValue;
			}
			else
			{
				dir.x *= transform.localScale.x;
			}

			m_Rigidbody2D.isKinematic = false;
			m_Rigidbody2D.velocity = speed * dir;
		}
		else
		{
			// 紫の頭身の直感的には、左向きが本来のスクリプト仕様
			m_Rigidbody2D.isKinematic = false;
			// A fixed 45° launch: m_OutMag 10 gives (7.07, 7.07); x is flipped by -directionValue
			// only when a DirectionHandler exists.
			Vector2 vel = m_OutMag * new Vector2(Mathf.Cos(45.0f * Mathf.Deg2Rad), Mathf.Sin(45.0f * Mathf.Deg2Rad));
			if (this.DirectionHandler != null)
			{
				vel.x *= -1.0f * this.DirectionHandler.directionValue;
			}
			
			m_Rigidbody2D.velocity = vel;
		}
	}

	/// <summary>
	/// Joining a crowd needs all four conditions: crowd mode, a bound player, a binder object, and
	/// a VillagerParasite on that binder.
	/// </summary>
	bool CheckCrowedState()
	{
		if (!m_IsCrowedMode)
			return false;

		if (!m_PlayerControler.isBinded)
			return false;

		if (m_PlayerControler.bindedAction.binder == null)
			return false;

		if (m_PlayerControler.bindedAction.binder.GetComponent<VillagerParasite>() == null)
			return false;

		return true;
	}

	void PlayHoldAnimation()
	{
		if (m_IsCrowedMode && m_CrowedAnimationArray != null && m_CrowedAnimationArray.Length > 0)
		{
			// When the index runs past the array, the current animation is left playing.
			if (CrowedIndex < m_CrowedAnimationArray.Length)
				m_Animator.Play(m_CrowedAnimationArray[CrowedIndex]);
		}
		else
		{
			// Falls back to "hold_loop" when no hold animation name is set.
			if (string.IsNullOrEmpty(m_HoldAnimationName))
				m_Animator.Play("hold_loop");
			else
				m_Animator.Play(m_HoldAnimationName);
		}
	}

	void PlayOutAnimation()
	{
		// Falls back to "out" when no out animation name is set.
		if (string.IsNullOrWhiteSpace(m_OutAnimationName))
			m_Animator.Play("out");
		else
			m_Animator.Play(m_OutAnimationName);
	}
}
